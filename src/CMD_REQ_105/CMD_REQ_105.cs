/*
 * A protobuf-net message with three optional fields: varint ints at tags 1 and 2 and a bool at tag
 * 3. Each field is left out while it equals its default of 0 or false.
 */
namespace CMD_REQ_105
{
	using global::System;
	using ProtoBuf;
	
	[Serializable, ProtoContract(Name="CMD_REQ_105")]
	public class CMD_REQ_105 : IExtensible
	{
		private int _type = default(int);
		[ProtoMember(1, IsRequired=false, Name="type", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int type
		{
			get { return _type; }
			set { _type = value; }
		}
		private int _roleId = default(int);
		[ProtoMember(2, IsRequired=false, Name="roleId", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int roleId
		{
			get { return _roleId; }
			set { _roleId = value; }
		}
		private bool _isAll = default(bool);
		/// <summary>
		/// The bool is written as a varint 0 or 1. isAll = false therefore sends nothing, and true
		/// sends one tag byte plus one value byte.
		/// </summary>
		[ProtoMember(3, IsRequired=false, Name="isAll", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue(default(bool))]
		public bool isAll
		{
			get { return _isAll; }
			set { _isAll = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
