/*
 * A protobuf-net message that bundles five repeated lists of common.Common_Base upload records,
 * one optional nested UploadRoleInfo and an int status into a single payload. Each list is created
 * empty and has only a getter, so callers add to it and protobuf-net appends into it on read.
 */
namespace CMD_REQ_115
{
	using global::System;
	using ProtoBuf;
	using System.Collections.Generic;
	
	[Serializable, ProtoContract(Name="CMD_REQ_115")]
	public class CMD_REQ_115 : IExtensible
	{
		private readonly List<common.Common_Base.UploadBattleInfo> _battleList = new List<common.Common_Base.UploadBattleInfo>();
		[ProtoMember(1, Name="battleList", DataFormat = DataFormat.Default)]
		public List<common.Common_Base.UploadBattleInfo> battleList
		{
			get { return _battleList; }
		}
		
		private readonly List<common.Common_Base.UploadItemInfo> _itemList = new List<common.Common_Base.UploadItemInfo>();
		[ProtoMember(2, Name="itemList", DataFormat = DataFormat.Default)]
		public List<common.Common_Base.UploadItemInfo> itemList
		{
			get { return _itemList; }
		}
		
		/// <summary>
		/// roleInfo starts as null. A null sub-message is not written, and a reader that receives
		/// no tag 4 leaves it null, so consumers must check for null.
		/// </summary>
		private common.Common_Base.UploadRoleInfo _roleInfo = null;
		[ProtoMember(4, IsRequired=false, Name="roleInfo", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue(null)]
		public common.Common_Base.UploadRoleInfo roleInfo
		{
			get { return _roleInfo; }
			set { _roleInfo = value; }
		}
		private readonly List<common.Common_Base.UploadUserInfo> _userInfoList = new List<common.Common_Base.UploadUserInfo>();
		[ProtoMember(5, Name="userInfoList", DataFormat = DataFormat.Default)]
		public List<common.Common_Base.UploadUserInfo> userInfoList
		{
			get { return _userInfoList; }
		}
		
		private readonly List<common.Common_Base.UploadStarInfo> _starInfoList = new List<common.Common_Base.UploadStarInfo>();
		[ProtoMember(6, Name="starInfoList", DataFormat = DataFormat.Default)]
		public List<common.Common_Base.UploadStarInfo> starInfoList
		{
			get { return _starInfoList; }
		}
		
		private readonly List<common.Common_Base.UploadUnlockInfo> _unlockInfoList = new List<common.Common_Base.UploadUnlockInfo>();
		[ProtoMember(7, Name="unlockInfoList", DataFormat = DataFormat.Default)]
		public List<common.Common_Base.UploadUnlockInfo> unlockInfoList
		{
			get { return _unlockInfoList; }
		}
		
		private int _status = default(int);
		/// <summary>
		/// status uses tag 3 even though it is declared last. The tag number, not the order of
		/// declaration, identifies the field on the wire, so every tag here must stay unchanged.
		/// </summary>
		[ProtoMember(3, IsRequired=false, Name="status", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int status
		{
			get { return _status; }
			set { _status = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
