// Stands in for the game's server: answers the client's framed protobuf requests from per-role state kept in memory.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Assets.Scripts.cmd;
using common.Common_Base;
using ProtoBuf;

namespace Server
{
	public class GameServer
	{
		const int MARK = 0x2F7EAD34;

		class Role
		{
			public int id;
			public string name, head = "";
			public HashSet<int> friends = new HashSet<int>();
			public List<Mail> mail = new List<Mail>();
			public Dictionary<int, int> best = new Dictionary<int, int>();
			public Dictionary<int, HashSet<int>> helpers = new Dictionary<int, HashSet<int>>();
			public DateTime cycleStart, lastSign;
			public int signed, makeups;
		}

		class Mail
		{
			public RoleMailInfo info;
			public int world;
		}

		readonly Dictionary<string, int> accounts = new Dictionary<string, int>();
		readonly Dictionary<int, Role> roles = new Dictionary<int, Role>();
		readonly List<string[]> seed = new List<string[]>();
		readonly List<TcpClient> clients = new List<TcpClient>();
		TcpListener listener;
		long nextMail = 1;
		int nextRole = 10001;

		/// <summary>
		/// Reads the seed (seed.txt beside the program unless a path is given): roles and scores now, friends, mail and help for each new role.
		/// </summary>
		public GameServer(string seedPath = null)
		{
			foreach (string line in File.ReadAllLines(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.txt")))
			{
				string[] f = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (f.Length == 0 || f[0].StartsWith("#"))
					continue;
				if (f[0] == "role")
					roles[int.Parse(f[1])] = new Role { id = int.Parse(f[1]), name = f[2], head = f[3] };
				else if (f[0] == "score")
					roles[int.Parse(f[1])].best[int.Parse(f[2])] = int.Parse(f[3]);
				else
					seed.Add(f);
			}
		}

		/// <summary>
		/// Listens on the loopback address; port 0 takes a free one. Returns the port.
		/// </summary>
		public int Start(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(Accept) { IsBackground = true }.Start();
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		public void Stop()
		{
			listener.Stop();
			lock (clients)
				foreach (TcpClient c in clients)
					c.Close();
		}

		void Accept()
		{
			try {
				while (true) {
					TcpClient c = listener.AcceptTcpClient();
					lock (clients)
						clients.Add(c);
					new Thread(() => Serve(c)) { IsBackground = true }.Start();
				}
			} catch (SocketException) {
			}
		}

		/// <summary>
		/// Frames as ClientSocket writes and reads them: mark, body length, command id (big-endian ints), then the body.
		/// </summary>
		void Serve(TcpClient c)
		{
			Role role = null;
			try {
				NetworkStream s = c.GetStream();
				byte[] head = new byte[12];
				while (true) {
					s.ReadExactly(head);
					if (BinaryPrimitives.ReadInt32BigEndian(head) != MARK)
						break;
					byte[] body = new byte[BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(4))];
					s.ReadExactly(body);
					int cmd = BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(8));
					object reply;
					lock (roles)
						reply = Handle(cmd, new MemoryStream(body), ref role);
					if (reply == null)
						continue;
					MemoryStream ms = new MemoryStream();
					ms.Write(new byte[12]);
					Serializer.NonGeneric.Serialize(ms, reply);
					byte[] frame = ms.ToArray();
					BinaryPrimitives.WriteInt32BigEndian(frame, MARK);
					BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(4), frame.Length - 12);
					BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(8), cmd);
					s.Write(frame);
				}
			} catch (Exception e) {
				if (!(e is IOException || e is ObjectDisposedException))
					Console.WriteLine("connection dropped: " + e.Message);
			}
			c.Close();
			lock (clients)
				clients.Remove(c);
		}

