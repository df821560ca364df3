using UnityEngine;

public class PlayerControlStateSerializer:MonoBehaviour
{
    /// <summary>
    /// Codecs have to be registered before any of these types are sent or received, so this runs in
    /// Awake.
    /// </summary>
    private void Awake()
    {
		//-------------------------------------------------------
		// All packets that client needs to send to server
		uLink.BitStreamCodec.Add<PlayerControlState>		(Ckp.DeserializePlayerControlState, Ckp.SerializePlayerControlState);
		uLink.BitStreamCodec.Add<PlayerStateForServer>		(Ckp.DeserializePlayerStateForServer, Ckp.SerializePlayerStateForServer);
		
		//-------------------------------------------------------
		// All packets server needs to send to clients
		uLink.BitStreamCodec.Add<PlayerStateForProxyBot>	(Ckp.DeserializePlayerStateForProxyBot, Ckp.SerializePlayerStateForProxyBot);
		uLink.BitStreamCodec.Add<PlayerStateForProxyVehicle>(Ckp.DeserializePlayerStateForProxyVehicle, Ckp.SerializePlayerStateForProxyVehicle);
		// Each pair maps deserialize then serialize; swapping the order breaks the codec.
		uLink.BitStreamCodec.Add<AddModuleEffectData>						(Ckp.DeserializeAddModuleEffectData, Ckp.SerializeAddModuleEffectData);
    }
}
