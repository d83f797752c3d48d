namespace CMD_RES_102
{
	using global::System;
	using ProtoBuf;
	using System.Collections.Generic;
	
	[Serializable, ProtoContract(Name="CMD_RES_102")]
	public class CMD_RES_102 : IExtensible
	{
		[ProtoMember(1, Name="friends", DataFormat = DataFormat.Default)]
		public List<common.Common_Base.RoleBaseInfo> friends { get; } = new List<common.Common_Base.RoleBaseInfo>();
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
