/*
 * Describes one game instance (mode, mode type, map, player and spectator counts and limits,
 * creation time and server endpoint) and converts it to and from a uLink BitStream;
 * InstanceInfoCodec registers the two codec methods.
 */
using System;
using System.Net;
using uLink;

[Serializable]
public class InstanceInfo {
	public string gameMode {
		get;
		set;
	}

	public string gameModeType {
		get;
		set;
	}

	public string map {
		get;
		set;
	}

	public int playerCountMax {
		get;
		set;
	}

	public int playerCount {
		get;
		set;
	}

	public DateTime timeCreated {
		get;
		set;
	}

	public IPEndPoint gameServerEndPoint {
		get;
		set;
	}

	public int spectatorCount {
		get;
		set;
	}

	public int spectatorCountMax {
		get;
		set;
	}

	/// <summary>
	/// RPCDeserializer reads fields back in this exact order, so a field reordered, added or
	/// removed on one side only shifts every later read.
	/// </summary>
	public static void RPCSerializer(BitStream stream, object value, params object[] codecOptions) {
		InstanceInfo instanceInfo = (InstanceInfo)value;
		stream.WriteString(instanceInfo.gameMode);
		stream.WriteString(instanceInfo.gameModeType);
		stream.WriteString(instanceInfo.map);
		stream.WriteInt32(instanceInfo.playerCountMax);
		stream.WriteInt32(instanceInfo.playerCount);
		stream.Write<DateTime>(instanceInfo.timeCreated);
		stream.WriteIPEndPoint(instanceInfo.gameServerEndPoint);
		stream.WriteInt32(instanceInfo.spectatorCount);
		stream.WriteInt32(instanceInfo.spectatorCountMax);
	}

	public static object RPCDeserializer(BitStream stream, params object[] codecOptions) {
		// Object-initializer assignments run top to bottom, which keeps these reads in wire order.
		return new InstanceInfo {
			gameMode = stream.ReadString(),
			gameModeType = stream.ReadString(),
			map = stream.ReadString(),
			playerCountMax = stream.ReadInt32(),
			playerCount = stream.ReadInt32(),
			timeCreated = stream.Read<DateTime>(new object[0]),
			gameServerEndPoint = stream.ReadIPEndPoint(),
			spectatorCount = stream.ReadInt32(),
			spectatorCountMax = stream.ReadInt32()
		};
	}
}
