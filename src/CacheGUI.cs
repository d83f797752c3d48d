/*
 * Keeps two NGUI views, the level-entry screen and the guide, alive across scene loads. Each is
 * built once from a prefab under the first UIRoot. Opening moves the cached object back under that
 * UIRoot and shows it. Recycle moves it under this object and hides it, so the views are reused
 * rather than rebuilt. Awake must set inst before other scripts call these methods.
 */
using UnityEngine;

public class CacheGUI : MonoBehaviour
{
		public	static	CacheGUI	inst;
		public	GameObject	guidView
		{ 
			get{ 
				// Reading guidView builds the view if needed and, through OpenGuid, also shows it.
				if (mGuidView == null)
					OpenGuid (); 
				return mGuidView; }
		}
		GameObject	mEnterLevel;
		GameObject	mGuidView;

		void Awake ()
		{
				inst = this;
		}
		// Use this for initialization
		void Start ()
		{
				DontDestroyOnLoad (gameObject);
		}
		
		// Update is called once per frame
		void Update ()
		{
				
		}

		public void Recycle (GameObject obj)
		{
				obj.transform.parent = this.transform;
		if (obj == mGuidView) {
						Transform t = inst.guidView.transform.Find ("StagePanel");
						Transform m = mGuidView.transform.Find ("BackPanel");
						// Destroy is deferred to the end of the frame, so childCount does not
						// shrink while this loop runs.
						for (int i = 0, max = t.childCount; i < max; i++) {
								Destroy (t.GetChild (i).gameObject);
						}
			UIPanel panel = m.GetComponent<UIPanel> ();
			panel.clipping = UIDrawCall.Clipping.None;  
				} 
				obj.SetActive (false);
		}


		public void OpenLevel(object param = null)
		{
				if (mEnterLevel == null) {
						mEnterLevel = ResourceManager.inst.InstantiatePrefab ("gui/main_begin", UIRoot.list [0].transform, null);
						DontDestroyOnLoad (mEnterLevel);
				} else {
						mEnterLevel.transform.parent = UIRoot.list [0].transform;
				}

				// A non-null param is stored on an AppParams component, which is added on first
				// use. A null param clears any earlier value so the screen does not read a stale
				// one.
				if (param != null) {
						AppParams t = mEnterLevel.GetComponent<AppParams> ();
						if (t == null) {
								t = mEnterLevel.AddComponent<AppParams> ();
						}
						t.param = param;
				} else {
						AppParams t = mEnterLevel.GetComponent<AppParams> ();
						if (t != null) {
								t.param = null;
						}
				}

				mEnterLevel.SetActive (true);
		}
		
		public	void	OpenGuid ()
		{           
				if (mGuidView == null) {
						mGuidView = ResourceManager.inst.InstantiatePrefab ("gui/Newguide", UIRoot.list [0].transform, null);
						DontDestroyOnLoad (mGuidView);
				} else {
						mGuidView.transform.parent = UIRoot.list [0].transform;
				}
				
				mGuidView.SetActive (true);
		}
		
		public	void	CloseGuid ()
		{
				if (mGuidView == null) {
						return;
				}		
				Recycle (mGuidView);
		}
}
