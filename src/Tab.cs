using UnityEngine;

/// <summary>
/// Hides the tab's SlicedSprite when clicked; Mail.tabChange sets the same state.
/// </summary>
public class Tab : MonoBehaviour
{
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnClick()
    {
        transform.Find("SlicedSprite").gameObject.SetActive(false);
    }
}
