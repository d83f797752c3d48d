/*
 * TCP client that frames protobuf messages with a 12-byte big-endian header and hands incoming
 * frames to per-command callbacks on the Unity main thread. A background thread started by Connect
 * opens the socket and reads bytes, and OnReceive cuts them into frames. Every connection change
 * or frame is queued through PostEvent under a lock. Update drains that queue, runs the callbacks
 * and sends at most one queued packet per frame, and only after the server has answered
 * VERIFICATION. Send only queues; while the socket is down Update calls Connect, which is limited
 * to one attempt every five seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using Assets.Scripts.cmd;
using ProtoBuf;
using System.Threading;
using Assets.Scripts.com.tortaren.utils;
public class MessageEventArgs : EventArgs
{
		public	int		cmd { get; set; }
		public	MemoryStream data { get; set; }
}

public class SendMessage
{
		public	int	cmd { get; set; }
		public	object	data { get; set; }
}

/// <summary>
/// Client socket.
/// </summary>
public class ClientSocket : MonoBehaviour
{
		public delegate void MessageEventHander (object sender, MessageEventArgs e);

		/// <summary>
		/// Events passed from the socket thread to Update.
		/// </summary>
		enum Protocal
		{
				CONNECTED,
				CONNECTERROR,
				DISCONNECTED,
				DATA,
		}
		
		enum Status
		{
				NONE,
				CONNECTING,
				CONNECTED,
				DISCONNECT
		}

		/// <summary>
		/// Every frame starts with this value; the reader skips 4 bytes at a time until it matches.
		/// </summary>
		private const int PACKET_MASK = 796831028;
		/// <summary>
		/// Largest body length accepted; any other length clears the buffered data and ends the
		/// connection through the reader's exception handler.
		/// </summary>
		private const int MAX_PACKET_SIZE = 10240;
		private const int MAX_READ = 8192;

		private MemoryStream mReadStream = new MemoryStream ();
		/// <summary>
		/// Scratch buffers for the three header fields, reused for every frame on the socket
		/// thread.
		/// </summary>
		private byte[] markBytes = new byte[4];
		private byte[] lenBytes = new byte[4];
		private byte[] cmdBytes = new byte[4];
		private byte[] mReadBuffer = new byte[MAX_READ];
		private Socket mClient;
		private Status mStatus;
		private	string		mHost;
	
		private	int			mPort;
		/// <summary>
		/// Keeps the receive loop running; Close clears it.
		/// </summary>
		private bool mReceiveFlag;
		/// <summary>
		/// Set when the server answers VERIFICATION and reset on each Connect; queued packets are
		/// held until it is set.
		/// </summary>
		private bool mVerified;
		/// <summary>
		/// Seconds left before Connect may try again.
		/// </summary>
		private float mConnectCooldown;

		public	static	ClientSocket	inst;

		/// <summary>
		/// Outgoing packets, added by Send and removed by Update once sent.
		/// </summary>
		private List<PacketData> mPackets = new List<PacketData> ();
		/// <summary>
		/// Filled by the socket thread and drained by Update, so both sides lock it.
		/// </summary>
		private Queue<KeyValuePair<Protocal,MemoryStream>> mEvents =new Queue<KeyValuePair<Protocal,MemoryStream>> ();
	
		private Dictionary<int,MessageEventHander> mCallbacks = new Dictionary<int, MessageEventHander> ();

		public static bool NetAvailable {
				get { return Application.internetReachability != NetworkReachability.NotReachable; }
		}
	
		public static bool IsWifi {
				get { return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		void Awake ()
		{
				inst = this;
		}

		public bool Connected {
				get {
						return mStatus == Status.CONNECTED;
				}
		}
		
		public bool Connecting {
				get {
						return mStatus == Status.CONNECTING;
				}
		}
		
		public bool Disconnectd {
				get {
						return mStatus == Status.DISCONNECT;
				}
		}

		// Use this for initialization
		void Start ()
		{
				inst.AddCallback (CommandID.VERIFICATION, OnVerify);
				DontDestroyOnLoad (this.gameObject);
		}

		void OnVerify (object sender, MessageEventArgs e)
		{
				mVerified = true;
		}
	
		/// <summary>
		/// Adds the callback.
		/// </summary>
		/// <param name="cmd">Command id.</param>
		public void AddCallback (int cmd, MessageEventHander callback)
		{
				if (!mCallbacks.ContainsKey (cmd)) {
						mCallbacks.Add (cmd, callback);
				} else {
						// Removing the handler first stops it from being attached twice when it is
						// added again.
						MessageEventHander nc = mCallbacks [cmd];
						nc -= callback;
			nc += callback;
						mCallbacks [cmd] = nc;
				}
		}
	
		/// <summary>
		/// Dels the callback.
		/// </summary>
		/// <param name="cmd">Command id.</param>
		public void DelCallback (int cmd, MessageEventHander callback)
		{
				// The key goes when its last handler is removed.
				if (mCallbacks.ContainsKey (cmd)) {
						MessageEventHander nc = mCallbacks [cmd];
						nc -= callback;
						if (nc == null) mCallbacks.Remove (cmd); else
						mCallbacks [cmd] = nc;
				}
		}

		private MemoryStream BuildPacket (int cmd, object data)
		{
				MemoryStream mst = new MemoryStream ();
				// BitConverter uses host byte order, so ReverseBytes makes the header fields
				// big-endian on a little-endian host.
				int mask = ReverseBytes (PACKET_MASK);

				mst.Write (BitConverter.GetBytes (mask), 0, 4); //数据包头4
				mst.Write (BitConverter.GetBytes (0), 0, 4);  //数据包体长度
				mst.Write (BitConverter.GetBytes (ReverseBytes (cmd)), 0, 4); //数据包CMD
				Serializer.Serialize (mst, data);

				byte[] bod = mst.ToArray ();
				// The length field counts only the body. A 5-byte protobuf body gives a 17-byte
				// stream and a length of 5, written over the zero placeholder at offset 4.
				int bodyLen = ReverseBytes (bod.Length - 12);
				mst.Seek (4, SeekOrigin.Begin);
				mst.Write (BitConverter.GetBytes (bodyLen), 0, 4);
				// The stream is left at its end; callers read it with ToArray, which ignores the
				// position.
				mst.Seek (0, SeekOrigin.End);

				return mst;
		}

		public void Send (int cmd, object data)
		{
				MemoryStream mst = BuildPacket (cmd, data);
				lock (mPackets) {
						PacketData e = new PacketData ();
						e.cmd = cmd;
						e.data = mst;
						mPackets.Add (e);
				}
		}
	
		public void SendImmediate (int cmd, object data)
		{
				MemoryStream mst = BuildPacket (cmd, data);
				byte[] bod = mst.ToArray ();
				// Skips the queue and the verification gate, so it needs an open socket.
				mClient.Send (bod);
		}
	
		// Update is called once per frame
		void Update ()
		{
				if (mConnectCooldown > 0f) {
						mConnectCooldown -= RealTime.deltaTime;
						
						if (mConnectCooldown < 0f) {
								mConnectCooldown = 0f;
						}
				}
				
				lock (mEvents) {
					while (mEvents.Count > 0) {
						KeyValuePair<Protocal,MemoryStream> evt = mEvents.Dequeue ();
						
						switch (evt.Key) {
						case Protocal.CONNECTED:
								mStatus = Status.CONNECTED;
								Console.print ("Connected");
								
								// The verification message goes straight to the socket because
								// queued packets wait for mVerified.
								if (Login.logincmd != null) {
										MemoryStream mst = BuildPacket (CommandID.VERIFICATION, Login.logincmd);
										byte[] bod = mst.ToArray ();
										mClient.Send (bod);
								}
								break;
						case Protocal.CONNECTERROR:
						case Protocal.DISCONNECTED:
								Console.print ("Disconnected");
								mStatus = Status.DISCONNECT;
								Close (false);
								
								// Only a failed connect drops the queue, raising NETDISCONNECTED
								// once for each pending cmd. After a lost connection the packets
								// stay queued and go out after the next Connect.
								if (evt.Key == Protocal.CONNECTERROR) {
										lock (mPackets) {
												foreach (PacketData packetData in mPackets) {
														EventDispatcher.Instance ().DispatchEvent (ModuleEvent.NETDISCONNECTED, packetData.cmd);
												}
												mPackets.Clear ();
										}
								}
								break;
						case Protocal.DATA:
								byte[] data = new byte[4];
								// The DATA stream starts with the cmd in host order, written by
								// OnReceive, so the callback reads the body from the current
								// position.
								evt.Value.Read (data, 0, 4);
								int cmd = BitConverter.ToInt32 (data, 0);
								
								MessageEventArgs args = new MessageEventArgs ();
								args.cmd = cmd;
								args.data = evt.Value;
								
								if (mCallbacks.ContainsKey (cmd)) {
										mCallbacks [cmd] (this, args);
								}
								break;
						}
					}
				}				

				int packetCount = 0;
				lock (mPackets) {
						packetCount = mPackets.Count;
				}
				
				if (packetCount > 0) {
						if (mStatus != Status.CONNECTED) {
								Connect ();
						} else {
								// The packet is removed only after a successful send, so on
								// failure it stays first in line for the next connection.
								PacketData packetData = mPackets [0];

								if (mVerified) {
										try {
												MemoryStream ms = packetData.data;					

												byte[] bod = ms.ToArray ();
												mClient.Send (bod);
												mPackets.RemoveAt (0);
										} catch (Exception) {
												PostEvent (Protocal.DISCONNECTED);
										} 
								}
						}
				}

		}
	
		public void SetConnectInfo (string ip, int port)
		{
				mHost = ip;
				mPort = port;
				Connect ();
		}
	
		private void PostEvent (Protocal type, MemoryStream data = null)
		{
				lock (mEvents) {
						mEvents.Enqueue (new KeyValuePair<Protocal,MemoryStream> (type, data));
				}
		}
	
		//线程
		private Thread thread;

		public void Connect ()
		{
				if (mStatus == Status.CONNECTING)
						return;
				if (string.IsNullOrEmpty (mHost))
						return;
				// Update calls Connect every frame while there is pending data, and this limits it
				// to one attempt every five seconds.
				if (mConnectCooldown > 0f)
						return;

				mStatus = Status.CONNECTING;
				mVerified = false;
				mConnectCooldown = 5f;

				// Stops any previous socket and waits up to one second for its thread before
				// starting a new one.
				Close (false);

				thread = new Thread (new ThreadStart (SocketThread));
				thread.IsBackground = true;
				thread.Start ();
		}
	
		private void SocketThread ()
		{
				mClient = null;				
				// A partial frame left by the previous connection does not belong to this stream.
				mReadStream.SetLength (0);
				mClient = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				mClient.ReceiveTimeout = 0;
				mClient.NoDelay = true;
				
				try {
						Console.print (mHost + ":" + mPort);
						// A failed connect is detected through mClient.Connected below rather than
						// through the exception.
						mClient.Connect (mHost, mPort);
				} catch (Exception) {
				}
				
				if (!mClient.Connected) {
						PostEvent (Protocal.CONNECTERROR);
						return;
				} 
				
				PostEvent (Protocal.CONNECTED);
				mReceiveFlag = true;
		
				while (mReceiveFlag) {
						try {
								int length = mClient.Receive (mReadBuffer, mReadBuffer.Length, SocketFlags.None);
								
								// Receive returns 0 when the server closes the connection.
								if (length <= 0) {
										PostEvent (Protocal.DISCONNECTED);
										break;
								}
								OnReceive (length);			
						} catch (Exception e) {
								Console.print (e.Message);
								PostEvent (Protocal.DISCONNECTED);
								break;
						}		
				}
		}
	
		private void OnReceive (int length)
		{
				mReadStream.Seek (0, SeekOrigin.End);
				mReadStream.Write (mReadBuffer, 0, length);
				mReadStream.Seek (0, SeekOrigin.Begin);
				
				bool parsed = false;
				// Each pass needs a full 12-byte header holding the mark, the body length and the
				// cmd.
				while (RemainingBytes () >= 12) {
					mReadStream.Read (markBytes, 0, 4);
					uint mask = (uint)TypeConvert.getInt (markBytes, false);
						// A mismatched mark drops those 4 bytes, and the scan tries again with the
						// next 4.
						if (mask != PACKET_MASK) {
						parsed = true;
						continue;
				}

					mReadStream.Read (lenBytes, 0, 4);
					mReadStream.Read (cmdBytes, 0, 4);
						int bodyLen = TypeConvert.getInt (lenBytes, false);
						int cmd = TypeConvert.getInt (cmdBytes, false);

						if (bodyLen < 0 || bodyLen > MAX_PACKET_SIZE) {
								mReadStream.SetLength (0);
								// The exception reaches SocketThread, which reports DISCONNECTED.
								throw new IOException ("Invalid packet length: " + bodyLen);
						}

						if (RemainingBytes () >= bodyLen) {
								MemoryStream ms = new MemoryStream ();
								ms.Write (BitConverter.GetBytes (cmd), 0, 4);

							byte[] buffer = new byte[bodyLen];
							mReadStream.Read (buffer, 0, bodyLen);

						ms.Write (buffer, 0, buffer.Length);
								ms.Seek (0, SeekOrigin.Begin);
				
								PostEvent (Protocal.DATA, ms);
								parsed = true;
						} else {
								// For an incomplete body the header is unread, so the frame is
								// parsed again when more bytes arrive. For example, 20 buffered
								// bytes with a body length of 10 wait until 22 are present.
								mReadStream.Position = mReadStream.Position - 12;
								break;
						} 
				}
				
				// Consumed bytes are cut off and the rest moved to the start. If nothing was
				// consumed, the buffer is kept as it is and scanned from the start next time.
				if (parsed) {
						int remainsbytes = (int)RemainingBytes ();
						if (remainsbytes > 0) {
								byte[] remains = new byte[remainsbytes];
								mReadStream.Read (remains, 0, remainsbytes);

								mReadStream.SetLength (0);
								mReadStream.Write (remains, 0, remains.Length);
						} else {
								mReadStream.SetLength (0);
						}
				}
		}
	
		private long RemainingBytes ()
		{
				return mReadStream.Length - mReadStream.Position;
		}

		/// <summary>
		/// Close the specified connecterror.
		/// </summary>
		/// <param name="connecterror">If set to <c>true</c> connecterror.</param>
		public void Close (bool connecterror = false)
		{
				if (mClient != null) {
						try {
								mClient.Shutdown (SocketShutdown.Both);
								mClient.Close ();
								mClient = null;
						} catch (Exception) {
								mClient.Close ();
								mClient = null;
						}					
				}
				mReceiveFlag = false;
				if (thread != null) {
						// Waits at most one second for the reader thread to end.
						thread.Join (1000);
						thread = null;
				}
		}
	
		private int ReverseBytes (int val)
		{				
				// Swaps byte order; for example, 0x00000102 becomes 0x02010000.
				return (((val) & 0xFF) << 24) | (((val) & 0xFF00) << 8) | (((val) & 0xFF0000) >> 8) | ((int)((val) & 0xFF000000) >> 24);
		}
	
		private void OnApplicationQuit ()
		{
			SqliteManager.Instance.OnClose ();
				Close ();
		}

		private void OnDestroy(){
			// Removes the handler added in Start.
			inst.DelCallback (CommandID.VERIFICATION, OnVerify);
			Close ();
		}

		private class PacketData
		{
				public
				int
						cmd;
				public
				MemoryStream
						data;
		}
} 
