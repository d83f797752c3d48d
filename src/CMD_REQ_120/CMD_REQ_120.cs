namespace CMD_REQ_120
{
	using global::System;
	using ProtoBuf;
	using System.Collections.Generic;
	
	[Serializable, ProtoContract(Name="CMD_REQ_120")]
	public class CMD_REQ_120 : IExtensible
	{
		[ProtoMember(1, IsRequired=false, Name="sceneId", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int sceneId { get; set; }
		[ProtoMember(2, Name="friendId", DataFormat = DataFormat.TwosComplement)]
		public List<int> friendId { get; } = new List<int>();
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
