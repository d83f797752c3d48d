/*
 * Static wrappers over the Umeng analytics SDK; Start initializes it with an app key and channel
 * and turns its logging off. curlevel is shared by all the level calls, so StartLevel must come
 * first. FinishLevel, FailLevel, QuitLevel and RestartLevel report against the last level started,
 * or null if none was started.
 */
using UnityEngine;
using System.Collections.Generic;

public class UM : MonoBehaviour
{	
	//应用启动
	void Start()
	{
		Umeng.Analytics.StartWithAppKeyAndChannelId ("YOUR_UMENG_APP_KEY", "YOUR_CHANNEL_ID");
		Umeng.Analytics.SetLogEnabled (false);
	}

    private static string curlevel;
    public static void StartLevel(string level)
    {
		curlevel = level;
		Umeng.GA.StartLevel(curlevel);
    }

    public static void FinishLevel()
    {
		Umeng.GA.FinishLevel(curlevel);
    }

    public static void FailLevel()
    {
		Umeng.GA.FailLevel(curlevel);
    }

    public static void QuitLevel()
    {
		// Quitting is recorded as a level failure plus a level_quit event, so failure counts
		// include quits. RestartLevel does the same with a level_restart event.
		Umeng.GA.FailLevel(curlevel);
		Umeng.Analytics.Event("level_quit", curlevel);
    }

    public static void RestartLevel()
	{
		Umeng.GA.FailLevel (curlevel);
        Umeng.Analytics.Event("level_restart", curlevel);
    }

    public static void Pay(double cash, string item)
    {
        // The same cash value is passed as both the amount paid and the coins received, with
        // quantity 1 and source silvershell.
        Umeng.GA.Pay(cash, Umeng.GA.PaySource.silvershell, item, 1, cash);
    }

    public static void PayFailed(string id)
    {
        Umeng.Analytics.Event("pay_failed", id);
    }

    public static void PayCancel(string id)
    {
        Umeng.Analytics.Event("pay_cancel", id);
    }

    //购买消耗品，充值成功后使用
    public static void Buy(string id, double price)
    {
        Umeng.GA.Buy(id, 1, price);
    }

    //使用购买的物品
    public static void Use(string item, int amount, double price)
    {
        Umeng.GA.Use(item, amount, price);
    }

    //游戏中获得奖励
    public static void Bonus(double coin, Umeng.GA.BonusSource source)
    {
        Umeng.GA.Bonus(coin, source);
    }

    public static void Bonus(string item, int amount, double price, Umeng.GA.BonusSource source)
    {
        Umeng.GA.Bonus(item, amount, price, source);
    }

	//关卡进度分析
	public static void SetUserLevel(string level)
	{
        Umeng.GA.SetUserLevel(level);
	}

	public static void Event(string eventId)
	{
		Umeng.Analytics.Event (eventId);
	}

	public static void Event(string eventId, Dictionary<string, string> attributes, int value)
	{
		Umeng.Analytics.Event (eventId, attributes, value);
	}
	
	
}
