using UnityEngine;

/// <summary>
/// Panel whose only action is to close itself.
/// </summary>
public class Expected : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
        
    }
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void OnClose()
	{
		Destroy (gameObject);
	}
}
