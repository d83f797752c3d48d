/*
 * Sends sign requests with operate 0 to query, 1 to sign in and 2 to make up a day. Once init has
 * registered the callback, each reply is decoded and rebroadcast as SING_INFO_BACK.
 */
using Assets.Scripts.cmd;
using System;
using System.IO;
using ProtoBuf;

public class SignModel {
	
	private static bool isInit = false;
	public static void init(){
		if(!isInit){
			isInit = true;
			ClientSocket.inst.AddCallback(CommandID.SIGN,GetInfoReciever);
		}
	}
	
	/// <summary>
	/// 0：查询信息，
	/// 1：签到领取，
	/// 2：补签领取
	/// </summary>
	public static void Operate(int operate){
		CMD_REQ_103.CMD_REQ_103 cmd = new CMD_REQ_103.CMD_REQ_103();
		cmd.operate = operate;
		ClientSocket.inst.Send(Assets.Scripts.cmd.CommandID.SIGN, cmd);
	}
	
	private static void GetInfoReciever(System.Object sender,MessageEventArgs e)
	{
		using (MemoryStream stream = e.data)
		{
			//signStatus = status=0/1/2（未签到/已签到未领取奖励/已签到已领取奖励）
			CMD_RES_103.CMD_RES_103 result = ProtoBuf.Serializer.Deserialize<CMD_RES_103.CMD_RES_103>(stream);
			// Only query replies are written to the stored sign fields here; for claim replies,
			// that is left to the event's handlers.
			if(result.operate == 0){
				int signStatus = result.status;
				int signIndex = result.index;
				int signRemainCnt = result.remainMakeupCount;
				int signCnt = result.makeupCount;
				int signRemainDay = result.remainDays;// 本月剩余天数

				SqliteManager.Instance.UpdateUserSignStatus(signStatus);
				SqliteManager.Instance.UpdateUserSignIndex(signIndex);
				SqliteManager.Instance.UpdateUserSignRemainCnt(signRemainCnt);
				SqliteManager.Instance.UpdateUserSignCnt(signCnt);
				SqliteManager.Instance.UpdateUserSignRemainDay(signRemainDay);
			}

			// The decoded result is dispatched whatever the operate.
			EventDispatcher.Instance().DispatchEvent(ModuleEvent.SING_INFO_BACK,result);
		}
	}
	
}
