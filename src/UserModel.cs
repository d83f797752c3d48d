/*
 * Static store of the signed-in player's profile, currency, sign-in and world progress, with most
 * numbers held as ObscuredInt or ObscuredLong from the anti-cheat library. The JSON strings rmbPay
 * and firstSale record one-time purchases and daily sales. The helper methods parse them again on
 * every call to answer whether an id is present.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using UnityEngine;

public class UserModel :MonoBehaviour {
    public static ObscuredInt MAX_STAGE_NUM;
    // Source code of a change, kept in the user log; free of the literal codes callers pass.
    public enum db_source { 商城支付 = 10 }
	void Start () {
	
	}
	
	void Update () {
	
	}

    #region GET/SET
    public static ObscuredLong myId { set; get; }
    public static string nickName { set; get; }
	public static string head{set;get;}
    public static ObscuredInt level { set; get; }
    public static ObscuredInt signStatus { set; get; }
    public static ObscuredInt signIndex { set; get; }
    public static ObscuredInt signRemainCnt { set; get; }
    public static ObscuredInt signCnt { set; get; }
    public static ObscuredInt signRemainDay { set; get; }

    public static ObscuredInt energy{set;get;}
    public static ObscuredInt rmb { set; get; }
    public static ObscuredInt money { set; get; }
    public static ObscuredInt replayEnergyTime { set; get; }
    public static ObscuredInt createTime { set; get; }
    public static ObscuredInt lastClearTime { set; get; }
	public static ObscuredInt get_new_gift{ set; get; }
    public static ObscuredInt OpenWorldID { set; get; }
    public static ObscuredInt currentWorldMap { set; get; }

    public static string starAward { set; get; }
    public static string firstSale { set; get; }
    public static string rmbPay { set; get; }

    //是否永久消费，传入地图名字（这种一次性商品很重要）
    //rmbPay格式如：{城外地图:2,}
    public static bool isForeverRmbPay(string payID)
    {
        bool ret = false;
        JSONNode jsonData = JSONNode.Parse(rmbPay);
        // An id counts as bought when its node prints as a non-empty string; if parsing yields
        // null the answer is false.
        if (jsonData != null && jsonData[payID].ToString() != string.Empty)
        {
            ret = true;
        }
        return ret;
    }
    //是否有每日销售
    public static bool isEverydaySale(string saleID)
    {
        JSONNode jsonData = JSONNode.Parse(firstSale);
        // Same test as isForeverRmbPay, applied to the firstSale JSON.
        if (jsonData != null && jsonData[saleID].ToString() != string.Empty)
        {
            return true;
        }
        return false;
    }
    //最大体力值
    public static ObscuredInt getMaxEnergy()
    {
        // Base of 30 plus 5 per level of medal 7: level 2 gives 40.
        ObscuredInt ret = 30;
        ret += MedalModel.getMedalLevel(7) * 5;
        return ret;
    }
    #endregion
}
