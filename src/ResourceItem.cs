/*
 * When its object is destroyed, unloads the stored resource path through ResourceManager.
 */
using UnityEngine;

public class ResourceItem : MonoBehaviour {
	
	//资源释放时调用的资源路径
	public string resource;
	
	void OnDestroy()
	{
		if(resource!=null)
		{
		    ResourceManager.inst.Unload(resource);
		}
	}
	
}
