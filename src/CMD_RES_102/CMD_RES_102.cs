/*
 * Reply to command 102 (FRIEND_LIST): friends as repeated RoleBaseInfo in field 1.
 * FriendManager.OnFriendList reads roleId, nickname and head from each entry, and an empty list
 * drops every friend.
 */
namespace CMD_RES_102
{
	using global::System;
	using ProtoBuf;
	using System.Collections.Generic;
	
	[Serializable, ProtoContract(Name="CMD_RES_102")]
	public class CMD_RES_102 : IExtensible
	{
		private readonly List<common.Common_Base.RoleBaseInfo> _friends = new List<common.Common_Base.RoleBaseInfo>();
		[ProtoMember(1, Name="friends", DataFormat = DataFormat.Default)]
		public List<common.Common_Base.RoleBaseInfo> friends
		{
			get { return _friends; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
