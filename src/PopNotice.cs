using UnityEngine;

public class PopNotice : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void OnTweenComplete()
    {
        // Destroys the parent popup, not just this object, when its tween ends.
        Destroy(transform.parent.gameObject);
    }
}
