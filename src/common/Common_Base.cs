/*
 * Defines protobuf-net message contracts: RoleMailInfo also serves as the saved mail row, and the
 * Upload* types make up the upload request. Each class maps its properties to numbered wire tags.
 * An optional field with a DefaultValue is skipped when it equals that default, and unknown tags
 * read from the wire are kept in the extension object. SqliteManager.Upload fills the Upload*
 * types by copying public fields of the same name from its log objects, so their property names
 * and types must keep matching those logs.
 */
namespace common.Common_Base
{
	using global::System;
	using ProtoBuf;
	
	/// <summary>
	/// Rows&lt;T&gt; reads this from the mail table, filling each property from the column of its
	/// name, and UpdateMailData writes it back.
	/// </summary>
	[Serializable, ProtoContract(Name="RoleMailInfo")]
	public class RoleMailInfo : IExtensible
	{
		/// <summary>
		/// Backing fields start at the defaults named in DefaultValue, so a message missing a tag
		/// leaves the property at 0 or the empty string.
		/// </summary>
		private long _id = default(long);
		/// <summary>
		/// TwosComplement writes a plain varint, so a negative long takes ten bytes on the wire.
		/// </summary>
		[ProtoMember(1, IsRequired=false, Name="id", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(long))]
		public long id
		{
			get { return _id; }
			set { _id = value; }
		}
		private int _type = default(int);
		[ProtoMember(2, IsRequired=false, Name="type", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int type
		{
			get { return _type; }
			set { _type = value; }
		}
		private int _status = default(int);
		[ProtoMember(3, IsRequired=false, Name="status", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int status
		{
			get { return _status; }
			set { _status = value; }
		}
		private long _senderId = default(long);
		/// <summary>
		/// senderId is a long like id, so when loaded from the database both take the ChangeType
		/// path in Column.
		/// </summary>
		[ProtoMember(4, IsRequired=false, Name="senderId", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(long))]
		public long senderId
		{
			get { return _senderId; }
			set { _senderId = value; }
		}
		private string _senderName = "";
		/// <summary>
		/// DataFormat.Default writes a string as length-prefixed UTF-8. An empty name equals the
		/// default and is left out.
		/// </summary>
		[ProtoMember(5, IsRequired=false, Name="senderName", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string senderName
		{
			get { return _senderName; }
			set { _senderName = value; }
		}
		private string _senderIcon = "";
		[ProtoMember(6, IsRequired=false, Name="senderIcon", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string senderIcon
		{
			get { return _senderIcon; }
			set { _senderIcon = value; }
		}
		/// <summary>
		/// Holds unknown fields met while reading so they survive being written out again. It is
		/// created on first request only when createIfMissing is true.
		/// </summary>
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	/// <summary>
	/// Pairs a mail id with a status under tags 1 and 2.
	/// </summary>
	[Serializable, ProtoContract(Name="RoleMailResult")]
	public class RoleMailResult : IExtensible
	{
		private long _id = default(long);
		/// <summary>
		/// A status of 0 equals the default and is not written, so a reader cannot tell a missing
		/// tag from a 0.
		/// </summary>
		[ProtoMember(1, IsRequired=false, Name="id", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(long))]
		public long id
		{
			get { return _id; }
			set { _id = value; }
		}
		private int _status = default(int);
		[ProtoMember(2, IsRequired=false, Name="status", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int status
		{
			get { return _status; }
			set { _status = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	/// <summary>
	/// Pairs a role id with a score.
	/// </summary>
	[Serializable, ProtoContract(Name="GameLevelFriendInfo")]
	public class GameLevelFriendInfo : IExtensible
	{
		private long _roleId = default(long);
		/// <summary>
		/// Tags restart at 1 in every message; they only need to be unique within their own class.
		/// </summary>
		[ProtoMember(1, IsRequired=false, Name="roleId", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(long))]
		public long roleId
		{
			get { return _roleId; }
			set { _roleId = value; }
		}
		private int _score = default(int);
		[ProtoMember(2, IsRequired=false, Name="score", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int score
		{
			get { return _score; }
			set { _score = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	/// <summary>
	/// Carries a role id, a nickname and a head, with strings defaulting to empty.
	/// </summary>
	[Serializable, ProtoContract(Name="RoleBaseInfo")]
	public class RoleBaseInfo : IExtensible
	{
		private long _roleId = default(long);
		[ProtoMember(1, IsRequired=false, Name="roleId", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(long))]
		public long roleId
		{
			get { return _roleId; }
			set { _roleId = value; }
		}
		private string _nickname = "";
		/// <summary>
		/// nickname is lower case here while UploadRoleInfo uses nickName; each name only has to
		/// match the wire name of its own message.
		/// </summary>
		[ProtoMember(2, IsRequired=false, Name="nickname", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string nickname
		{
			get { return _nickname; }
			set { _nickname = value; }
		}
		private string _head = "";
		[ProtoMember(3, IsRequired=false, Name="head", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string head
		{
			get { return _head; }
			set { _head = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	/// <summary>
	/// One of these is filled by name from each state-0 battlelog row.
	/// </summary>
	[Serializable, ProtoContract(Name="UploadBattleInfo")]
	public class UploadBattleInfo : IExtensible
	{
		/// <summary>
		/// id carries the battlelog rowid, written as a varint.
		/// </summary>
		private ulong _id = default(ulong);
		[ProtoMember(1, IsRequired=false, Name="id", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(ulong))]
		public ulong id
		{
			get { return _id; }
			set { _id = value; }
		}
		/// <summary>
		/// gameID is the level played, which is the key UpdateBattleLogData uses for the battle
		/// table.
		/// </summary>
		private int _gameID = default(int);
		[ProtoMember(2, IsRequired=false, Name="gameID", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int gameID
		{
			get { return _gameID; }
			set { _gameID = value; }
		}
		private int _createTime = default(int);
		[ProtoMember(3, IsRequired=false, Name="createTime", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int createTime
		{
			get { return _createTime; }
			set { _createTime = value; }
		}
		private int _score = default(int);
		/// <summary>
		/// score and star are this battle's values; the best ones per level are kept in the battle
		/// table instead.
		/// </summary>
		[ProtoMember(4, IsRequired=false, Name="score", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int score
		{
			get { return _score; }
			set { _score = value; }
		}
		private int _star = default(int);
		[ProtoMember(5, IsRequired=false, Name="star", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int star
		{
			get { return _star; }
			set { _star = value; }
		}
		private int _result = default(int);
		/// <summary>
		/// result 1 is the win case, the only one UpdateBattleLogData lets raise the kept star and
		/// score.
		/// </summary>
		[ProtoMember(6, IsRequired=false, Name="result", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int result
		{
			get { return _result; }
			set { _result = value; }
		}
		private int _step = default(int);
		/// <summary>
		/// step and spendTime hold what UpdateBattleLogData last wrote to the row.
		/// </summary>
		[ProtoMember(7, IsRequired=false, Name="step", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int step
		{
			get { return _step; }
			set { _step = value; }
		}
		private int _spendTime = default(int);
		[ProtoMember(8, IsRequired=false, Name="spendTime", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int spendTime
		{
			get { return _spendTime; }
			set { _spendTime = value; }
		}
		private int _addStar = default(int);
		[ProtoMember(9, IsRequired=false, Name="addStar", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int addStar
		{
			get { return _addStar; }
			set { _addStar = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	/// <summary>
	/// Copies an ItemLog. autoID (tag 1) is the itemlog rowid that the reply marks as sent, while
	/// id (tag 2) is the item row that was changed.
	/// </summary>
	[Serializable, ProtoContract(Name="UploadItemInfo")]
	public class UploadItemInfo : IExtensible
	{
		private ulong _autoID = default(ulong);
		[ProtoMember(1, IsRequired=false, Name="autoID", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(ulong))]
		public ulong autoID
		{
			get { return _autoID; }
			set { _autoID = value; }
		}
		private ulong _id = default(ulong);
		[ProtoMember(2, IsRequired=false, Name="id", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(ulong))]
		public ulong id
		{
			get { return _id; }
			set { _id = value; }
		}
		/// <summary>
		/// Gold, diamond and energy changes normally come through UploadUserInfo instead, because
		/// ItemManager.Add sends those ids to the user row.
		/// </summary>
		private int _itemID = default(int);
		[ProtoMember(3, IsRequired=false, Name="itemID", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int itemID
		{
			get { return _itemID; }
			set { _itemID = value; }
		}
		private int _shopCount = default(int);
		/// <summary>
		/// shopCount is the number of units in that purchase, or 0 for gains outside the shop.
		/// </summary>
		[ProtoMember(4, IsRequired=false, Name="shopCount", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int shopCount
		{
			get { return _shopCount; }
			set { _shopCount = value; }
		}
		private int _count = default(int);
		/// <summary>
		/// count is the amount changed, not the new stock. For example, buying 3 of a row that
		/// grants 2 each logs shopCount 3 and count 6.
		/// </summary>
		[ProtoMember(5, IsRequired=false, Name="count", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int count
		{
			get { return _count; }
			set { _count = value; }
		}
		private int _type = default(int);
		/// <summary>
		/// type 1 is a gain and 2 a use, as ItemManager.Change writes it.
		/// </summary>
		[ProtoMember(6, IsRequired=false, Name="type", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int type
		{
			get { return _type; }
			set { _type = value; }
		}
		private int _time = default(int);
		/// <summary>
		/// time is Unix seconds narrowed to int.
		/// </summary>
		[ProtoMember(7, IsRequired=false, Name="time", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int time
		{
			get { return _time; }
			set { _time = value; }
		}
		private int _source = default(int);
		[ProtoMember(8, IsRequired=false, Name="source", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int source
		{
			get { return _source; }
			set { _source = value; }
		}
		private ulong _sourceID = default(ulong);
		/// <summary>
		/// sourceID is the shop id for purchases, the battle id for item use, or 0 when there is
		/// none.
		/// </summary>
		[ProtoMember(9, IsRequired=false, Name="sourceID", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(ulong))]
		public ulong sourceID
		{
			get { return _sourceID; }
			set { _sourceID = value; }
		}
		private int _limit = default(int);
		/// <summary>
		/// limit is the shop row's stopbuycount at the time of purchase, or 0 outside the shop.
		/// </summary>
		[ProtoMember(10, IsRequired=false, Name="limit", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int limit
		{
			get { return _limit; }
			set { _limit = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	/// <summary>
	/// UploadServer builds this field by field from UserModel rather than copying it from a log, so
	/// its names are tied to no log type.
	/// </summary>
	[Serializable, ProtoContract(Name="UploadRoleInfo")]
	public class UploadRoleInfo : IExtensible
	{
		private string _nickName = "";
		[ProtoMember(1, IsRequired=false, Name="nickName", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string nickName
		{
			get { return _nickName; }
			set { _nickName = value; }
		}
		private string _head = "";
		[ProtoMember(2, IsRequired=false, Name="head", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string head
		{
			get { return _head; }
			set { _head = value; }
		}
		private int _level = default(int);
		[ProtoMember(3, IsRequired=false, Name="level", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int level
		{
			get { return _level; }
			set { _level = value; }
		}
		private int _energy = default(int);
		/// <summary>
		/// energy, money and rmb are the current totals; the history of each change travels in
		/// UploadUserInfo.
		/// </summary>
		[ProtoMember(4, IsRequired=false, Name="energy", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int energy
		{
			get { return _energy; }
			set { _energy = value; }
		}
		private int _money = default(int);
		[ProtoMember(5, IsRequired=false, Name="money", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int money
		{
			get { return _money; }
			set { _money = value; }
		}
		private int _rmb = default(int);
		[ProtoMember(6, IsRequired=false, Name="rmb", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int rmb
		{
			get { return _rmb; }
			set { _rmb = value; }
		}
		private int _OpenWorldID = default(int);
		/// <summary>
		/// OpenWorldID is the world id last saved by UpdateOpenWorldID.
		/// </summary>
		[ProtoMember(7, IsRequired=false, Name="OpenWorldID", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int OpenWorldID
		{
			get { return _OpenWorldID; }
			set { _OpenWorldID = value; }
		}
		private int _createTime = default(int);
		/// <summary>
		/// createTime is the value QueryData loaded from the user row.
		/// </summary>
		[ProtoMember(8, IsRequired=false, Name="createTime", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int createTime
		{
			get { return _createTime; }
			set { _createTime = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	/// <summary>
	/// Copies a UserInfoLog, one per currency change.
	/// </summary>
	[Serializable, ProtoContract(Name="UploadUserInfo")]
	public class UploadUserInfo : IExtensible
	{
		private ulong _id = default(ulong);
		[ProtoMember(1, IsRequired=false, Name="id", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(ulong))]
		public ulong id
		{
			get { return _id; }
			set { _id = value; }
		}
		/// <summary>
		/// type is the currency's item id: 21 for gold, 22 for diamonds, 23 for energy.
		/// </summary>
		private int _type = default(int);
		[ProtoMember(2, IsRequired=false, Name="type", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int type
		{
			get { return _type; }
			set { _type = value; }
		}
		/// <summary>
		/// useType is 1 for a gain and 2 for a loss, and count holds the size of the change without
		/// a sign.
		/// </summary>
		private int _useType = default(int);
		[ProtoMember(3, IsRequired=false, Name="useType", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int useType
		{
			get { return _useType; }
			set { _useType = value; }
		}
		private int _count = default(int);
		[ProtoMember(4, IsRequired=false, Name="count", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int count
		{
			get { return _count; }
			set { _count = value; }
		}
		private int _time = default(int);
		[ProtoMember(5, IsRequired=false, Name="time", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int time
		{
			get { return _time; }
			set { _time = value; }
		}
		/// <summary>
		/// source is the code passed to UpdateUserMoney, UpdateUserRmb or UpdateUserEnergy, such as
		/// BUY_SYSTEM (1) for shop purchases.
		/// </summary>
		private int _source = default(int);
		[ProtoMember(6, IsRequired=false, Name="source", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int source
		{
			get { return _source; }
			set { _source = value; }
		}
		/// <summary>
		/// sourceID is a string here: empty unless a diamond change names its source, as with the
		/// shop id in BuyItem.
		/// </summary>
		private string _sourceID = "";
		[ProtoMember(7, IsRequired=false, Name="sourceID", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string sourceID
		{
			get { return _sourceID; }
			set { _sourceID = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	/// <summary>
	/// Copies a StarLog by name, carrying sceneID, level and time as InsertStarAwardData inserted
	/// them.
	/// </summary>
	[Serializable, ProtoContract(Name="UploadStarInfo")]
	public class UploadStarInfo : IExtensible
	{
		private ulong _id = default(ulong);
		/// <summary>
		/// id is the starlog rowid given by Insert, which Sent matches after a successful reply.
		/// </summary>
		[ProtoMember(1, IsRequired=false, Name="id", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(ulong))]
		public ulong id
		{
			get { return _id; }
			set { _id = value; }
		}
		private int _sceneID = default(int);
		[ProtoMember(2, IsRequired=false, Name="sceneID", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int sceneID
		{
			get { return _sceneID; }
			set { _sceneID = value; }
		}
		private int _level = default(int);
		[ProtoMember(3, IsRequired=false, Name="level", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int level
		{
			get { return _level; }
			set { _level = value; }
		}
		private int _time = default(int);
		[ProtoMember(4, IsRequired=false, Name="time", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int time
		{
			get { return _time; }
			set { _time = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	/// <summary>
	/// Copies an UnlockLog: mapID is the world that was opened and type is the value
	/// UpdateOpenWorldID was given.
	/// </summary>
	[Serializable, ProtoContract(Name="UploadUnlockInfo")]
	public class UploadUnlockInfo : IExtensible
	{
		/// <summary>
		/// id is the unlocklog rowid that Sent later matches.
		/// </summary>
		private ulong _id = default(ulong);
		[ProtoMember(1, IsRequired=false, Name="id", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(ulong))]
		public ulong id
		{
			get { return _id; }
			set { _id = value; }
		}
		private int _mapID = default(int);
		[ProtoMember(2, IsRequired=false, Name="mapID", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int mapID
		{
			get { return _mapID; }
			set { _mapID = value; }
		}
		private int _type = default(int);
		[ProtoMember(3, IsRequired=false, Name="type", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int type
		{
			get { return _type; }
			set { _type = value; }
		}
		private int _time = default(int);
		/// <summary>
		/// time is the Unix second taken by Now when the unlock was saved.
		/// </summary>
		[ProtoMember(4, IsRequired=false, Name="time", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int time
		{
			get { return _time; }
			set { _time = value; }
		}
		/// <summary>
		/// Each message object keeps its own extension slot; slots are not shared between messages.
		/// </summary>
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
