/*
 * Holds the static mail list and carries mail requests to the server and the replies back as
 * events. init must run before use. It subscribes to socket replies for MAIL_GET and MAIL_OPERATE
 * and to the disconnect and database events, and isInit makes repeat calls add nothing. A list
 * request is served from the cached list, from the server, or, after a failed server request, from
 * MailManager. Each of these paths ends with MAIL_LIST and MAIL_COUNT_CHANGED. Operation replies
 * remove the handled mails from the list and the database before MAIL_OPERATE is dispatched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using common.Common_Base;
using CMD_RES_106;
using CMD_REQ_104;
using CMD_REQ_106;
using CMD_RES_104;
using ProtoBuf;
using Assets.Scripts.cmd;


public class MailModel
{
	private static bool isInit = false;

    /// <summary>
    /// Null until the first server or database answer. After that, each answer replaces it whole,
    /// and operation replies remove entries from it in place.
    /// </summary>
    public static List<RoleMailInfo> list;

    public static void init()
    {
		if(!isInit)
		{
			isInit = true;
			EventDispatcher.Instance().addEventListener(ModuleEvent.NETDISCONNECTED,new EventDispatcher.EventCallback(OnConnectError));
			EventDispatcher.Instance().addEventListener(ModuleEvent.MAIL_LIST_DB, new EventDispatcher.EventCallback(OnDBMailListReciever));
			
			ClientSocket.inst.AddCallback(CommandID.MAIL_GET, new ClientSocket.MessageEventHander(MailReciever));
			ClientSocket.inst.AddCallback(CommandID.MAIL_OPERATE, new ClientSocket.MessageEventHander(OperateReciever));
		}
    }

    /// <summary>
    /// A null list always forces a server request, whatever fromServer says. Otherwise fromServer =
    /// false re-dispatches the cached list at once, with no network traffic.
    /// </summary>
    public static void getMailList(bool fromServer = true)
    {
		if(list == null)
		{
			CMD_REQ_104.CMD_REQ_104 mailRequest = new CMD_REQ_104.CMD_REQ_104();
	        mailRequest.type = 0;
	        ClientSocket.inst.Send(CommandID.MAIL_GET, mailRequest);
		}else{
            if (fromServer)
            {
                CMD_REQ_104.CMD_REQ_104 mailRequest = new CMD_REQ_104.CMD_REQ_104();
                mailRequest.type = 0;
                ClientSocket.inst.Send(CommandID.MAIL_GET, mailRequest);
            }else
            {
                EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_LIST, list);
                EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_COUNT_CHANGED, list.Count);
            }
		}
    }

	/// <summary>
	/// Only a failed MAIL_GET falls back to MailManager, whose MAIL_LIST_DB event comes back
	/// through OnDBMailListReciever.
	/// </summary>
	private static void OnConnectError(EventBase e){
		int cmdID = (int)e.eventValue;
		if(cmdID == CommandID.MAIL_GET)
		{
			MailManager.GetMailList();
		}
	}

    private static void OnDBMailListReciever(EventBase e)
    {
        list = (List<RoleMailInfo>)e.eventValue;
        Console.print("get mail from db:" + list.Count);
        EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_LIST, list);
        EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_COUNT_CHANGED, list.Count);
    }

    private static void MailReciever(object sender, MessageEventArgs e)
    {
        Console.print("mail data back!");
        using (MemoryStream ms = e.data)
        {
            CMD_RES_104.CMD_RES_104 mailResponse = Serializer.Deserialize<CMD_RES_104.CMD_RES_104>(ms);
            // Each reply replaces the list object and is written to SqliteManager mail by mail
            // before listeners hear of it.
            list = mailResponse.mailList;
            Console.print("mail cnt:" + list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                SqliteManager.Instance.UpdateMailData(list[i]);
            }
            EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_LIST, list);
            EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_COUNT_CHANGED, list.Count);
        }
    }

    public static void OperateMail(int _operate,RoleMailInfo info)
    {
        CMD_REQ_106.CMD_REQ_106 operateMailRequest = new CMD_REQ_106.CMD_REQ_106();
        operateMailRequest.isAll = false;
        operateMailRequest.mailId = info.id;
        operateMailRequest.operate = _operate;
        // The category sent is type / 10; for example, a type 21 mail goes as category 2, the same
        // kind of value OperateAllMail takes directly.
        operateMailRequest.type = info.type / 10;
        ClientSocket.inst.Send(CommandID.MAIL_OPERATE, operateMailRequest);
    }

    public static void OperateAllMail(int _operate, int type)
    {
        CMD_REQ_106.CMD_REQ_106 operateMailRequest = new CMD_REQ_106.CMD_REQ_106();
        operateMailRequest.isAll = true;
        operateMailRequest.operate = _operate;
        operateMailRequest.type = type;
        ClientSocket.inst.Send(CommandID.MAIL_OPERATE, operateMailRequest);
    }


    private static void OperateReciever(object sender, MessageEventArgs e)
    {
        Console.print("operate mail back!");
        using (MemoryStream ms = e.data)
        {
            CMD_RES_106.CMD_RES_106 operateMailResponse = Serializer.Deserialize<CMD_RES_106.CMD_RES_106>(ms);
			// Category 1 replies also make FriendManager request the friend list again.
			if(operateMailResponse.type == 1){
				FriendManager.requestFriendList();
			}
			
            // Handled mails are removed before MAIL_OPERATE fires, so listeners reading
            // MailModel.list already see them gone.
            for (int i = 0; i < operateMailResponse.mailReulst.Count; i++)
            {
                RemoveMailByID(operateMailResponse.mailReulst[i].id);
            }
			
            EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_OPERATE, operateMailResponse);
            EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_COUNT_CHANGED, list.Count);
        }


    }

	//只能在operateReciever 中调用
    private static void RemoveMailByID(long id)
    {
        // Deletes the database row first, then every list entry with this id. The i-- after Remove
        // stops the loop from skipping the element that shifts into slot i.
        SqliteManager.Instance.DeleteMailByID(id);
        for (int i = 0; i < list.Count; i++)
        {
            RoleMailInfo info = list[i];
            if (info.id == id)
            {
                list.Remove(info);
                i--;
				continue;
            }
        }
    }
}
