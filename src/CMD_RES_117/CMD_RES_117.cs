namespace CMD_RES_117
{
	using global::System;
	using ProtoBuf;
	using System.Collections.Generic;
	
	[Serializable, ProtoContract(Name="CMD_RES_117")]
	public class CMD_RES_117 : IExtensible
	{
		[ProtoMember(1, IsRequired=false, Name="result", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int result { get; set; }
		[ProtoMember(2, IsRequired=false, Name="gameId", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int gameId { get; set; }
		[ProtoMember(3, Name="friendList", DataFormat = DataFormat.Default)]
		public List<common.Common_Base.GameLevelFriendInfo> friendList { get; } = new List<common.Common_Base.GameLevelFriendInfo>();
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
