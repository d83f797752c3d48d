namespace CMD_RES_105
{
	using global::System;
	using ProtoBuf;
	using System.Collections.Generic;
	
	[Serializable, ProtoContract(Name="CMD_RES_105")]
	public class CMD_RES_105 : IExtensible
	{
		[ProtoMember(1, Name="roleIds", DataFormat = DataFormat.TwosComplement)]
		public List<long> roleIds { get; } = new List<long>();
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
