/*
 * Packs an NPC's network state into a bit buffer and registers it as a uLink BitStream codec, so
 * NpcNetState values are written and read as bytes; NPCSync is a global alias for the struct.
 */
global using NPCSync = NpcNetState;
using UnityEngine;
using uLink;

public struct NpcNetState
{
    /// <summary>
    /// One static buffer is shared by Serialize and Deserialize, and it is reset or overwritten on
    /// each call.
    /// </summary>
    private static BitBuffer bitBuffer = new BitBuffer(512);

    public static void Serialize(uLink.BitStream stream, object value, params object[] codecOptions)
    {
        NpcNetState self = (NpcNetState)value;
        bitBuffer.Reset();

        // Field order and the packing arguments here must match Deserialize exactly, or every
        // later field is read from the wrong bits.
        bitBuffer.WritePackedVector3(self.Position, 100f, 19);
        bitBuffer.WritePackedVector3(self.Velocity, 10f, 11);

        bitBuffer.WriteAngle(self.RotationAngle.x, 10);
        bitBuffer.WriteAngle(self.RotationAngle.y, 10);
        bitBuffer.WriteAngle(self.RotationAngle.z, 10);

        bitBuffer.Write(self.HasTarget);

        bitBuffer.WritePackedVector3(self.TargetCenterPosition, 100f, 19);
        bitBuffer.Write(self.TargetId.id);

        stream.WriteBytes(bitBuffer.ByteArray());
    }

    public static object Deserialize(uLink.BitStream stream, params object[] codecOptions)
    {
        bitBuffer.CopyFrom(stream.ReadBytes());

        var state = new NpcNetState();

        state.Position = bitBuffer.ReadPackedVector3(100f, 19);
        state.Velocity = bitBuffer.ReadPackedVector3(10f, 11);

        state.RotationAngle.x = bitBuffer.ReadAngle(10);
        state.RotationAngle.y = bitBuffer.ReadAngle(10);
        state.RotationAngle.z = bitBuffer.ReadAngle(10);

        state.HasTarget = bitBuffer.ReadBool();

        state.TargetCenterPosition = bitBuffer.ReadPackedVector3(100f, 19);
        state.TargetId = new uLink.NetworkViewID(bitBuffer.ReadInt());

        return state;
    }

    public Vector3 Position;
    public Vector3 Velocity;
    public Vector3 RotationAngle;
    public bool HasTarget;
    public Vector3 TargetCenterPosition;
    public uLink.NetworkViewID TargetId;
}

public class NpcSerializer : UnityEngine.MonoBehaviour
{
    private void Awake()
    {
        // Registers the reader and writer pair with uLink so that NpcNetState fields can go
        // through a BitStream.
        BitStreamCodec.Add<NpcNetState>(NpcNetState.Deserialize, NpcNetState.Serialize);
    }
}
