namespace CMD_RES_104
{
	using global::System;
	using ProtoBuf;
	using System.Collections.Generic;
	
	[Serializable, ProtoContract(Name="CMD_RES_104")]
	public class CMD_RES_104 : IExtensible
	{
		[ProtoMember(1, Name="mailList", DataFormat = DataFormat.Default)]
		public List<common.Common_Base.RoleMailInfo> mailList { get; } = new List<common.Common_Base.RoleMailInfo>();
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
