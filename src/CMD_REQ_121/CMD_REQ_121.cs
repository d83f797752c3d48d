/*
 * Request body for command 121 (GET_HELP_FRIENDS): only the scene id in field 1. As an optional
 * field, it is not written while it holds its default of 0.
 */
namespace CMD_REQ_121
{
	using global::System;
	using ProtoBuf;
	
	[Serializable, ProtoContract(Name="CMD_REQ_121")]
	public class CMD_REQ_121 : IExtensible
	{
		private int _sceneId = default(int);
		[ProtoMember(1, IsRequired=false, Name="sceneId", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int sceneId
		{
			get { return _sceneId; }
			set { _sceneId = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
