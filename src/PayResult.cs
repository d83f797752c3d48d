/*
 * Payload of ModuleEvent.PAY_RESULT: type holds one of the three PAY_ constants, and id holds the
 * item id.
 */
using UnityEngine;

public class PayResult
{

    public static string PAY_SUCCESS = "pay_success";
    public static string PAY_FAILED = "pay_failed";
    public static string PAY_CANCEL = "pay_cancel";

    public string type;
    public string id;
    public int errInt;

    public PayResult(string _type, string _id, int _errInt)
    {
        type = _type;
        id = _id;
        errInt = _errInt;
    }
}
