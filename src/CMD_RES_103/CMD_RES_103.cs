namespace CMD_RES_103
{
	using global::System;
	using ProtoBuf;
	
	[Serializable, ProtoContract(Name="CMD_RES_103")]
	public class CMD_RES_103 : IExtensible
	{
		[ProtoMember(1, IsRequired=false, Name="operate", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int operate { get; set; }
		[ProtoMember(2, IsRequired=false, Name="status", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int status { get; set; }
		[ProtoMember(3, IsRequired=false, Name="index", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int index { get; set; }
		[ProtoMember(4, IsRequired=false, Name="remainMakeupCount", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int remainMakeupCount { get; set; }
		[ProtoMember(5, IsRequired=false, Name="makeupCount", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int makeupCount { get; set; }
		[ProtoMember(6, IsRequired=false, Name="remainDays", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int remainDays { get; set; }
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
