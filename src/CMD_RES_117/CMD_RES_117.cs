/*
 * Reply to command 117 (FRIEND_RANK_GET): a result code, the game id, and the friends' entries for
 * that level as repeated GameLevelFriendInfo in field 3.
 */
namespace CMD_RES_117
{
	using global::System;
	using ProtoBuf;
	using System.Collections.Generic;
	
	[Serializable, ProtoContract(Name="CMD_RES_117")]
	public class CMD_RES_117 : IExtensible
	{
		private int _result = default(int);
		[ProtoMember(1, IsRequired=false, Name="result", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int result
		{
			get { return _result; }
			set { _result = value; }
		}
		/// <summary>
		/// Every reply to this command arrives under the same id, 117, so gameId is what tells
		/// which level a reply is about.
		/// </summary>
		private int _gameId = default(int);
		[ProtoMember(2, IsRequired=false, Name="gameId", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int gameId
		{
			get { return _gameId; }
			set { _gameId = value; }
		}
		/// <summary>
		/// Entries stay in wire order; nothing here sorts them.
		/// </summary>
		private readonly List<common.Common_Base.GameLevelFriendInfo> _friendList = new List<common.Common_Base.GameLevelFriendInfo>();
		[ProtoMember(3, Name="friendList", DataFormat = DataFormat.Default)]
		public List<common.Common_Base.GameLevelFriendInfo> friendList
		{
			get { return _friendList; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
