/*
 * Opens a loopback TCP listener when the component starts and runs a coroutine that serves one
 * client at a time, polling once per second. Text from the client is either sent as a Unity
 * message to a named GameObject or run as Lua, and Log writes replies back over the same
 * connection. OnDestroy sets closed and closes both sockets, which ends the coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System;
using System.Text;

public class Telnet:MonoBehaviour
{
    public static Telnet inst = null;
    Socket server;
    Socket client;
    bool closed = false;

    IEnumerator ClientService()
    {
        string data = null;
        byte[] bytes = new byte[512];
        while (!closed)
        {
            try
            {
                // The listener is non-blocking, so Accept throws SocketException when no client is
                // waiting. The exception is ignored and the loop tries again after one second.
                client = server.Accept();
            }
            catch (SocketException)
            {
            }

            if (closed)
                break;

            if (client==null)
            {
                yield return new WaitForSeconds(1);
                continue;
            }

            int i = 0;
            while (!closed)
            {
                if (i > 0)
                {
                    data = Encoding.ASCII.GetString(bytes, 0, i);
					
                    i = 0;
                    bool script = true;
                    // Each receive is treated as one command. "Player.Die\r\n" splits into
                    // "Player" and "Die\r\n", and if a GameObject named Player exists, the message
                    // Die is sent to it. Input like "a.b.c", or an unknown object name, falls
                    // through to Lua.
                    if (data.Contains("."))
                    {
                        string[] objs = data.Split('.');
                        if (objs != null && objs.Length == 2)
                        {
                            GameObject obj = GameObject.Find(objs[0]);
                            if (obj != null)
                            {
                                script = false;
                                obj.SendMessage(objs[1].Replace("\r\n", string.Empty), SendMessageOptions.DontRequireReceiver);
                            }
                        }
                    }
                    if (script)
                    {
                        try
                        {
                            GameStart.lual.DoString(data);
                        }
                        catch (System.Exception e)
                        {
                            Log(e.Message);
                        }
                    }
                }
                else if (!client.Connected)
                    break;
                yield return new WaitForSeconds(1);

                if(closed)
                    break;

                try
                {
                    i = client.Receive(bytes);
                    // A zero-byte receive means the peer closed the connection. Breaking out
                    // closes the client and returns to accepting new connections.
                    if (i <= 0)
                        break;
                }
                catch (SocketException)
                {
                }
            }

            client.Close();
            client = null;
        }
    }

    void Awake()
    {
        inst = this;
    }


    // Use this for initialization
    void Start()
    {
        server = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        // The port comes from GAME_TELNET_PORT, or 9101 if that is unset. A non-numeric value
        // makes int.Parse throw here.
        server.Bind(new IPEndPoint(IPAddress.Loopback, int.Parse(Environment.GetEnvironmentVariable("GAME_TELNET_PORT") ?? "9101")));
        server.Listen(1);
        server.Blocking = false;
        StartCoroutine(ClientService());
    }

    void OnDestroy()
    {
        inst = null;
        closed = true;
        if (client != null) client.Close();
        if (server != null) server.Close();
    }

	public static void Log(String msg)
	{
		Socket c = inst != null ? inst.client : null;
		try
		{
			if (c != null)
				c.Send(Encoding.UTF8.GetBytes(msg + "\r\n"));
		}
		catch (Exception)
		{
		}
	}
	public static void LogError(String msg)
	{
		Log(msg);
	}
}
