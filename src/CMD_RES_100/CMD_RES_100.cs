/*
 * Reply body for command 100 (VERIFICATION): the role id in field 1. A reply that leaves out the
 * field reads back as roleId 0.
 */
namespace CMD_RES_100
{
	using global::System;
	using ProtoBuf;
	
	[Serializable, ProtoContract(Name="CMD_RES_100")]
	public class CMD_RES_100 : IExtensible
	{
		private int _roleId = default(int);
		[ProtoMember(1, IsRequired=false, Name="roleId", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int roleId
		{
			get { return _roleId; }
			set { _roleId = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
