/*
 * Runs the main scene. Start resets per-visit state, builds the bottom strip and then either the
 * world map or the level screen, and OPEN_PANEL events are shown through showMain. The world map
 * and the level screen are cached instances that are toggled against each other, while any other
 * panel is recreated on each open. Static tables map level numbers to map IDs in both directions
 * and hold the goal data for the chosen scene; they are filled through SetMapID, SetMapGoalType
 * and SetMapGoal, and StartClick depends on them when a level is picked.
 */
using LuaInterface;
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.com.tortaren.app.guide;

public class GOAL
{
    public int type;
    public int role;
    public int count;
    public GOAL(int _type, int _role, int _count)
	{
		type = _type;
		role = _role;
        count = _count;
	}
}

public class MainController : MonoBehaviour
{
	public GameObject scrollView;
	public static MainController instObj;
	public GameObject mainUI;

	public static Vector3 lastPos;
	private LuaState lual = GameStart.lual;
	public static LuaFunction getMapGoalByType;

	public static List<GOAL> goalList = new List<GOAL>();
	public static GOALTYPE goalType;
	public static int goalTypeCount;
	public static int oneStarScore;
    //游戏共玩的次数   
    public static int startCount;


	private void Start()
	{
        //游戏启动后  
        startCount++;
        // startCount is static, so it counts Start calls across scene reloads; a value of 1 gates
        // the automatic sign-in, and values above 1 trigger the server upload.
        gameIDs.Clear();
        StartBattleController.Clear();
        UIEventListener.defaultFrameRate = 30;
        instObj = this;
        mUsedUnlock[0] = 9;
        mUsedUnlock[1] = 11;
        mUsedUnlock[2] = 23;
        showMain("main_buttom");

        WorldUnlockModel.init();
        if (GameController.isShowWorldUnlock)
        {
            WorldUnlockModel.GetHelpFriends((int)UserModel.OpenWorldID + 1);
            showMain("mainmap", true);
        }
        else
        {
            showMain("main_logic", true);
        }

        if (startCount > 1)
        {
            SqliteManager.Instance.UploadServer(false);
        }

        SignModel.init();
        MusicManager.instObj.PlayBackground("sound/music_main.ogg");
        // The sign reply listener is added before SignModel.Operate(0), so a reply dispatched from
        // that request can reach GetInfoReciever, which removes itself after one reply.
        EventDispatcher.Instance().addEventListener(ModuleEvent.SING_INFO_BACK, GetInfoReciever);
		EventDispatcher.Instance().addEventListener(ModuleEvent.OPEN_PANEL, OnOpenPanel);
		SignModel.Operate(0);

		//添加新手礼包
		if ((int)UserModel.get_new_gift == 0) {
			ResourceManager.inst.InstantiatePrefab ("gui/newpackage", transform.parent, null);
		}


        //判断是否有付费回来后继续的操作
        if (TipsbigController.loadedLevelName == "battle")
        {
            //清除上次修改的值
            TipsbigController.loadedLevelName = Application.loadedLevelName;
            //进入相应的界面
            OpenPanelEvent evt = new OpenPanelEvent();
            evt.eventName = ModuleEvent.OPEN_PANEL;
            evt.path = "Shop";
            evt.param = TipsbigController.shopselectIndex;
            EventDispatcher.Instance().DispatchEvent(evt);
        }
        else if (RequestEnergyController.loadedLevelName == "battle")
        {
            // Resetting the marker to the current scene name makes this redirect happen once,
            // because the next Start no longer sees "battle".
            RequestEnergyController.loadedLevelName = Application.loadedLevelName;
            OpenPanelEvent evt = new OpenPanelEvent();
            evt.eventName = ModuleEvent.OPEN_PANEL;
            evt.path = "Friend";
            evt.param = 1;
            EventDispatcher.Instance().DispatchEvent(evt);
        }
	}

	private void Awake()
	{
		// Awake runs before Start, so the Lua goal-type function is looked up before any level can
		// be picked; lual itself is read from GameStart.lual when the component is created.
		getMapGoalByType = lual.GetFunction("getMapGoalType");
	}

    public static Dictionary<int, int> mapIDs = new Dictionary<int, int>();//关数，--地图ID  
    public static Dictionary<int, int> mapLevels = new Dictionary<int, int>();//地图ID --关数，  
    public static bool isPosChanged = false;
    public static int SceneID = 0;

	GameObject mainLogicObject = null;
	GameObject mainWorldObject =null;
	GameObject loadingObject;

	void OnDestroy()
	{
		EventDispatcher.Instance().removeEventListener(ModuleEvent.SING_INFO_BACK, GetInfoReciever);
		EventDispatcher.Instance().removeEventListener(ModuleEvent.OPEN_PANEL, OnOpenPanel);
	}

	private void OnOpenPanel(EventBase eb)
	{
		if(eb is OpenPanelEvent)
		{
			OpenPanelEvent evt = eb as OpenPanelEvent;
			showMain(evt.path, evt.isCache, evt.param);
		}
	}

