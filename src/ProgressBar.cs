/*
 * Moves a bar sprite right in proportion to a progress value out of 100.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
    public GameObject bar; // progress bar
    // 当前进度 current progress
    private int _currentProgress;
    public int currentProgress
    {
        get
        {
            return  _currentProgress;
        }
        set
        {
            _currentProgress = value;
            // Integer math multiplies first: progress 50 on width 300 gives x 150.
            bar.transform.localPosition =

            new Vector3(_currentProgress * bar.GetComponent<UISprite>().width / 100, 0, 0);
        }
    }
}
