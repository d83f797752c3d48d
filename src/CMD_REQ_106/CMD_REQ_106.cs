/*
 * A protobuf-net message with four optional fields at tags 1 to 4: the ints type and operate, the
 * long mailId and the bool isAll. Each is left out of the output while it equals its zero default.
 */
namespace CMD_REQ_106
{
	using global::System;
	using ProtoBuf;
	
	[Serializable, ProtoContract(Name="CMD_REQ_106")]
	public class CMD_REQ_106 : IExtensible
	{
		private int _type = default(int);
		[ProtoMember(1, IsRequired=false, Name="type", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int type
		{
			get { return _type; }
			set { _type = value; }
		}
		private long _mailId = default(long);
		/// <summary>
		/// mailId is a 64-bit varint, so ids beyond the int range round-trip intact, and a negative
		/// value takes ten bytes.
		/// </summary>
		[ProtoMember(2, IsRequired=false, Name="mailId", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(long))]
		public long mailId
		{
			get { return _mailId; }
			set { _mailId = value; }
		}
		private bool _isAll = default(bool);
		[ProtoMember(3, IsRequired=false, Name="isAll", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue(default(bool))]
		public bool isAll
		{
			get { return _isAll; }
			set { _isAll = value; }
		}
		private int _operate = default(int);
		[ProtoMember(4, IsRequired=false, Name="operate", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int operate
		{
			get { return _operate; }
			set { _operate = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