		object Handle(int cmd, Stream body, ref Role me)
		{
			if (cmd == CommandID.VERIFICATION) {
				string account = Serializer.Deserialize<CMD_REQ_100.CMD_REQ_100>(body).bindAccount;
				if (!accounts.TryGetValue(account, out int id))
					accounts[account] = id = NewRole();
				me = roles[id];
				Console.WriteLine("login: account " + account + " is role " + id);
				return new CMD_RES_100.CMD_RES_100 { roleId = id };
			}
			if (cmd == CommandID.TEST)
				return Serializer.Deserialize<CMD_SYS_99.CMD_SYS_99>(body);
			if (me == null)
				return null;
			switch (cmd) {
			case CommandID.FRIEND_LIST: {
				Role r = roles.GetValueOrDefault(Serializer.Deserialize<CMD_REQ_102.CMD_REQ_102>(body).roleId, me);
				CMD_RES_102.CMD_RES_102 res = new CMD_RES_102.CMD_RES_102();
				res.friends.AddRange(r.friends.Select(f => Base(roles[f])));
				return res;
			}
			case CommandID.SIGN:
				return Sign(me, Serializer.Deserialize<CMD_REQ_103.CMD_REQ_103>(body).operate);
			case CommandID.MAIL_GET: {
				int type = Serializer.Deserialize<CMD_REQ_104.CMD_REQ_104>(body).type;
				CMD_RES_104.CMD_RES_104 res = new CMD_RES_104.CMD_RES_104();
				res.mailList.AddRange(me.mail.Where(m => type == 0 || m.info.type / 10 == type).Select(m => m.info));
				return res;
			}
			case CommandID.REQUEST_ENERGY: {
				CMD_REQ_105.CMD_REQ_105 req = Serializer.Deserialize<CMD_REQ_105.CMD_REQ_105>(body);
				CMD_RES_105.CMD_RES_105 res = new CMD_RES_105.CMD_RES_105();
				foreach (int id in req.isAll ? me.friends.ToArray() : new[] { req.roleId })
					if (me.friends.Contains(id)) {
						Send(roles[id], req.type, me, 0);
						res.roleIds.Add(id);
					}
				return res;
			}
			case CommandID.MAIL_OPERATE: {
				CMD_REQ_106.CMD_REQ_106 req = Serializer.Deserialize<CMD_REQ_106.CMD_REQ_106>(body);
				CMD_RES_106.CMD_RES_106 res = new CMD_RES_106.CMD_RES_106 { type = req.type, operate = req.operate };
				foreach (Mail m in me.mail.Where(m => req.isAll ? m.info.type / 10 == req.type : m.info.id == req.mailId).ToList()) {
					int status = Operate(me, m, req.operate);
					if (status < 0)
						continue;
					m.info.status = status;
					if (status != 3)
						me.mail.Remove(m);
					res.mailReulst.Add(new RoleMailResult { id = m.info.id, status = status });
				}
				Console.WriteLine("role " + me.id + " mail operate " + req.operate + ": " + res.mailReulst.Count + " mail");
				return res;
			}
			case CommandID.UPLOAD_DATA: {
				CMD_REQ_115.CMD_REQ_115 req = Serializer.Deserialize<CMD_REQ_115.CMD_REQ_115>(body);
				foreach (UploadBattleInfo b in req.battleList)
					if (b.result == 1 && b.score > me.best.GetValueOrDefault(b.gameID))
						me.best[b.gameID] = b.score;
				if (req.roleInfo != null && req.roleInfo.nickName != "")
					me.name = req.roleInfo.nickName;
				if (req.roleInfo != null && req.roleInfo.head != "")
					me.head = req.roleInfo.head;
				Console.WriteLine("role " + me.id + " upload: " + req.battleList.Count + " battles, " + req.itemList.Count + " items, " + req.userInfoList.Count + " user, " + req.starInfoList.Count + " star, " + req.unlockInfoList.Count + " unlock logs");
				return new CMD_REQ_115.CMD_REQ_115 { status = 1 };
			}
			case CommandID.FRIEND_RANK_GET: {
				int level = Serializer.Deserialize<CMD_REQ_117.CMD_REQ_117>(body).gameLevel;
				CMD_RES_117.CMD_RES_117 res = new CMD_RES_117.CMD_RES_117 { result = 1, gameId = level };
				foreach (int f in me.friends)
					if (roles[f].best.TryGetValue(level, out int score))
						res.friendList.Add(new GameLevelFriendInfo { roleId = f, score = score });
				return res;
			}
			case CommandID.NEED_HELP: {
				CMD_REQ_120.CMD_REQ_120 req = Serializer.Deserialize<CMD_REQ_120.CMD_REQ_120>(body);
				foreach (int id in req.friendId)
					if (me.friends.Contains(id))
						Send(roles[id], 30, me, req.sceneId);
				return req;
			}
			case CommandID.GET_HELP_FRIENDS: {
				CMD_RES_121.CMD_RES_121 res = new CMD_RES_121.CMD_RES_121();
				res.friends.AddRange(Helpers(me, Serializer.Deserialize<CMD_REQ_121.CMD_REQ_121>(body).sceneId).Select(id => Base(roles[id])));
				return res;
			}
			}
			return null;
		}

