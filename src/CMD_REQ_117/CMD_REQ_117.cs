/*
 * A protobuf-net message with one optional varint int, gameLevel, at tag 1. A value of 0 equals
 * the DefaultValue and is not written.
 */
namespace CMD_REQ_117
{
	using global::System;
	using ProtoBuf;
	
	[Serializable, ProtoContract(Name="CMD_REQ_117")]
	public class CMD_REQ_117 : IExtensible
	{
		private int _gameLevel = default(int);
		[ProtoMember(1, IsRequired=false, Name="gameLevel", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int gameLevel
		{
			get { return _gameLevel; }
			set { _gameLevel = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
