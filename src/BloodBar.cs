/*
 * Health bar that slides its sprite left by the missing share of the width read in Start.
 */
using UnityEngine;

public class BloodBar : MonoBehaviour {
	public GameObject bloodBar;
	private int fullWidth;
	// Use this for initialization
	void Start () {
		fullWidth = bloodBar.GetComponent<UISprite> ().width;
	}
	
	// 更新血量
	public void SetValue(float per)
	{
		// per 0.75 with fullWidth 200 gives width 150 and x -50.
		int width=(int)(per*fullWidth);
		bloodBar.transform.localPosition = 
			new Vector3(width-fullWidth, 0, 0);
	}
}
