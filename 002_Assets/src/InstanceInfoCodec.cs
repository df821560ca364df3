/*
 * Unity component whose Awake registers uLink BitStream codecs for InstanceInfo, FactionCounts and
 * LobbyMessage, so those types can be passed as RPC arguments after it has awoken.
 */
using uLink;
using UnityEngine;

public class InstanceInfoCodec : UnityEngine.MonoBehaviour {
	private void Awake() {
		BitStreamCodec.AddAndMakeArray<InstanceInfo>(new BitStreamCodec.Deserializer(InstanceInfo.RPCDeserializer), new BitStreamCodec.Serializer(InstanceInfo.RPCSerializer));
		BitStreamCodec.Add<FactionCounts>(new BitStreamCodec.Deserializer(FactionCounts.RpcDeserializer), new BitStreamCodec.Serializer(FactionCounts.RpcSerializer));
		BitStreamCodec.Add<LobbyMessage>(new BitStreamCodec.Deserializer(LobbyMessage.RpcDeserializer), new BitStreamCodec.Serializer(LobbyMessage.RpcSerializer));
	}
}