	private void showMain(string path, bool isCache = false, object param = null)
	{
        // mainmap and main_logic are created once and afterwards only toggled, and showing one
        // hides the other. A cached mainmap receives the new param through its AppParams
        // component, while a cached main_logic keeps the param it was created with.
        if (path == "mainmap")
        {
            if (mainWorldObject == null)
            {
                mainWorldObject = ResourceManager.inst.InstantiatePrefab("gui/" + path, transform.parent, param);
            }
            else
            {
                mainWorldObject.SetActive(true);
                mainWorldObject.GetComponent<AppParams>().param = param;
            }
            if (mainLogicObject != null)
            {
                mainLogicObject.SetActive(false);
            }
        }
        else if (path == "main_logic")
        {
            if (mainLogicObject == null)
            {
                mainLogicObject = ResourceManager.inst.InstantiatePrefab("gui/" + path, transform.parent, param);
            }
            else
            {
                mainLogicObject.SetActive(true);
            }
            if (mainWorldObject != null)
            {
                mainWorldObject.SetActive(false);
            }
        }
        else
        {
            // Any other panel is rebuilt on every open: an instance found under its gui/ path name
            // is destroyed, then a new one is created with the given param.
            if (ResourceManager.inst.IsInstantiate("gui/" + path))
            {
                Destroy(GameObject.Find("gui/" + path));
            }
            ResourceManager.inst.InstantiatePrefab("gui/" + path, transform.parent, param);
        }
	}

    private void GetInfoReciever(EventBase e)
	{
		EventDispatcher.Instance().removeEventListener(ModuleEvent.SING_INFO_BACK, GetInfoReciever);
		CMD_RES_103.CMD_RES_103 response = (CMD_RES_103.CMD_RES_103)e.eventValue;
        
        // Auto sign-in opens only when the reply status is not 2, the reply answers operate 0, the
        // player is above level 8 and this is the first Start. For example, a level 9 player on a
        // second visit gets nothing.
        if (response.status != 2 && response.operate == 0)
        {
            //自动开启签到  
            if (UserModel.level > 8 && startCount == 1)
            {
                SignParam p = new SignParam();
                p.isAuto = true;
                ResourceManager.inst.InstantiatePrefab("gui/Sign", this.transform.parent, p);
            }
        }
    }

	public void StartClick(int level)
	{
		isPosChanged = true;
		// A level without a mapIDs entry sets SceneID to -1 and opens nothing. For a known level,
		// goalList is cleared before the Lua getMapGoal call, so SetMapGoal entries start fresh
		// for that scene.
		if (mapIDs.ContainsKey(level))
		{
			goalList.Clear();
			mapIDs.TryGetValue(level, out SceneID);
			GameStart.lual.GetFunction("getMapGoal").Call(SceneID);
			CacheGUI.inst.OpenLevel(null);
		}
		else
		{
			SceneID = -1;
		}
	}

	public void StartUploadData(string title)
	{
        if (this.loadingObject != null)
        {
            return;
        }
        this.loadingObject = ResourceManager.inst.InstantiatePrefab("gui/bigloding", transform.parent, title);
        GameObject shown = this.loadingObject;
        // Closes itself after 5 seconds even when no completion call comes, unless a newer panel
        // has taken its place.
        StartCoroutine(DelayToInvoke.DelayToInvokeDo(delegate
		{
			if (loadingObject == shown)
				CompleteUploadData();
		}, 5f));
	}

	public void CompleteUploadData()
	{
		GameObject obj = loadingObject;
		if (obj == null)
		{
			return;
		}
        UnityEngine.Object.DestroyObject(obj);
        loadingObject = null;
	}

	/// <summary>
	/// mapIDs and mapLevels are kept as inverses of each other. Dictionary.Add throws
	/// ArgumentException if the level or the map ID is already present, and nothing here clears
	/// either table.
	/// </summary>
	public static void SetMapID(int level, int mapID)
	{
		mapIDs.Add(level, mapID);
		mapLevels.Add(mapID, level);
	}

	public static int getMapIDByLevel(int level)
	{
		// A level with no entry returns 0, the default that TryGetValue writes.
		int mapID;
		mapIDs.TryGetValue(level, out mapID);
		return mapID;
	}

	public static int getLevelByMapID(int mapID)
	{
		int level;
		mapLevels.TryGetValue(mapID, out level);
		return level;
	}

	public static void SetMapGoalType(int type, int count, int star)
	{
		goalType = (GOALTYPE)type;
		goalTypeCount = count;
		oneStarScore = star;
	}

	public static void SetMapGoal(int type, int role, int count)
	{
        goalList.Add(new GOAL(type, role, count));
	}



	private void Update()
	{
	}


	public static int[] mUsedItem = new int[3];
	public static int[] mUsedUnlock = new int[3];

	/// <summary>
	/// idx is 1-based: SetUseItem(1, 7) stores 7 in mUsedItem[0], so only 1 to 3 fit the three
	/// slots.
	/// </summary>
	public static void SetUseItem(int idx, int itemID)
    {
        mUsedItem[idx - 1] = itemID;
	}



	public static List<int> gameIDs = new List<int>();

}
