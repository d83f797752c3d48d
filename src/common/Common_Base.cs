namespace common.Common_Base
{
	using global::System;
	using ProtoBuf;
	
	[Serializable, ProtoContract(Name="RoleMailInfo")]
	public class RoleMailInfo : IExtensible
	{
		[ProtoMember(1, IsRequired=false, Name="id", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(long))]
		public long id { get; set; }
		[ProtoMember(2, IsRequired=false, Name="type", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int type { get; set; }
		[ProtoMember(3, IsRequired=false, Name="status", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int status { get; set; }
		[ProtoMember(4, IsRequired=false, Name="senderId", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(long))]
		public long senderId { get; set; }
		[ProtoMember(5, IsRequired=false, Name="senderName", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string senderName { get; set; } = "";
		[ProtoMember(6, IsRequired=false, Name="senderIcon", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string senderIcon { get; set; } = "";
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[Serializable, ProtoContract(Name="RoleMailResult")]
	public class RoleMailResult : IExtensible
	{
		[ProtoMember(1, IsRequired=false, Name="id", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(long))]
		public long id { get; set; }
		[ProtoMember(2, IsRequired=false, Name="status", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int status { get; set; }
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[Serializable, ProtoContract(Name="GameLevelFriendInfo")]
	public class GameLevelFriendInfo : IExtensible
	{
		[ProtoMember(1, IsRequired=false, Name="roleId", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(long))]
		public long roleId { get; set; }
		[ProtoMember(2, IsRequired=false, Name="score", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int score { get; set; }
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[Serializable, ProtoContract(Name="RoleBaseInfo")]
	public class RoleBaseInfo : IExtensible
	{
		[ProtoMember(1, IsRequired=false, Name="roleId", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(long))]
		public long roleId { get; set; }
		[ProtoMember(2, IsRequired=false, Name="nickname", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string nickname { get; set; } = "";
		[ProtoMember(3, IsRequired=false, Name="head", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string head { get; set; } = "";
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[Serializable, ProtoContract(Name="UploadBattleInfo")]
	public class UploadBattleInfo : IExtensible
	{
		[ProtoMember(1, IsRequired=false, Name="id", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(ulong))]
		public ulong id { get; set; }
		[ProtoMember(2, IsRequired=false, Name="gameID", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int gameID { get; set; }
		[ProtoMember(3, IsRequired=false, Name="createTime", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int createTime { get; set; }
		[ProtoMember(4, IsRequired=false, Name="score", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int score { get; set; }
		[ProtoMember(5, IsRequired=false, Name="star", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int star { get; set; }
		[ProtoMember(6, IsRequired=false, Name="result", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int result { get; set; }
		[ProtoMember(7, IsRequired=false, Name="step", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int step { get; set; }
		[ProtoMember(8, IsRequired=false, Name="spendTime", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int spendTime { get; set; }
		[ProtoMember(9, IsRequired=false, Name="addStar", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int addStar { get; set; }
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[Serializable, ProtoContract(Name="UploadItemInfo")]
	public class UploadItemInfo : IExtensible
	{
		[ProtoMember(1, IsRequired=false, Name="autoID", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(ulong))]
		public ulong autoID { get; set; }
		[ProtoMember(2, IsRequired=false, Name="id", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(ulong))]
		public ulong id { get; set; }
		[ProtoMember(3, IsRequired=false, Name="itemID", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int itemID { get; set; }
		[ProtoMember(4, IsRequired=false, Name="shopCount", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int shopCount { get; set; }
		[ProtoMember(5, IsRequired=false, Name="count", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int count { get; set; }
		[ProtoMember(6, IsRequired=false, Name="type", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int type { get; set; }
		[ProtoMember(7, IsRequired=false, Name="time", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int time { get; set; }
		[ProtoMember(8, IsRequired=false, Name="source", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int source { get; set; }
		[ProtoMember(9, IsRequired=false, Name="sourceID", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(ulong))]
		public ulong sourceID { get; set; }
		[ProtoMember(10, IsRequired=false, Name="limit", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int limit { get; set; }
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[Serializable, ProtoContract(Name="UploadRoleInfo")]
	public class UploadRoleInfo : IExtensible
	{
		[ProtoMember(1, IsRequired=false, Name="nickName", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string nickName { get; set; } = "";
		[ProtoMember(2, IsRequired=false, Name="head", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string head { get; set; } = "";
		[ProtoMember(3, IsRequired=false, Name="level", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int level { get; set; }
		[ProtoMember(4, IsRequired=false, Name="energy", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int energy { get; set; }
		[ProtoMember(5, IsRequired=false, Name="money", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int money { get; set; }
		[ProtoMember(6, IsRequired=false, Name="rmb", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int rmb { get; set; }
		[ProtoMember(7, IsRequired=false, Name="OpenWorldID", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int OpenWorldID { get; set; }
		[ProtoMember(8, IsRequired=false, Name="createTime", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int createTime { get; set; }
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[Serializable, ProtoContract(Name="UploadUserInfo")]
	public class UploadUserInfo : IExtensible
	{
		[ProtoMember(1, IsRequired=false, Name="id", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(ulong))]
		public ulong id { get; set; }
		[ProtoMember(2, IsRequired=false, Name="type", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int type { get; set; }
		[ProtoMember(3, IsRequired=false, Name="useType", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int useType { get; set; }
		[ProtoMember(4, IsRequired=false, Name="count", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int count { get; set; }
		[ProtoMember(5, IsRequired=false, Name="time", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int time { get; set; }
		[ProtoMember(6, IsRequired=false, Name="source", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int source { get; set; }
		[ProtoMember(7, IsRequired=false, Name="sourceID", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string sourceID { get; set; } = "";
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[Serializable, ProtoContract(Name="UploadStarInfo")]
	public class UploadStarInfo : IExtensible
	{
		[ProtoMember(1, IsRequired=false, Name="id", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(ulong))]
		public ulong id { get; set; }
		[ProtoMember(2, IsRequired=false, Name="sceneID", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int sceneID { get; set; }
		[ProtoMember(3, IsRequired=false, Name="level", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int level { get; set; }
		[ProtoMember(4, IsRequired=false, Name="time", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int time { get; set; }
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[Serializable, ProtoContract(Name="UploadUnlockInfo")]
	public class UploadUnlockInfo : IExtensible
	{
		[ProtoMember(1, IsRequired=false, Name="id", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(ulong))]
		public ulong id { get; set; }
		[ProtoMember(2, IsRequired=false, Name="mapID", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int mapID { get; set; }
		[ProtoMember(3, IsRequired=false, Name="type", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int type { get; set; }
		[ProtoMember(4, IsRequired=false, Name="time", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int time { get; set; }
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
