/*
 * Reply to command 104 (MAIL_GET): mails as repeated RoleMailInfo in field 1. The read-only list
 * is filled while reading, so an empty reply gives an empty list, never null.
 */
namespace CMD_RES_104
{
	using global::System;
	using ProtoBuf;
	using System.Collections.Generic;
	
	[Serializable, ProtoContract(Name="CMD_RES_104")]
	public class CMD_RES_104 : IExtensible
	{
		private readonly List<common.Common_Base.RoleMailInfo> _mailList = new List<common.Common_Base.RoleMailInfo>();
		[ProtoMember(1, Name="mailList", DataFormat = DataFormat.Default)]
		public List<common.Common_Base.RoleMailInfo> mailList
		{
			get { return _mailList; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
