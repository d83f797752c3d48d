/*
 * Fetches the friends who helped unlock a world over the client socket and keeps them in the
 * static friends list. init registers the reply handler; GetHelpFriends sends the request. The
 * handler decodes the protobuf reply, replaces the list and raises GET_HELP_FRIENDS for listeners
 * such as the unlock panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using ProtoBuf;
using common;
using common.Common_Base;
using Assets.Scripts.cmd;

public class WorldUnlockModel
{
    private static bool isInit = false;
    public  static List<RoleBaseInfo> friends=new List<RoleBaseInfo>();
    public static void init()
    {
        // The flag keeps repeated calls from registering the callback twice.
        if (!isInit)
        {
            isInit = true;
            ClientSocket.inst.AddCallback(CommandID.GET_HELP_FRIENDS, GetInfoReciever);
        }
    }
    public static void GetHelpFriends(int worldID)
    {
        CMD_REQ_121.CMD_REQ_121 cmd = new CMD_REQ_121.CMD_REQ_121();
        cmd.sceneId = worldID;
        ClientSocket.inst.Send(CommandID.GET_HELP_FRIENDS, cmd);
    }
    private static void GetInfoReciever(System.Object sender, MessageEventArgs e)
    {
        using (System.IO.MemoryStream ms = e.data)
        {
            CMD_RES_121.CMD_RES_121 response = ProtoBuf.Serializer.Deserialize<CMD_RES_121.CMD_RES_121>(ms);
            // The list is replaced, not merged, so it always mirrors the latest reply.
            WorldUnlockModel.friends = response.friends;
            EventDispatcher.Instance().DispatchEvent(ModuleEvent.GET_HELP_FRIENDS, WorldUnlockModel.friends);
        }
    }
}
