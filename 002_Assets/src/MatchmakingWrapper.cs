/*
 * Wraps a uLink BitStream so it can travel as one RPC value: the serializer writes the nested
 * stream and the deserializer reads it into a new wrapper.
 */
using System.Xml.Serialization;

using Logging;

using uLink;

public class MatchmakingWrapper {
	public readonly BitStream bitStream;

	public MatchmakingWrapper(BitStream stream) {
		bitStream = stream;
	}

	public static void RpcSerializer(BitStream stream, object value, params object[] CodecOptions) {
		MatchmakingWrapper wrapper = (MatchmakingWrapper)value;
		stream.WriteBitStream(wrapper.bitStream);
	}

	public static object RpcDeserializer(BitStream stream, params object[] codecOptions) {
		return new MatchmakingWrapper(stream.ReadBitStream());
	}
}
