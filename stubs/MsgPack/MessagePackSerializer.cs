// Stand-in for the front of the MsgPack-CLI library (MessagePackSerializer.Get<T>() and
// UnpackSingleObject), handing on to the MessagePack package: objects are maps keyed by their public
// member names, as the contractless resolver reads them.
using MessagePack.Resolvers;

namespace MsgPack.Serialization
{
	public static class MessagePackSerializer
	{
		public static MessagePackSerializer<T> Get<T>() { return new MessagePackSerializer<T>(); }
	}

	public class MessagePackSerializer<T>
	{
		public T UnpackSingleObject(byte[] buffer) { return global::MessagePack.MessagePackSerializer.Deserialize<T>(buffer, ContractlessStandardResolver.Options); }
	}
}
