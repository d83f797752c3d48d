using UnityEngine;

public class CloseGame : MonoBehaviour {

    public GameObject Okbutton;
	public GameObject cancelbutton;
	// Use this for initialization
	void Start () {
	
	}
	/// <summary>
	/// Quit has no effect when running in the editor.
	/// </summary>
	public void OnOKButton()
	{
        UnityEngine.Application.Quit();
	}
	/// <summary>
	/// Sets GameStart.isfirstquit and removes this dialog.
	/// </summary>
	public void OnCanelButton()
	{
		GameStart.isfirstquit=true;
		Destroy(gameObject);
	}
	// Update is called once per frame
	void Update () {
	
	}
}
