/*
 * A protobuf-net message with a single varint int at tag 1. Left at 0 it is omitted on write, and
 * reading an empty payload gives operate = 0.
 */
namespace CMD_REQ_103
{
	using global::System;
	using ProtoBuf;
	
	[Serializable, ProtoContract(Name="CMD_REQ_103")]
	public class CMD_REQ_103 : IExtensible
	{
		private int _operate = default(int);
		[ProtoMember(1, IsRequired=false, Name="operate", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int operate
		{
			get { return _operate; }
			set { _operate = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
