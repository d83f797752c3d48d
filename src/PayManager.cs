/*
 * Entry point for purchases: pay opens the PayAlert dialog under the scene's UIRoot. The success,
 * failure and cancel callbacks clear PayAlert.paying, report the item to UM and broadcast a
 * PayResult on ModuleEvent.PAY_RESULT. Success also writes a PayLog row through SqliteManager. The
 * component sets inst in Start and survives scene loads. PayAlert calls back through inst, so
 * Start must run before any dialog is answered.
 */
using UnityEngine;
using System;

public class PayManager : MonoBehaviour {
    public static PayManager inst;
    public static string PAY_DIAMOND_ONE_FIRST = "pay_diamond_one_first";
    public static string PAY_DIAMOND_ONE = "pay_diamond_one";
    public static string PAY_DIAMOND_TWO_FIRST = "pay_diamond_two_first";
    public static string PAY_DIAMOND_TWO = "pay_diamond_two";
    public static string PAY_DIAMOND_THREE_FIRST = "pay_diamond_three_first";
    public static string PAY_DIAMOND_THREE = "pay_diamond_three";
    public static string PAY_UNLOCK_FIRST = "pay_unlock_first";
    public static string PAY_UNLOCK = "pay_unlock";
    public static string PAY_KNIFE = "pay_knife";
    public static string PAY_BLUE = "pay_blue";
    public static string PAY_GOLD = "pay_gold";
    public static string PAY_FRESH = "pay_fresh";
    public static string PAY_STEP = "pay_step";
    public static string PAY_STEP_FIRST = "pay_step_first";
    public static string PAY_SWAP = "pay_swap";

    //是否使用内购
    private static bool isUsePay = true;

	// Use this for initialization
	void Start () {
        inst = this;

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            isUsePay = false;
        }
        DontDestroyOnLoad(gameObject);
	}

	// Update is called once per frame
	void Update () {
	
	}

	public static void pay(string itemID, string des = "")
    {
        // des is reset to empty whatever the caller passes, so SetPayID always takes the
        // description from PayTable.
        des = string.Empty;
        // A UIRoot must exist in the scene, because the dialog prefab is parented to its
        // transform.
        UIRoot root = GameObject.FindObjectOfType(typeof(UIRoot)) as UIRoot;
		
		GameObject go = ResourceManager.inst.InstantiatePrefab("gui/massagebuyitem", root.transform, null);

        go.GetComponent<PayAlert>().SetPayID(itemID, isUsePay, des);
    }

    public void OnPaySuccess(string id)
    {
        PayAlert.paying = false;
        //统计计费数据
        int price = PayTable.inst.lookupPrice(id);
        UM.Pay(price, PayTable.inst.lookupDes(id));

		
		PayLog payLog=new PayLog();

		payLog.payID=id;
		payLog.count=1;
		// The time is the result of DateTimeUtil.GetUnixTime converted to int. Each success logs a
		// count of one.
		payLog.time=Convert.ToInt32(DateTimeUtil.GetUnixTime(System.DateTime.Now));

		SqliteManager.Instance.InsertPayLogData(payLog);
		
        // errInt is 0 on every result sent from this class.
        PayResult result = new PayResult(PayResult.PAY_SUCCESS, id, 0);
        EventDispatcher.Instance().DispatchEvent(ModuleEvent.PAY_RESULT, result);
        Console.print("pay success call back:" + id);
    }

    public void OnPayFailed(string id)
    {
        PayAlert.paying = false;
        UM.PayFailed(PayTable.inst.lookupDes(id));

        PayResult result = new PayResult(PayResult.PAY_FAILED, id, 0);
        EventDispatcher.Instance().DispatchEvent(ModuleEvent.PAY_RESULT, result);
        Console.print("pay failed call back:" + id);
    }

    public void OnPayCancel(string id)
    {
        PayAlert.paying = false;
        UM.PayCancel(PayTable.inst.lookupDes(id));

        PayResult result = new PayResult(PayResult.PAY_CANCEL, id, 0);
        EventDispatcher.Instance().DispatchEvent(ModuleEvent.PAY_RESULT, result);
        Console.print("pay cancel call back:" + id);
    }

    void OnApplicationPause(bool paused)
    {

        // On resume after a native payment started, the game is unfrozen and the flag is cleared,
        // whether or not a result callback arrived.
        if (!paused && PayAlert.paying != false)
        {
            if (GameController.instObj != null)
            {
                GameController.instObj.UnFreeze();
            }
            PayAlert.paying = false;
        }
    }
}
