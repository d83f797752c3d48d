namespace CMD_SYS_99
{
	using global::System;
	using ProtoBuf;
	
	[Serializable, ProtoContract(Name="CMD_SYS_99")]
	public class CMD_SYS_99 : IExtensible
	{
		[ProtoMember(1, IsRequired=false, Name="operate", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(proto.RequestType.regist)]
		public proto.RequestType operate { get; set; } = proto.RequestType.regist;
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
