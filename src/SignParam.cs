using UnityEngine;

/// <summary>
/// isAuto marks a panel opened by the game, which hides the close button.
/// </summary>
public class SignParam {

	public bool isAuto=false;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
