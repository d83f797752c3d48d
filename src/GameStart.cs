/*
 * A persistent MonoBehaviour that boots the game. Awake sends console output to Unity's log and to
 * Telnet, and registers the tagged static methods of three script classes in a new Lua state.
 * Start keeps the screen awake and begins resource extraction. Update waits until ResourceManager
 * reports ready, then once opens the database, loads the XML data, runs config/main.lua and caches
 * its loadScene function. Update also handles the Escape key, and OnApplicationPause schedules or
 * cancels an Android alarm for full energy.
 */
using System;
using LuaInterface;
using UnityEngine;

public class GameStart : MonoBehaviour
{
    public static LuaState lual;
    public static LuaFunction loadScene;
    public static Boolean gamestart = false;
    AndroidJavaObject alarmJavaObj;
    public static bool isfirstquit = true;
    void Awake()
    {
        if (Application.platform != RuntimePlatform.Android) {
            // Console output is switched off except on Android; the outputs below are still
            // registered.
            Console.SetEnabled(false);    
        }
        Console.AddLogOutput(Debug.Log);
        Console.AddLogOutput(Telnet.Log);
        Console.AddWarningOutput(Debug.LogWarning);
        Console.AddWarningOutput(Telnet.Log);
        Console.AddErrorOutput(Debug.LogError);
        Console.AddErrorOutput(Telnet.LogError);
        // The Lua state is built in Awake, so registration comes before any script runs in Update.
        lual = new LuaState();
        LuaRegistrationHelper.TaggedStaticMethods(lual, typeof(LuaBattleScript));
        LuaRegistrationHelper.TaggedStaticMethods(lual, typeof(LuaGameScript));
        LuaRegistrationHelper.TaggedStaticMethods(lual, typeof(LuaNetScript));
    }

    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        DontDestroyOnLoad(this.gameObject); //场景切换时不销毁
        gamestart = false;
        ResourceManager.inst.CheckExtractResource();
    }

    void Update()
    {
        // The gamestart flag makes this block run once; Start resets it to false.
        if (gamestart==false && ResourceManager.inst.ready) {
            SqliteManager.Instance.OpenDB();
            XmlManager.Init();
            lual.DoFile("config/main.lua");
            // loadScene stays null until main.lua has been run here.
            loadScene = lual.GetFunction("loadScene");
            gamestart = true;
        }
        if (Input.GetKeyDown(KeyCode.Escape))  //设备上的返回键
        {
            // In the battle scene, back goes to the next game; elsewhere the platform decides what
            // happens.
            if (Application.loadedLevelName == "battle")
            {
                if(BattleUI.instObj != null)
                    BattleUI.instObj.NextGame();
            }
            else
            {
                // On these two pay platforms, back calls exit on the current Android activity.
                if (PayTable.inst.platform == PayTable.PLATFORM_EGAME ||PayTable.inst.platform == PayTable.PLATFORM_CMCC)
                {
                        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                        jo.Call("exit");
                }
                else
                {

                    GameObject obj = GameObject.Find("gui/closegame");
                    UIRoot uiRoot = GameObject.FindObjectOfType(typeof(UIRoot)) as UIRoot;
                    // The static isfirstquit toggles: the first press shows the closegame prompt
                    // and the second press destroys it.
                    if (isfirstquit)
                    {
                        ResourceManager.inst.InstantiatePrefab("gui/closegame", uiRoot.transform);
                        isfirstquit = false;
                    }
                    else
                    {
                        Destroy(obj);
                        isfirstquit = true;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Creates the alarm object and calls its static init only on first use, then reuses it.
    /// </summary>
    private AndroidJavaObject getAlarmJavaObj()
    {
        if (alarmJavaObj == null)
        {
            alarmJavaObj = new AndroidJavaObject("com.brinera.meishimiaomiaomiao.AlarmReceiver");
            alarmJavaObj.CallStatic("init");
            Console.print("unity init alarmJavaObject...");
        }
        return alarmJavaObj;
    }

    void OnApplicationPause(bool paused)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (paused)
            {
                //切换到后台
                Console.print("切换到后台");
                long max = EnergyManager.getEnergyMaxTime();
                // An alarm is scheduled only for a positive max time, and that time is passed
                // multiplied by 1000.
                if (max > 0)
                {
                    alarmJavaObj = getAlarmJavaObj();
                    alarmJavaObj.CallStatic("addOnceAlarm", StringTable.inst.getString((int)StringIndex.NOTIFICATION_ENERGY_TAG), StringTable.inst.getString((int)StringIndex.NOTIFICATION_ENERGY), StringTable.inst.getString((int)StringIndex.NOTIFICATION_ENERGY_BODY), "energyMaxAlarm", EnergyManager.getEnergyMaxTime() * 1000);
                }
                else
                {
                    Console.print("energyMaxTime is 0");
                }
            }
            else
            {
                // On resume, the pending alarm is cancelled by name and AddEnergy is called.
                alarmJavaObj = getAlarmJavaObj();
                Console.print("后台唤醒");
                alarmJavaObj.CallStatic("cancelAlarm", "energyMaxAlarm");
                EnergyManager.AddEnergy();
            }
        }

    }
}
