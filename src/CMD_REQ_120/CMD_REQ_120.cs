/*
 * Request body for command 120 (NEED_HELP): a scene id and the friend ids asked, as fields 1 and
 * 2; protobuf-net keeps unknown fields in the extension object.
 */
namespace CMD_REQ_120
{
	using global::System;
	using ProtoBuf;
	using System.Collections.Generic;
	
	[Serializable, ProtoContract(Name="CMD_REQ_120")]
	public class CMD_REQ_120 : IExtensible
	{
		private int _sceneId = default(int);
		[ProtoMember(1, IsRequired=false, Name="sceneId", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int sceneId
		{
			get { return _sceneId; }
			set { _sceneId = value; }
		}
		/// <summary>
		/// The list has no setter, so both protobuf-net and callers fill it by adding ids.
		/// </summary>
		private readonly List<int> _friendId = new List<int>();
		[ProtoMember(2, Name="friendId", DataFormat = DataFormat.TwosComplement)]
		public List<int> friendId
		{
			get { return _friendId; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
