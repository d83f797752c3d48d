/*
 * Reply to command 105 (REQUEST_ENERGY): role ids in field 1. FriendManager.OnRequestEnergy sets
 * requestGift to 1 on each friend it knows and skips the rest.
 */
namespace CMD_RES_105
{
	using global::System;
	using ProtoBuf;
	using System.Collections.Generic;
	
	[Serializable, ProtoContract(Name="CMD_RES_105")]
	public class CMD_RES_105 : IExtensible
	{
		private readonly List<long> _roleIds = new List<long>();
		[ProtoMember(1, Name="roleIds", DataFormat = DataFormat.TwosComplement)]
		public List<long> roleIds
		{
			get { return _roleIds; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
