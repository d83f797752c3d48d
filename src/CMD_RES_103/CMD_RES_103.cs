/*
 * Reply body for command 103 (SIGN): six optional ints numbered 1 to 6 in the order they are
 * declared. Each one is left off the wire at 0, so a 0 that was sent cannot be told apart from a
 * field that was never sent.
 */
namespace CMD_RES_103
{
	using global::System;
	using ProtoBuf;
	
	[Serializable, ProtoContract(Name="CMD_RES_103")]
	public class CMD_RES_103 : IExtensible
	{
		/// <summary>
		/// Values on the wire are matched by field number, not by name: renumbering a member would
		/// make replies read into the wrong property.
		/// </summary>
		private int _operate = default(int);
		[ProtoMember(1, IsRequired=false, Name="operate", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int operate
		{
			get { return _operate; }
			set { _operate = value; }
		}
		/// <summary>
		/// TwosComplement writes a plain varint, so any negative value here takes ten bytes on the
		/// wire.
		/// </summary>
		private int _status = default(int);
		[ProtoMember(2, IsRequired=false, Name="status", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int status
		{
			get { return _status; }
			set { _status = value; }
		}
		private int _index = default(int);
		[ProtoMember(3, IsRequired=false, Name="index", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int index
		{
			get { return _index; }
			set { _index = value; }
		}
		private int _remainMakeupCount = default(int);
		[ProtoMember(4, IsRequired=false, Name="remainMakeupCount", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int remainMakeupCount
		{
			get { return _remainMakeupCount; }
			set { _remainMakeupCount = value; }
		}
		private int _makeupCount = default(int);
		[ProtoMember(5, IsRequired=false, Name="makeupCount", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int makeupCount
		{
			get { return _makeupCount; }
			set { _makeupCount = value; }
		}
		private int _remainDays = default(int);
		[ProtoMember(6, IsRequired=false, Name="remainDays", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int remainDays
		{
			get { return _remainDays; }
			set { _remainDays = value; }
		}
		/// <summary>
		/// Keeps fields this class doesn't declare, so they survive a read and a rewrite; the
		/// object is created only when createIfMissing is true.
		/// </summary>
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
