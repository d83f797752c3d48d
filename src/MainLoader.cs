/*
 * Builds the main screen on start by creating the main_map panel, scaling it uniformly by 1.40625,
 * and then creating main_logic under the same parent.
 */
using UnityEngine;

public class MainLoader : MonoBehaviour
{
	public Camera uiCamera;

	private void Start()
	{
		GameObject obj = ResourceManager.inst.InstantiatePrefab("gui/main_map", base.transform.parent, null);
		obj.transform.localScale = new Vector3(1.40625f, 1.40625f, 1.40625f);
		ResourceManager.inst.InstantiatePrefab("gui/main_logic", base.transform.parent, null);
	}

	private void Update()
	{
	}
}
