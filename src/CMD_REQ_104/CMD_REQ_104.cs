/*
 * A one-field protobuf-net message: type is a varint int at tag 1. Because its DefaultValue is 0,
 * only a nonzero value reaches the wire.
 */
namespace CMD_REQ_104
{
	using global::System;
	using ProtoBuf;
	
	[Serializable, ProtoContract(Name="CMD_REQ_104")]
	public class CMD_REQ_104 : IExtensible
	{
		private int _type = default(int);
		[ProtoMember(1, IsRequired=false, Name="type", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int type
		{
			get { return _type; }
			set { _type = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
