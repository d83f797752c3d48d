/*
 * Instantiates the login prefab as a sibling of this object, at zero local position and unit
 * scale.
 */
using UnityEngine;

public class LoginLoader : MonoBehaviour {

	void Start () {
		var obj = (GameObject)Instantiate(ResourceManager.inst.LoadLogin("login/login"));
		obj.transform.parent = transform.parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
	}
}
