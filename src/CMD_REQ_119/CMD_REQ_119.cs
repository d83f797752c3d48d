/*
 * A protobuf-net message with one optional bool at tag 1. false is omitted as the default, and a
 * missing tag reads back as false.
 */
namespace CMD_REQ_119
{
	using global::System;
	using ProtoBuf;
	
	[Serializable, ProtoContract(Name="CMD_REQ_119")]
	public class CMD_REQ_119 : IExtensible
	{
		private bool _valid = default(bool);
		[ProtoMember(1, IsRequired=false, Name="valid", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue(default(bool))]
		public bool valid
		{
			get { return _valid; }
			set { _valid = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
