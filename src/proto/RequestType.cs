/*
 * Protobuf-net enum of request kinds: only regist, numbered 1.
 */
namespace proto
{
	[ProtoBuf.ProtoContract(Name="RequestType")]
	public enum RequestType
	{
		[ProtoBuf.ProtoEnum(Name="regist")]
		regist = 1
	}
}