		int NewRole()
		{
			Role r = new Role { id = nextRole++ };
			r.name = "player" + r.id;
			roles[r.id] = r;
			foreach (string[] f in seed) {
				Role o = roles[int.Parse(f[1])];
				if (f[0] == "friend") {
					r.friends.Add(o.id);
					o.friends.Add(r.id);
				} else if (f[0] == "mail")
					Send(r, int.Parse(f[2]), o, f.Length > 3 ? int.Parse(f[3]) : 0);
				else if (f[0] == "help")
					Helpers(r, int.Parse(f[2])).Add(o.id);
			}
			return r.id;
		}

		/// <summary>
		/// A 30-day cycle: operate 0 asks, 1 signs today, 2 makes up a missed day (only after today's sign).
		/// A refused sign is answered as a query (operate 0), which the client grants nothing for.
		/// </summary>
		CMD_RES_103.CMD_RES_103 Sign(Role me, int operate)
		{
			DateTime today = DateTime.Today;
			int day = (today - me.cycleStart).Days + 1;
			if (day > 30) {
				me.cycleStart = today;
				me.signed = me.makeups = 0;
				day = 1;
			}
			bool done = me.lastSign == today;
			int missed = day - me.signed - (done ? 0 : 1);
			bool ok = operate == 1 && !done || operate == 2 && done && missed > 0;
			if (ok) {
				me.signed++;
				if (operate == 1)
					me.lastSign = today;
				else {
					me.makeups++;
					missed--;
				}
				done = true;
			}
			Console.WriteLine("role " + me.id + " sign " + operate + (ok || operate == 0 ? "" : " refused") + ": day " + day + ", " + me.signed + " signed");
			return new CMD_RES_103.CMD_RES_103 { operate = ok ? operate : 0, status = done ? 2 : 0, index = me.signed + (done ? 0 : 1), remainMakeupCount = missed, makeupCount = me.makeups, remainDays = 30 - day };
		}

		/// <summary>
		/// Returns the mail's new status (1 agreed, 2 ignored, 3 gift taken with a return still open), or -1 when the operate does not apply.
		/// </summary>
		int Operate(Role me, Mail m, int operate)
		{
			RoleMailInfo info = m.info;
			Role from = roles[(int)info.senderId];
			if (operate == 4)
				return 2;
			if (operate == 5 && info.type == 21 && info.status == 3) {
				Send(from, 21, me, 0);
				return 1;
			}
			if (operate != 3 || info.status != 0)
				return -1;
			if (info.type == 21)
				return 3;
			if (info.type / 10 == 1) {
				me.friends.Add(from.id);
				from.friends.Add(me.id);
			} else if (info.type == 20)
				Send(from, 21, me, 0);
			else if (info.type / 10 == 3)
				Helpers(from, m.world).Add(me.id);
			return 1;
		}

		void Send(Role to, int type, Role from, int world)
		{
			to.mail.Add(new Mail { world = world, info = new RoleMailInfo { id = nextMail++, type = type, senderId = from.id, senderName = from.name, senderIcon = from.head } });
		}

		HashSet<int> Helpers(Role r, int world)
		{
			if (!r.helpers.ContainsKey(world))
				r.helpers[world] = new HashSet<int>();
			return r.helpers[world];
		}

		static RoleBaseInfo Base(Role r)
		{
			return new RoleBaseInfo { roleId = r.id, nickname = r.name, head = r.head };
		}
	}
}
