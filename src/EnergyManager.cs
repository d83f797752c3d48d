/*
 * Keeps stored energy in step with the clock and resets daily data, on one object that survives
 * scene loads. Once resources are ready and the game has started, Update loads the database a
 * single time, then calls AddEnergy every second and initData every 60 seconds. Energy is derived
 * from the stored time at which it will be full: each missing point is 360 seconds before that
 * time. playerChange recomputes that time whenever an energy player change arrives, and AddEnergy
 * turns it back into a point count.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class EnergyManager : MonoBehaviour
{
    /// <summary>
    /// Seconds needed to recover one energy point; both the forward and reverse conversions use it.
    /// </summary>
    public static int replayEnergyInterval = 360;//回一点体力需要的时间
    private float min=0; 
    private float second=0;
    /// <summary>
    /// Static, so the database load and first sync in Update run once per process, even if another
    /// instance is created.
    /// </summary>
    private static bool _init = false;

    void Start()
    {
        DontDestroyOnLoad(gameObject);
        // 添加用户信息监听
        EventDispatcher.Instance().addEventListener(ModuleEvent.PLAYER_CHANGE, playerChange);
    }

    /// <summary>
    /// Derives current energy from the stored full-energy time. While that time is still ahead,
    /// energy = maximum − ceil(secondsLeft / 360): with maximum 30 and 400 seconds left, ceil(1.11)
    /// = 2, giving 28. The value is written only when it differs from the stored energy. Once the
    /// time has passed, energy below the maximum is filled to the maximum.
    /// </summary>
    public static void AddEnergy()
    {   
        int curTime = Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now));
		if((int)UserModel.replayEnergyTime > curTime)
		{
			int energy = 0;
			if((int)UserModel.replayEnergyTime <= curTime)
			{
				energy = (int)UserModel.getMaxEnergy();
			}
			else
			{
				//没玩时加精力，(最大精力-现有精力)*精力回复时间=没玩时间
				//没玩时加精力(最大-（replay-cur）/精力回复时间)
				//最大精力-（replay-cur）
				energy = (int)UserModel.getMaxEnergy() - (int)System.Math.Ceiling(((double)((int)UserModel.replayEnergyTime - curTime) / replayEnergyInterval));
			}

			if(energy != (int)UserModel.energy)
			{
				SqliteManager.Instance.UpdateUserEnergy(energy,1);
			}

			// When energy has reached the maximum, the full-energy time is moved to now, so later
			// calls take the else branch.
			if ((int)UserModel.energy >= UserModel.getMaxEnergy())
            {
                SqliteManager.Instance.UpdateUserReplayEnergyTime(Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now)));
            }
		}
		else
		{
			if((int)UserModel.energy < UserModel.getMaxEnergy())
			{
				SqliteManager.Instance.UpdateUserEnergy((int)UserModel.getMaxEnergy(), 1);
			}
		}
    }
    

    void OnDestroy()
    {
        // 移除用户信息监听
        EventDispatcher.Instance().removeEventListener(ModuleEvent.PLAYER_CHANGE, playerChange);
    }

    void playerChange(EventBase eb)
    {
        // Only events whose value is the string "energy" recompute the full-energy time; other
        // player changes are ignored.
        if (eb.eventValue != null && eb.eventValue.ToString() == "energy")
        {
            if ((int)UserModel.energy >= UserModel.getMaxEnergy())
            {
                SqliteManager.Instance.UpdateUserReplayEnergyTime(Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now)));
            }
            else
            {
                // Full time = now + missing points × 360. For example, maximum 30 and energy 27
                // gives now + 1080, which AddEnergy turns back into 30 − ceil(1080 / 360) = 27.
                SqliteManager.Instance.UpdateUserReplayEnergyTime(Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now)) + ((int)UserModel.getMaxEnergy() - (int)UserModel.energy) * replayEnergyInterval);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing runs until the ResourceManager instance exists and reports ready.
        if (ResourceManager.inst == null || ResourceManager.inst.ready == false)
        {
            return;
        }

        if (GameStart.gamestart && !_init)
        {
            _init = true;
            SqliteManager.Instance.QueryData();
            // A stored nickname equal to this literal is replaced with a name from XmlManager.
            if (UserModel.nickName == "测试")
            {
                SqliteManager.Instance.UpdateUserName(XmlManager.GetRoleName());
            }
            Console.print("数据库ReplayEnergyTime：" + DateTimeUtil.ConvertTimeByUnix((int)UserModel.replayEnergyTime));
            initData();
            // initData runs before AddEnergy, so daily resets happen before the first energy sync.
            AddEnergy();
        }
        if (!_init) return;
        // 精力计算
        second += Time.deltaTime;
        if (second >= 1)
        {
            //精力计算
            second = 0;
            AddEnergy();
        }
        min += Time.deltaTime;
        if(min >= 60) {
            min = 0;
            initData();
        }
    }

    /// <summary>
    /// 获得精力恢复最大时间
    /// </summary>
    /// <returns>The energy max time.</returns>
    public static int getEnergyMaxTime()
    {
        if ((int)UserModel.energy < UserModel.getMaxEnergy())
        {
            int curTime = Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now));
            int time = (int)UserModel.replayEnergyTime - curTime;
            return time < 0 ? 0 : time;
        }
        return 0;
    }

    /// <summary>
    /// Runs the daily reset when at least one day separates the last clear time and now. It resets
    /// friend gift, request and help counters, saves now as the last clear time, deletes shop logs,
    /// and empties the daily sale record, which restores the half price that EnergyController
    /// offers.
    /// </summary>
    private void initData()
    {
        // 每天清零的数据
        DateTime now = DateTime.Now;
        DateTime lastClear = DateTimeUtil.ConvertTimeByUnix((int)UserModel.lastClearTime);

        int DayDif = DateTimeUtil.DaysBetweenTwoDate(lastClear, now);
		if(DayDif > 0)
		{
            FriendManager.ResetFriendGetEnergy();
            FriendManager.ResetFriendSendEnergy();
            FriendManager.ResetFriendRequestEnergy();
            FriendManager.ResetRequestHelp();
            SqliteManager.Instance.UpdateUserLastClearTime(Convert.ToInt32(DateTimeUtil.GetUnixTime(now)));
            SqliteManager.Instance.DeleteShopLogs();
            SqliteManager.Instance.UpdateUserEverydaySale(string.Empty);
		}
    }
}
