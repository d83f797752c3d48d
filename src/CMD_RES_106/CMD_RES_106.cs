namespace CMD_RES_106
{
	using global::System;
	using ProtoBuf;
	using System.Collections.Generic;
	
	[Serializable, ProtoContract(Name="CMD_RES_106")]
	public class CMD_RES_106 : IExtensible
	{
		[ProtoMember(1, IsRequired=false, Name="type", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int type { get; set; }
		[ProtoMember(2, IsRequired=false, Name="operate", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int operate { get; set; }
		[ProtoMember(3, Name="mailReulst", DataFormat = DataFormat.Default)]
		public List<common.Common_Base.RoleMailResult> mailReulst { get; } = new List<common.Common_Base.RoleMailResult>();
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
