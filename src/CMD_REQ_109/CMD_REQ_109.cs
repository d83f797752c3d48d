/*
 * A protobuf-net message with a repeated bool at tag 1, exposed through a getter only. The list is
 * created at construction, so callers add entries to it instead of assigning a new list.
 */
namespace CMD_REQ_109
{
	using global::System;
	using ProtoBuf;
	using System.Collections.Generic;
	
	[Serializable, ProtoContract(Name="CMD_REQ_109")]
	public class CMD_REQ_109 : IExtensible
	{
		private readonly List<bool> _valid = new List<bool>();
		[ProtoMember(1, Name="valid", DataFormat = DataFormat.Default)]
		public List<bool> valid
		{
			get { return _valid; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
