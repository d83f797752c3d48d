/*
 * Reply to command 106 (MAIL_OPERATE): a type and an operate code as fields 1 and 2, then one
 * RoleMailResult per mail in field 3.
 */
namespace CMD_RES_106
{
	using global::System;
	using ProtoBuf;
	using System.Collections.Generic;
	
	[Serializable, ProtoContract(Name="CMD_RES_106")]
	public class CMD_RES_106 : IExtensible
	{
		/// <summary>
		/// Because 0 is the default and is never written, a reply with type 0 carries no field 1 at
		/// all.
		/// </summary>
		private int _type = default(int);
		[ProtoMember(1, IsRequired=false, Name="type", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int type
		{
			get { return _type; }
			set { _type = value; }
		}
		private int _operate = default(int);
		[ProtoMember(2, IsRequired=false, Name="operate", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int operate
		{
			get { return _operate; }
			set { _operate = value; }
		}
		/// <summary>
		/// Entries keep the order they had on the wire, one per mail.
		/// </summary>
		private readonly List<common.Common_Base.RoleMailResult> _mailReulst = new List<common.Common_Base.RoleMailResult>();
		[ProtoMember(3, Name="mailReulst", DataFormat = DataFormat.Default)]
		public List<common.Common_Base.RoleMailResult> mailReulst
		{
			get { return _mailReulst; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
