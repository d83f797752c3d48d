using UnityEngine;

public class BloodBar : MonoBehaviour {
	public GameObject bloodBar;
	private int oheight;
	// Use this for initialization
	void Start () {
		oheight = bloodBar.GetComponent<UISprite> ().width;
	}
	
	// 更新血量
	public void SetValue(float per)
	{
		int height=(int)(per*oheight);
		bloodBar.transform.localPosition = 
			new Vector3(height-oheight, 0, 0);
	}
}
