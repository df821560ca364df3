/*
 * Carries a message's arguments over uLink as a run of tagged values: a type byte, then a string
 * or a TextID. The static constructor registers the codec for this type. Serializing throws on any
 * other argument type. Deserializing reads values until the stream is empty and returns them in
 * order as a list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using uLink;

/// <summary>
/// Represents an RPC that identifies a system message to display
/// to a player.
/// </summary>
public class SystemMessage : IEnumerable
{
	private IEnumerable args;

	public SystemMessage(IEnumerable args)
	{
		this.args = args;
	}

	enum ArgType
	{
		stringType,
		textIdType,
	}

	static SystemMessage()
	{
		BitStreamCodec.Add<SystemMessage>(RpcDeserializer, RpcSerializer);
	}

	public static void RpcSerializer(BitStream bitstream, object valueAsObject, params object[] codecOptions)
	{
		foreach (var arg in (valueAsObject as SystemMessage).args)
		{
			Type t = arg.GetType();
			if (t == typeof(string))
			{
				bitstream.WriteByte((byte)ArgType.stringType);
				bitstream.Write<string>((string)arg);
			}
			else if (t == typeof(TextID))
			{
				bitstream.WriteByte((byte)ArgType.textIdType);
				bitstream.Write<TextID>((TextID)(int)arg); // TextID's int representation is the actual value.
			}
			else
			{
				throw new ArgumentException("System message doesn't support " + t + " type");
			}
		}
	}

	public static object RpcDeserializer(BitStream bitstream, params object[] codecOptions)
	{
		List<object> list = new List<object>();
		// No count is written, so the arguments must fill the rest of the stream; any tag other
		// than stringType is read as a TextID.
		while (bitstream.bytesRemaining != 0) 
		{
			ArgType type = (ArgType)bitstream.ReadByte();
			list.Add(type == ArgType.stringType ? bitstream.ReadString() : (object)bitstream.Read<TextID>());
		}

		return new SystemMessage(list);
	}


	public IEnumerator GetEnumerator()
	{
		return args.GetEnumerator();
	}
}
