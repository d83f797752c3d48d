/*
 * Message for command 99 (TEST): a single enum field, operate. Its default is regist, so regist is
 * never written and a message without field 1 reads back as regist.
 */
namespace CMD_SYS_99
{
	using global::System;
	using ProtoBuf;
	
	[Serializable, ProtoContract(Name="CMD_SYS_99")]
	public class CMD_SYS_99 : IExtensible
	{
		private proto.RequestType _operate = proto.RequestType.regist;
		[ProtoMember(1, IsRequired=false, Name="operate", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(proto.RequestType.regist)]
		public proto.RequestType operate
		{
			get { return _operate; }
			set { _operate = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
