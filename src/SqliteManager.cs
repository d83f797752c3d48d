/*
 * Wraps the local SQLite database. It loads the saved player into UserModel and the in-memory
 * managers, writes each change as a row, and keeps logs for upload. Currency, unlock, star, pay,
 * item and battle changes are inserted with state 0. UploadServer gathers the state-0 logs into
 * one request, and OnUpload sets them to 1 only when the server reports success. OpenDB must run
 * before any other call, and QueryData must run before the managers are read.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.cmd;
using CodeStage.AntiCheat.ObscuredTypes;
using common.Common_Base;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// The local database (game1.db in ResourceManager.DataPath; schema in config/data/sqlitelog.txt). Each change writes
/// its row, updates the model, logs it with state 0 until uploaded and dispatches the event its views wait for.
/// </summary>
public class SqliteManager
{
	public static readonly SqliteManager Instance = new SqliteManager();
	// Gained in battle and not yet flown in on the map (LogicController shows and clears them).
	public int energyCount, rmbCount, moneyCount;
	/// <summary>
	/// OpenDB sets this, and every query uses this one connection. Sharing the connection is what
	/// lets last_insert_rowid in Insert see the row that was just written.
	/// </summary>
	private SQLiteDB db;
	/// <summary>
	/// Chooses whether Login or MainController is told that an upload has ended.
	/// </summary>
	private bool uploadFromLogin;
	/// <summary>
	/// Holds the logs placed in the last request, so the reply marks exactly those and not logs
	/// written while the request was in flight.
	/// </summary>
	private List<BattleLog> sentBattles;
	private List<ItemLog> sentItems;
	private List<UserInfoLog> sentUsers;
	private List<StarLog> sentStars;
	private List<UnlockLog> sentUnlocks;

	public void OpenDB()
	{
		db = new SQLiteDB();
		db.Open(ResourceManager.DataPath + "game1.db");
	}

	public void OnClose()
	{
		db.Close();
	}

	void Exec(string sql, params object[] args)
	{
		// Arguments bind in order to the ? placeholders. Step runs the statement once, so Exec
		// suits statements whose rows are not needed.
		SQLiteQuery q = new SQLiteQuery(db, sql);
		foreach (object arg in args)
			q.Bind(arg);
		q.Step();
		q.Release();
	}

	ulong Insert(string sql, params object[] args)
	{
		Exec(sql, args);
		// last_insert_rowid is the rowid of the latest insert on this connection, so the id
		// returned belongs to the row Exec just wrote.
		return (ulong)Rows("SELECT last_insert_rowid() AS id", q => q.GetLong("id"))[0];
	}

	List<T> Rows<T>(string sql, Func<SQLiteQuery, T> row)
	{
		List<T> list = new List<T>();
		SQLiteQuery q = new SQLiteQuery(db, sql);
		// Step returns false once the rows run out. The callback reads the current row only, so it
		// must copy what it needs.
		while (q.Step())
			list.Add(row(q));
		q.Release();
		return list;
	}

	/// <summary>
	/// Each public field and property of T is read from the column of its name.
	/// </summary>
	List<T> Rows<T>(string sql) where T : new()
	{
		// Every public field and property of T needs a column with the same name. For example,
		// Item's id, itemID and count come from the item table's columns of those names.
		return Rows(sql, q =>
		{
			T row = new T();
			foreach (FieldInfo f in typeof(T).GetFields())
				f.SetValue(row, Column(q, f.Name, f.FieldType));
			foreach (PropertyInfo p in typeof(T).GetProperties())
				p.SetValue(row, Column(q, p.Name, p.PropertyType), null);
			return row;
		});
	}

	static object Column(SQLiteQuery q, string name, Type type)
	{
		if (type == typeof(string))
			return q.GetString(name);
		if (type == typeof(ObscuredInt))
			return (ObscuredInt)q.GetInteger(name);
		// Any other type is read as a 64-bit integer and converted. For example, a stored 5
		// becomes an int for Item.count or a ulong for Item.id, and a value outside the target's
		// range throws OverflowException.
		return Convert.ChangeType(q.GetLong(name), type);
	}

	/// <summary>
	/// A log as its upload message: each property of T takes the log's field of its name.
	/// </summary>
	static T Upload<T>(object log) where T : new()
	{
		T info = new T();
		foreach (PropertyInfo p in typeof(T).GetProperties())
			p.SetValue(info, log.GetType().GetField(p.Name).GetValue(log), null);
		return info;
	}

	static int Now()
	{
		return (int)DateTimeUtil.GetUnixTime(DateTime.Now);
	}

	public void QuerySqliteLog(string text)
	{
		// The script is split on every ';', including one inside a string literal. Blank pieces,
		// such as the text after the last ';', are skipped.
		foreach (string sql in text.Split(';'))
		{
			if (sql.Trim() != string.Empty)
				Exec(sql);
		}
	}

	public void QueryData()
	{
		SQLiteQuery q = new SQLiteQuery(db, "SELECT * FROM user");
		// Loading stops with a DBException when the user table is empty. Only the first row is
		// read.
		if (!q.Step())
			throw new DBException(q, "no user row");
		UserModel.myId = q.GetLong("myId");
		UserModel.nickName = q.GetString("nickName");
		UserModel.head = q.GetString("head");
		UserModel.level = q.GetInteger("level");
		UserModel.energy = q.GetInteger("energy");
		UserModel.money = q.GetInteger("money");
		UserModel.rmb = q.GetInteger("rmb");
		UserModel.replayEnergyTime = q.GetInteger("replayEnergyTime");
		UserModel.createTime = q.GetInteger("createTime");
		UserModel.lastClearTime = q.GetInteger("lastClearTime");
		UserModel.get_new_gift = q.GetInteger("get_new_gift");
		UserModel.OpenWorldID = q.GetInteger("OpenWorldID");
		UserModel.signStatus = q.GetInteger("signStatus");
		UserModel.signIndex = q.GetInteger("signIndex");
		UserModel.signRemainCnt = q.GetInteger("signRemainCnt");
		UserModel.signCnt = q.GetInteger("signCnt");
		UserModel.signRemainDay = q.GetInteger("signRemainDay");
		UserModel.starAward = q.GetString("starAward");
		UserModel.firstSale = q.GetString("firstSale");
		UserModel.rmbPay = q.GetString("rmbPay");
		UserModel.currentWorldMap = WorldMapDataManager.GetCurrentWorldMap();
		// The sound and music flags are read before Release ends the query. They reach
		// MusicManager only if it exists.
		bool sound = q.GetInteger("sound") == 1, music = q.GetInteger("music") == 1;
		q.Release();
		if (MusicManager.instObj != null)
		{
			MusicManager.instObj.isOpenSound = sound;
			MusicManager.instObj.isOpenMusic = music;
		}
		// Each table goes to its manager. The log tables load only state-0 rows, so the managers
		// hold just the logs still to be uploaded. battlelog is not loaded here; UploadServer
		// reads it when it uploads.
		BattleManager.Init(Rows<Battle>("SELECT * FROM battle"));
		ItemManager.Init(Rows<Item>("SELECT * FROM item"));
		FriendManager.Init(Rows<Friend>("SELECT * FROM friend"));
		MailManager.Init(Rows<RoleMailInfo>("SELECT * FROM mail"));
		FriendRankManager.Init(Rows<FriendRank>("SELECT * FROM friendrank"));
		ShopLogManager.Init(Rows<ShopLog>("SELECT * FROM shoplog"));
		ItemLogManager.Init(Rows<ItemLog>("SELECT * FROM itemlog WHERE state=0"));
		StarLogManager.Init(Rows<StarLog>("SELECT * FROM starlog WHERE state=0"));
		UnlockLogManager.Init(Rows<UnlockLog>("SELECT * FROM unlocklog WHERE state=0"));
		UserInfoLogManager.Init(Rows<UserInfoLog>("SELECT * FROM userinfolog WHERE state=0"));
		PayLogManager.Init(Rows<PayLog>("SELECT * FROM paylog WHERE state=0"));
	}

	void SetUser(string field, object value)
	{
		// The column name is spliced into the SQL and only the value is bound, so callers pass
		// fixed column names. With no WHERE clause, the update applies to every row of user.
		Exec("UPDATE user SET " + field + "=?", value);
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.PLAYER_CHANGE, field);
	}

	public void UpdateUserID(int roleId)
	{
		UserModel.myId = roleId;
		SetUser("myId", roleId);
		// The friend list is requested only after the new id has been saved.
		FriendManager.requestFriendList();
	}

	public void UpdateUserName(string name)
	{
		UserModel.nickName = name;
		SetUser("nickName", name);
	}

	public void UpdateUserHead(string head)
	{
		UserModel.head = head;
		SetUser("head", head);
	}

	public void UpdateLevel(int level)
	{
		UserModel.level = level;
		SetUser("level", level);
	}

	public void UpdateUserReplayEnergyTime(int time)
	{
		UserModel.replayEnergyTime = time;
		SetUser("replayEnergyTime", time);
	}

	public void UpdateUserLastClearTime(int time)
	{
		UserModel.lastClearTime = time;
		SetUser("lastClearTime", time);
	}

	public void UpdateIsGetNewgift(int value)
	{
		UserModel.get_new_gift = value;
		SetUser("get_new_gift", value);
	}

	public void UpdateUserEverydaySale(string json)
	{
		UserModel.firstSale = json;
		SetUser("firstSale", json);
	}

	public void UpdateRmbPayInfo(string json)
	{
		UserModel.rmbPay = json;
		SetUser("rmbPay", json);
	}

	public void UpdateUserStarAward(string json)
	{
		UserModel.starAward = json;
		SetUser("starAward", json);
	}

	public void UpdateUserSignStatus(int value)
	{
		UserModel.signStatus = value;
		SetUser("signStatus", value);
	}

	public void UpdateUserSignIndex(int value)
	{
		UserModel.signIndex = value;
		SetUser("signIndex", value);
	}

	public void UpdateUserSignRemainCnt(int value)
	{
		UserModel.signRemainCnt = value;
		SetUser("signRemainCnt", value);
	}

	public void UpdateUserSignCnt(int value)
	{
		UserModel.signCnt = value;
		SetUser("signCnt", value);
	}

	public void UpdateUserSignRemainDay(int value)
	{
		UserModel.signRemainDay = value;
		SetUser("signRemainDay", value);
	}

	public void UpdateUserSound(bool open)
	{
		// Unlike the other setters, this one leaves UserModel and MusicManager alone. The stored
		// flag reaches MusicManager on the next QueryData.
		SetUser("sound", open ? 1 : 0);
	}

	public void UpdateUserMusic(bool open)
	{
		SetUser("music", open ? 1 : 0);
	}

	public void UpdateUserEnergy(int energy, int source)
	{
		// The old value is kept before UserModel changes so that Change can log the difference.
		int old = UserModel.energy;
		UserModel.energy = energy;
		energyCount += Change(ItemDefine.ItemIDDefind.ENERGY_ID, "energy", old, energy, source, string.Empty);
	}

	public void UpdateUserMoney(int money, int source)
	{
		int old = UserModel.money;
		UserModel.money = money;
		moneyCount += Change(ItemDefine.ItemIDDefind.MONEY_ID, "money", old, money, source, string.Empty);
	}

	public void UpdateUserRmb(int rmb, int source, string sourceID)
	{
		int old = UserModel.rmb;
		UserModel.rmb = rmb;
		rmbCount += Change(ItemDefine.ItemIDDefind.RMB_ID, "rmb", old, rmb, source, sourceID);
	}

	/// <summary>
	/// Logs a currency change (type = the currency's item id) and saves it; returns the gain made in battle.
	/// </summary>
	int Change(ItemDefine.ItemIDDefind type, string field, int old, int value, int source, string sourceID)
	{
		// An unchanged value writes no log, but the user row is still set and PLAYER_CHANGE is
		// still dispatched.
		if (value != old)
		{
			// useType 1 is a gain and 2 a loss, and count is the size of the difference. For
			// example, money going from 150 to 120 logs useType 2 with count 30.
			UserInfoLog log = new UserInfoLog { type = (int)type, useType = value > old ? 1 : 2, count = Math.Abs(value - old), time = Now(), source = source, sourceID = sourceID };
			log.id = Insert("INSERT INTO userinfolog (type, useType, count, time, source, sourceID, state) VALUES (?, ?, ?, ?, ?, ?, 0)",
				log.type, log.useType, log.count, log.time, source, sourceID);
			UserInfoLogManager.Init(log);
		}
		SetUser(field, value);
		// Only a gain made while the scene named battle is loaded is returned. For example, money
		// going from 100 to 150 there adds 50 to moneyCount, while the same gain on the map
		// returns 0.
		return value > old && Application.loadedLevelName == "battle" ? value - old : 0;
	}

	public void UpdateOpenWorldID(int worldID, int type)
	{
		UserModel.OpenWorldID = worldID;
		SetUser("OpenWorldID", worldID);
		// An unlock is logged on every call, even when worldID equals the current one.
		UnlockLog log = new UnlockLog { mapID = worldID, type = type, time = Now() };
		log.id = Insert("INSERT INTO unlocklog (mapID, type, time, state) VALUES (?, ?, ?, 0)", worldID, type, log.time);
		UnlockLogManager.Init(log);
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.ON_WORLD_OPEN, worldID);
	}

	public void InsertStarAwardData(StarLog log)
	{
		// log.id becomes the new row's rowid, which OnUpload later passes to Sent.
		log.id = Insert("INSERT INTO starlog (sceneID, level, time, state) VALUES (?, ?, ?, 0)", log.sceneID, log.level, log.time);
		StarLogManager.Init(log);
	}

	public void InsertPayLogData(PayLog log)
	{
		log.id = Insert("INSERT INTO paylog (payID, count, time, state) VALUES (?, ?, ?, 0)", log.payID, log.count, log.time);
		PayLogManager.Init(log);
	}

	public ulong InsertBattleLogData(BattleLog log)
	{
		log.id = Insert("INSERT INTO battlelog (gameID, createTime, score, star, result, step, spendTime, addStar, state) VALUES (?, ?, ?, ?, ?, ?, ?, ?, 0)",
			log.gameID, log.createTime, log.score, log.star, log.result, log.step, log.spendTime, log.addStar);
		// The caller keeps this id so that UpdateBattleLogData can update the same row when the
		// battle ends.
		return log.id;
	}

	/// <summary>
	/// Saves the finished battle and keeps the level's best star and score (a loss leaves a record with none).
	/// </summary>
	public void UpdateBattleLogData(BattleLog log)
	{
		Exec("UPDATE battlelog SET score=?, star=?, result=?, step=?, spendTime=?, addStar=? WHERE id=?",
			log.score, log.star, log.result, log.step, log.spendTime, log.addStar, log.id);
		Battle battle = BattleManager.GetBattleByLevel(log.gameID) ?? new Battle { gameID = log.gameID };
		// Only a win (result 1) can raise the kept values, and each rises only when the new one is
		// higher. For example, with 2 stars and 900 kept, a win with 3 stars and 800 keeps 3 and
		// 900.
		if (log.result == 1 && log.star > battle.star)
			battle.star = log.star;
		if (log.result == 1 && log.score > battle.score)
			battle.score = log.score;
		// The casts write the kept values as plain ints. INSERT OR REPLACE overwrites a row that
		// conflicts on a unique key instead of failing.
		Exec("INSERT OR REPLACE INTO battle (gameID, star, score) VALUES (?, ?, ?)", battle.gameID, (int)battle.star, (int)battle.score);
		BattleManager.Init(battle);
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.BATTLE_CHANGE, log.gameID);
	}

	public void UpdateItemData(Item item, ItemLog log)
	{
		// An id of 0 marks an Item that was never saved. Its new rowid is stored on it so later
		// changes update that same row.
		if (item.id == 0)
			item.id = Insert("INSERT INTO item (itemID, count) VALUES (?, ?)", item.itemID, item.count);
		else
			Exec("UPDATE item SET count=? WHERE id=?", item.count, item.id);
		// The log carries the item row's id, while autoID is the log's own rowid, which OnUpload
		// marks as sent. The limit column is quoted because LIMIT is an SQL keyword.
		log.id = item.id;
		log.autoID = Insert("INSERT INTO itemlog (id, itemID, shopCount, count, type, time, source, sourceID, state, \"limit\") VALUES (?, ?, ?, ?, ?, ?, ?, ?, 0, ?)",
			log.id, log.itemID, log.shopCount, log.count, log.type, log.time, log.source, log.sourceID, log.limit);
		ItemLogManager.Init(log);
	}

	public void UpdateShopLogData(ShopLog log)
	{
		Exec("INSERT OR REPLACE INTO shoplog (shopID, count) VALUES (?, ?)", log.shopID, log.count);
		ShopLogManager.Init(log);
	}

	public void DeleteShopLogs()
	{
		// Clearing every count lets the purchase limits in BuyItem start again from 0.
		Exec("DELETE FROM shoplog");
		ShopLogManager.Init(new List<ShopLog>());
	}

	public void UpdateFriendData(Friend f)
	{
		Exec("INSERT OR REPLACE INTO friend (roleID, roleName, roleResource, requestGift, sendGift, getGift, requestHelp) VALUES (?, ?, ?, ?, ?, ?, ?)",
			f.roleID, f.roleName, f.roleResource, f.requestGift, f.sendGift, f.getGift, f.requestHelp);
		FriendManager.Init(f);
	}

	public void DeleteFriendData(long roleID)
	{
		Exec("DELETE FROM friend WHERE roleID=?", roleID);
		FriendManager.Init(roleID);
	}

	public void UpdateMailData(RoleMailInfo mail)
	{
		Exec("INSERT OR REPLACE INTO mail (id, type, status, senderId, senderName, senderIcon) VALUES (?, ?, ?, ?, ?, ?)",
			mail.id, mail.type, mail.status, mail.senderId, mail.senderName, mail.senderIcon);
		MailManager.Init(mail);
	}

	public void DeleteMailByID(long id)
	{
		Exec("DELETE FROM mail WHERE id=?", id);
		MailManager.Init(id);
	}

	public void InserFriendRankData(FriendRank rank)
	{
		// The rowid is narrowed to int to fit FriendRank.id.
		rank.id = (int)Insert("INSERT INTO friendrank (roleID, gameID, scroe) VALUES (?, ?, ?)", rank.roleID, rank.gameID, rank.scroe);
		FriendRankManager.Init(rank);
	}

	public void UpdateFriendRankData(FriendRank rank)
	{
		// The row is matched on roleID and gameID, not on its own id.
		Exec("UPDATE friendrank SET scroe=? WHERE roleID=? AND gameID=?", rank.scroe, rank.roleID, rank.gameID);
		FriendRankManager.Init(rank);
	}

	public void DeleteFriendRankData(long roleID)
	{
		Exec("DELETE FROM friendrank WHERE roleID=?", roleID);
		FriendRankManager.Init(roleID);
	}

	/// <summary>
	/// Sends the unsent logs and the role (CMD_REQ_115); the reply marks them sent. Offline it completes at once.
	/// </summary>
	public void UploadServer(bool fromLogin)
	{
		uploadFromLogin = fromLogin;
		// Without a connection nothing is sent and no log is marked, so every log stays at state 0
		// for a later upload.
		if (!ClientSocket.inst.Connected)
		{
			CompleteUpload();
			return;
		}
		CMD_REQ_115.CMD_REQ_115 req = new CMD_REQ_115.CMD_REQ_115();
		req.roleInfo = new UploadRoleInfo { nickName = UserModel.nickName, head = UserModel.head, level = UserModel.level, energy = UserModel.energy,
			money = UserModel.money, rmb = UserModel.rmb, OpenWorldID = UserModel.OpenWorldID, createTime = UserModel.createTime };
		// Battle logs come straight from the database. The other logs come from their managers,
		// which hold only unsent ones.
		sentBattles = Rows<BattleLog>("SELECT * FROM battlelog WHERE state=0");
		sentBattles.ForEach(l => req.battleList.Add(Upload<UploadBattleInfo>(l)));
		sentItems = ItemLogManager.GetItemLogs();
		sentItems.ForEach(l => req.itemList.Add(Upload<UploadItemInfo>(l)));
		sentUsers = UserInfoLogManager.GetUserInfoLogs();
		sentUsers.ForEach(l => req.userInfoList.Add(Upload<UploadUserInfo>(l)));
		sentStars = StarLogManager.GetStarLogs();
		sentStars.ForEach(l => req.starInfoList.Add(Upload<UploadStarInfo>(l)));
		sentUnlocks = UnlockLogManager.GetUnlockLogs();
		sentUnlocks.ForEach(l => req.unlockInfoList.Add(Upload<UploadUnlockInfo>(l)));
		// The callback is registered before Send so the reply has a handler when it arrives.
		ClientSocket.inst.AddCallback(CommandID.UPLOAD_DATA, OnUpload);
		ClientSocket.inst.Send(CommandID.UPLOAD_DATA, req);
		if (fromLogin)
			Login.instObj.StartUploadData();
		else
			MainController.instObj.StartUploadData(StringTable.inst.getString(20));
	}

	void OnUpload(object sender, MessageEventArgs e)
	{
		// Only status 1 marks the logs as sent. Any other reply leaves them at state 0, and
		// CompleteUpload runs either way.
		if (Serializer.Deserialize<CMD_REQ_115.CMD_REQ_115>(e.data).status == 1)
		{
			// Battle logs are marked only in the database, because no manager holds them.
			foreach (BattleLog l in sentBattles)
				Sent("battlelog", l.id);
			foreach (ItemLog l in sentItems)
			{
				Sent("itemlog", l.autoID);
				// The state is set to 1 and the log is handed back to its manager, so memory
				// matches the row.
				l.state = 1;
				ItemLogManager.Init(l);
			}
			foreach (UserInfoLog l in sentUsers)
			{
				Sent("userinfolog", l.id);
				l.state = 1;
				UserInfoLogManager.Init(l);
			}
			foreach (StarLog l in sentStars)
			{
				Sent("starlog", l.id);
				l.state = 1;
				StarLogManager.Init(l);
			}
			foreach (UnlockLog l in sentUnlocks)
			{
				Sent("unlocklog", l.id);
				l.state = 1;
				UnlockLogManager.Init(l);
			}
		}
		CompleteUpload();
	}

	void Sent(string table, ulong id)
	{
		// The table name is spliced in and the id is matched against rowid, which is the id that
		// Insert returned for these rows.
		Exec("UPDATE " + table + " SET state=1 WHERE rowid=?", id);
	}

	void CompleteUpload()
	{
		if (uploadFromLogin)
			Login.instObj.CompleteUploadData();
		else
			MainController.instObj.CompleteUploadData();
	}
}
