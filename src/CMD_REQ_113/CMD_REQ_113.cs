/*
 * A protobuf-net message that pairs an optional varint int level at tag 1 with a repeated int
 * useProps at tag 2.
 */
namespace CMD_REQ_113
{
	using global::System;
	using ProtoBuf;
	using System.Collections.Generic;
	
	[Serializable, ProtoContract(Name="CMD_REQ_113")]
	public class CMD_REQ_113 : IExtensible
	{
		private int _level = default(int);
		[ProtoMember(1, IsRequired=false, Name="level", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int level
		{
			get { return _level; }
			set { _level = value; }
		}
		private readonly List<int> _useProps = new List<int>();
		/// <summary>
		/// useProps has only a getter, so callers fill it with Add, and protobuf-net appends into
		/// the existing list when reading.
		/// </summary>
		[ProtoMember(2, Name="useProps", DataFormat = DataFormat.TwosComplement)]
		public List<int> useProps
		{
			get { return _useProps; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
