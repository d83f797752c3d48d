/*
 * Defines a protobuf-net message with seven optional fields at tags 1 to 7, which a caller fills
 * in and then serializes. Strings start as "" and ints as 0, and protobuf-net leaves out any field
 * that still equals its DefaultValue.
 */
namespace CMD_REQ_100
{
	using global::System;
	using ProtoBuf;
	
	[Serializable, ProtoContract(Name="CMD_REQ_100")]
	public class CMD_REQ_100 : IExtensible
	{
		private string _bindAccount = "";
		[ProtoMember(1, IsRequired=false, Name="bindAccount", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string bindAccount
		{
			get { return _bindAccount; }
			set { _bindAccount = value; }
		}
		private int _serverId = default(int);
		/// <summary>
		/// TwosComplement writes the int as a plain varint, so a small positive serverId takes one
		/// or two bytes and a negative one takes ten.
		/// </summary>
		[ProtoMember(2, IsRequired=false, Name="serverId", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int serverId
		{
			get { return _serverId; }
			set { _serverId = value; }
		}
		private int _partnerId = default(int);
		[ProtoMember(3, IsRequired=false, Name="partnerId", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int partnerId
		{
			get { return _partnerId; }
			set { _partnerId = value; }
		}
		private string _macAdd = "";
		[ProtoMember(4, IsRequired=false, Name="macAdd", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string macAdd
		{
			get { return _macAdd; }
			set { _macAdd = value; }
		}
		private string _operateKey = "";
		[ProtoMember(5, IsRequired=false, Name="operateKey", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string operateKey
		{
			get { return _operateKey; }
			set { _operateKey = value; }
		}
		private int _unixTime = default(int);
		/// <summary>
		/// unixTime is a 32-bit int, so a seconds count above 2147483647 cannot be stored in it.
		/// </summary>
		[ProtoMember(6, IsRequired=false, Name="unixTime", DataFormat = DataFormat.TwosComplement), System.ComponentModel.DefaultValue(default(int))]
		public int unixTime
		{
			get { return _unixTime; }
			set { _unixTime = value; }
		}
		private string _sign = "";
		[ProtoMember(7, IsRequired=false, Name="sign", DataFormat = DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string sign
		{
			get { return _sign; }
			set { _sign = value; }
		}
		/// <summary>
		/// Holds fields with unknown tags that were read during deserialization, so they survive a
		/// round trip. Extensible creates this object only when createIfMissing is true.
		/// </summary>
		private IExtension extensionObject;
		IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
