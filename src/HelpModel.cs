/*
 * Sends a help request for chosen friends over the client socket. Once init has registered the
 * reply callback, each reply is rebroadcast as NEED_HELP_BACK with no payload.
 */
using System;
using ProtoBuf;
using Assets.Scripts.cmd;
using CMD_REQ_120;

public class HelpModel {

	private static bool isInit = false;
	public static void init()
	{
		if(!isInit)
		{
			isInit = true;
			ClientSocket.inst.AddCallback(CommandID.NEED_HELP, NeedHelpReciever);
		}
	}
	
	public static void NeedHelp(CMD_REQ_120.CMD_REQ_120 cmd)
	{
		ClientSocket.inst.Send(CommandID.NEED_HELP, cmd);
	}
	
	private static void NeedHelpReciever(System.Object sender,MessageEventArgs e)
	{
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.NEED_HELP_BACK,null);
	}
}
