/*
 * Purchase confirmation dialog. SetPayID fills its labels from PayTable. OK then either calls the
 * Android activity's Pay method or reports success to PayManager directly, and Cancel reports a
 * cancel; both buttons destroy the dialog.
 */
using System;
using UnityEngine;

public class PayAlert : MonoBehaviour
{
    /// <summary>
    /// Stays true while a native payment is pending. PayManager clears it on any result callback or
    /// when the app resumes.
    /// </summary>
    public static bool paying = false;
    public GameObject txt_game_name;
    public GameObject txt_name;
    public GameObject txt_price;

    private string payID;
    private bool isUsePay;
    private string des;

    void Start()
    {

    }

    public void SetPayID(string _payID, bool _isUsePay, string _des)
    {
        payID = _payID;
        isUsePay = _isUsePay;
        des = _des;
        if (des == string.Empty)
        {
            des = PayTable.inst.lookupDes(payID);
        }
        int price = PayTable.inst.lookupPrice(payID);

        txt_game_name.GetComponent<UILabel>().text = "游戏名称：" + PayTable.inst.gamename;
        txt_name.GetComponent<UILabel>().text = PayTable.inst.lookupDes(payID);
        txt_price.GetComponent<UILabel>().text = price + " 元";
    }

    public void OnOkClick()
    {
        Console.print("pay item:" + payID);

        if (isUsePay)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            // The price is looked up again here, so an id missing from PayTable sends 0.
            jo.Call("Pay", payID, des, PayTable.inst.lookupPrice(payID));
            paying = true;
        }
        else
        {
            PayManager.inst.OnPaySuccess(payID);
        }
        Destroy(gameObject);
    }

    public void OnCancelClick()
    {
        PayManager.inst.OnPayCancel(payID);
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
