/*
 * Static helpers that put short messages on screen by instantiating a popup prefab and writing
 * text into its label. Overloads taking an id look the text up in the string table and, when
 * arguments are given, fill it with string.Format. An id with no text shows nothing. The
 * parentless overloads attach to the first UIRoot found in the scene.
 */
using UnityEngine;

public class PopManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	public static void showNotice(string msg){
		UIRoot ui = GameObject.FindObjectOfType<UIRoot>();
		showPopNotice(ui.transform,msg);
	}
	public static void showNotice(int id){
		string msg=null;
		if(!ParserMsg(id,out msg)){return;}
		showNotice(msg);
	}
	public static void showNotice(int id,params object[] args){
		string msg=null;
		if(!ParserMsg(id,out msg)){return;}
		
		string final=string.Format(msg,args);
		showNotice(final);			
	}
	//tipsbig
	public static void showtips(string msg){
		UIRoot ui = GameObject.FindObjectOfType<UIRoot>();
		
		showtipsbig (ui.transform, msg);
	}
	public static void showtips(int id){
		// This overload notifies TipsbigController before the lookup and with no parent, so the
		// call happens even when the id has no text.
		TipsbigController.shopselect (id, null);
		string msg=null;
		if(!ParserMsg(id,out msg)){return;}
		showtips(msg);
	}
	public static void showtips(int id,params object[] args){
		string msg=null;
		if(!ParserMsg(id,out msg)){return;}

		string final=string.Format(msg,args);
		showtips(final);
	}
	public static void showPopNotice(Transform _parent,string msg){
		GameObject panel = ResourceManager.inst.InstantiatePrefab ("gui/PopNotice", _parent);
		// The label is reached by a fixed child path inside the PopNotice prefab; renaming any of
		// those children breaks this lookup.
		UILabel lab = panel.transform.Find ("tips 1").transform.Find ("Sprite").transform.Find ("txt").gameObject.GetComponent<UILabel> ();
		lab.text = msg;
	}
	public static void showPopNotice(Transform _parent,int id){
		string msg=null;
		if(!ParserMsg(id,out msg)){return;}
		
		showPopNotice(_parent,msg);
	}
	public static void showPopNotice(Transform _parent,int id,params object[] args){
		string msg=null;
		if(!ParserMsg(id,out msg)){return;}
		
		string final=string.Format(msg,args);
		showPopNotice(_parent,final);		
	}


	//tipsbig
	public static void showtipsbig(Transform _parent,string msg){
		GameObject panel = ResourceManager.inst.InstantiatePrefab ("gui/tipsbig", _parent);
		UILabel lab = panel.transform.Find ("Label").gameObject.GetComponent<UILabel> ();
		lab.text = msg;
	}
	public static void showtipsbig(Transform _parent,int id){
		string msg=null;
		if(!ParserMsg(id,out msg)){return;}
		
		// Here TipsbigController is notified only after the text lookup succeeds, and with the
		// given parent.
		TipsbigController.shopselect (id, _parent);
		showtipsbig(_parent,msg);
	}
	public static void showtipsbig(Transform _parent,int id,params object[] args){
		string msg=null;
		if(!ParserMsg(id,out msg)){return;}
		
		string final=string.Format(msg,args);
		showtipsbig(_parent,final);		
	}
	/// <summary>
	/// Fails only when the string table returns null for the id; an empty string still counts as
	/// found.
	/// </summary>
	private static bool ParserMsg(int id,out string ret){
		ret = null;
		string txt = StringTable.inst.lookup(id);
		if(txt==null)
			return false;
		
		ret = txt;
		return true;
	}
}
