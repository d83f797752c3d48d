/*
 * A protobuf-net message whose only field is a repeated int at tag 1. The list is created empty
 * and has no setter, so callers and deserialization add items to it, and an empty list writes
 * nothing.
 */
namespace CMD_REQ_108
{
	using global::System;
	using ProtoBuf;
	using System.Collections.Generic;
	
	[Serializable, ProtoContract(Name="CMD_REQ_108")]
	public class CMD_REQ_108 : IExtensible
	{
		private readonly List<int> _roleIds = new List<int>();
		[ProtoMember(1, Name="roleIds", DataFormat = DataFormat.TwosComplement)]
		public List<int> roleIds
		{
			get { return _roleIds; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
