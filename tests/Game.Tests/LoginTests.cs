/*
 * Tests the connection to the server. With the server running, a new player logs in, gets a role
 * ID and the server's console output names that role and its upload. Without a server the game
 * plays offline with ID 0. After a connection drops mid-frame, the client reads the next stream
 * from a clean start.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Assets.Scripts.cmd;
using UnityEngine;
using Xunit;

public class LoginTests
{
	[Fact]
	public void NewPlayerLogsInAndEntersLevelOne()
	{
		if (Isolated.Enter(this)) return;
		// Console output is captured through a synchronized writer, since the game and the server
		// may write from different threads, and the old writer is restored in finally.
		TextWriter was = System.Console.Out;
		StringWriter printed = new StringWriter();
		System.Console.SetOut(TextWriter.Synchronized(printed));
		try
		{
			using (TestGame g = new TestGame(server: true))
			{
				Assert.True(g.Until(() => ClientSocket.inst.Connected && TestGame.Find("login(Clone)/start") != null));
				g.Click("login(Clone)/start");
				Assert.True(g.Until(() => Application.loadedLevelName == "battle"));
				Assert.True(UserModel.myId > 0);
				Assert.Contains("is role " + UserModel.myId, printed.ToString());
				Assert.Contains("role " + UserModel.myId + " upload", printed.ToString());
			}
		}
		finally { System.Console.SetOut(was); }
	}

	[Fact]
	public void WithoutServerStartsOffline()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = new TestGame())
		{
			Assert.True(g.Until(() => ClientSocket.inst.Disconnectd && TestGame.Find("login(Clone)/start") != null));
			g.Click("login(Clone)/start");
			Assert.True(g.Until(() => Application.loadedLevelName == "battle"));
			Assert.Equal(0L, (long)UserModel.myId);
		}
	}

	[Fact]
	public void ReconnectReadsTheNewStreamWithoutTheDroppedHalfFrame()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = new TestGame())
		{
			Assert.True(g.Until(() => GameStart.gamestart && ClientSocket.inst.Disconnectd));
			TcpListener peer = new TcpListener(IPAddress.Loopback, 0);
			peer.Start();
			byte[] frame = new byte[12];	// mark, body length 0, command TEST
			// Fields are big-endian at offsets 0 and 8; the body length at offset 4 stays zero.
			BinaryPrimitives.WriteInt32BigEndian(frame, 796831028);
			BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(8), CommandID.TEST);
			int got = 0;
			// Counts each TEST frame the client delivers.
			ClientSocket.inst.AddCallback(CommandID.TEST, (s, e) => got++);
			g.Run(5);
			// Points the client at the local listener instead of the unused port it started with.
			ClientSocket.inst.SetConnectInfo("127.0.0.1", ((IPEndPoint)peer.LocalEndpoint).Port);
			// The first connection gets only 6 of the 12 bytes before it closes, leaving the
			// client with half a frame and a dropped link.
			using (Socket first = peer.AcceptSocket()) first.Send(frame, 6, SocketFlags.None);
			Assert.True(g.Until(() => ClientSocket.inst.Disconnectd));
			// A packet to send brings the client back; the new stream holds one whole frame.
			g.Run(5);
			// Sending a packet is what makes the client reconnect; Pending then shows the new
			// connection waiting.
			ClientSocket.inst.Send(CommandID.TEST, new CMD_SYS_99.CMD_SYS_99());
			Assert.True(g.Until(() => peer.Pending()));
			using (Socket next = peer.AcceptSocket())
			{
				next.Send(frame);
				// Exactly one frame must arrive: keeping the six stale bytes would make the client
				// read the new stream at the wrong offset.
				Assert.True(g.Until(() => got == 1));
			}
			peer.Stop();
		}
	}
}
