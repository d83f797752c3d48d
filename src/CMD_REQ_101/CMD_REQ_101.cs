/*
 * A protobuf-net message with one optional string at tag 1. It starts as "", and while it equals
 * that default protobuf-net writes nothing for it.
 */
namespace CMD_REQ_101
{
	using global::System;
	using ProtoBuf;
	
	[Serializable, ProtoContract(Name="CMD_REQ_101")]
	public class CMD_REQ_101 : IExtensible
	{
		private string _nickname = "";
		[ProtoMember(1, IsRequired=false, Name="nickname", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string nickname
		{
			get { return _nickname; }
			set { _nickname = value; }
		}
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
