/*
 * Registers uLink bitstream codecs from CustomCodecs for the player packet types when this
 * component wakes, pairing each type with its deserializer and serializer, so these types can be
 * read and written once this Awake has run.
 */
using UnityEngine;

public class PlayerControlStateSerializer:MonoBehaviour
{
    private void Awake()
    {
		//-------------------------------------------------------
		// All packets that client needs to send to server
		uLink.BitStreamCodec.Add<PlayerControlState>		(CustomCodecs.DeserializePlayerControlState, CustomCodecs.SerializePlayerControlState);
		uLink.BitStreamCodec.Add<PlayerStateForServer>		(CustomCodecs.DeserializePlayerStateForServer, CustomCodecs.SerializePlayerStateForServer);
		
		//-------------------------------------------------------
		// All packets server needs to send to clients
		uLink.BitStreamCodec.Add<PlayerStateForProxyBot>	(CustomCodecs.DeserializePlayerStateForProxyBot, CustomCodecs.SerializePlayerStateForProxyBot);
		uLink.BitStreamCodec.Add<PlayerStateForProxyVehicle>(CustomCodecs.DeserializePlayerStateForProxyVehicle, CustomCodecs.SerializePlayerStateForProxyVehicle);
		// Module effect data is registered here as well, next to the server-to-client packets.
		uLink.BitStreamCodec.Add<AddModuleEffectData>						(CustomCodecs.DeserializeAddModuleEffectData, CustomCodecs.SerializeAddModuleEffectData);
    }
}
