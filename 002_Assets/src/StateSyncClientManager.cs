/*
 * Applies server state updates to the PropertyContainerComponents on this object. Start caches
 * them in component order, and the SyncState RPC deserializes each record into the container its
 * index picks.
 */
using PropertySystem;
using UnityEngine;

internal class StateSyncClientManager : uLink.MonoBehaviour
{
    private PropertyContainerComponent[] containers;

    // Use this for initialization
    private void Start()
    {
        this.containers = this.GetComponents<PropertyContainerComponent>();
        if (this.containers.Length == 0)
        {
            Logging.Logger.Error(GameEngineLog.PROPERTY_SYSTEM, this.gameObject.guiText + ".StateSyncClient cannot find any PropertyContainerComponent");
        }
    }

    [UnityEngine.RPC]
    private void SyncState(byte[] serializedData)
    {
        uLink.BitStream stream = new uLink.BitStream(serializedData, false);
        // Each record is a short index followed by a byte array holding one container's state. The
        // loop reads records until no bytes remain, so one message can update several containers.
        while (stream.bytesRemaining != 0)
        {
            short indexInComponentsArray = stream.Read<short>(new object[] { });
                
            byte[] serializedState = stream.Read<byte[]>(new object[] { });
            uLink.BitStream singlePropertyStream = new uLink.BitStream(serializedState, false);

            // The index points into the array cached in Start, so the sender must count containers
            // in the same component order.
            PropertySerializer.Deserialize(singlePropertyStream, this.containers[indexInComponentsArray]);
        }
    }
}
