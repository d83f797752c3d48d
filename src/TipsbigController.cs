/*
 * Shows a shop prompt whose target tab is set in advance through the static shopselect, which also
 * records the window to close. On buy it destroys the prompt and that parent window. It then
 * either returns to the main scene when in battle or opens the Shop panel through an OPEN_PANEL
 * event.
 */
using UnityEngine;

public class TipsbigController : MonoBehaviour {
    static Transform parent;
	public static int shopselectIndex=0;
	public static string loadedLevelName;

	void Start () {
		loadedLevelName = string.Empty;
	}
    public static void shopselect(int id, Transform p = null)
    {
        parent = p;
		// Only ids 1, 2 and 4 change the tab; any other id keeps the previous shopselectIndex.
		switch (id) {
		case 1:
			shopselectIndex = ShopController.SHOP_TAB_MONEY;
			break;
		case 2:
			shopselectIndex = ShopController.SHOP_TAB_NORMAL;
			break;
		case 4:
			shopselectIndex = ShopController.SHOP_TAB_RMB;
			break;
		}
    }
    public void OnBuyClick()
    {
        Destroy(this.gameObject);
        if (parent != null && parent.name != "UI Root")
        {
            Destroy(parent.gameObject);
        }
		loadedLevelName = Application.loadedLevelName;
		if (loadedLevelName == "battle") {
			ResourceManager.inst.LoadLevel ("main");
		} else {
        	showPanel("Shop",false,shopselectIndex);
		}
    }

    public void OnCloseClick()
    {
        Destroy(this.gameObject);
    }

    void showPanel(string path, bool isCache = false,object param = null)
    {
        OpenPanelEvent ope = new OpenPanelEvent();
        ope.eventName = ModuleEvent.OPEN_PANEL;
        ope.path = path;
        ope.param = param;
        EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(ope);
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
