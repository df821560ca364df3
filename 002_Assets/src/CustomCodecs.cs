/*
 * Packs five network message types into one shared BitBuffer, using fixed bit widths and quantised
 * floats, angles and vectors, and moves each through a uLink BitStream as a single byte array;
 * module effects also carry an uncompressed view ID. Each Serialize method resets the buffer,
 * writes the fields in a set order and sends the buffer's bytes. Its Deserialize partner copies
 * one byte array back into the buffer and reads the same fields with the same widths in the same
 * order, so both halves must change together. Each message type has one static instance that
 * Deserialize fills and returns.
 */
using System.Collections.Generic;
using UnityEngine;
using uLink;

public class CustomCodecs
{
    /// <summary>
    /// The single scratch buffer shared by every codec. Each call resets it or refills it before
    /// use, so codec calls must not interleave, and the buffer's contents are only valid until the
    /// next codec call.
    /// </summary>
    private static BitBuffer m_BitBuffer = new BitBuffer(512);

    /// <summary>
    /// Cached object for proxy vehicle state, like the other per-type statics. Deserialize writes
    /// into whatever object this field holds and returns it. Serialize first replaces it with the
    /// object being sent, so after a send the next decode writes into that object.
    /// </summary>
    private static PlayerStateForProxyVehicle m_PlayerStateForProxyVehicle = new PlayerStateForProxyVehicle();
    /// <summary>
    /// Also used as the bit width of the critical multiplier in the module effect codec, so
    /// changing it alters that field's encoding as well as every angle, on both ends at once.
    /// </summary>
    private const int IK_ANGLE_BIT_PRECISION = 10; // 10 bits, gives < 0.5 degree error
                                                   // Player Control State codec
    public static void SerializePlayerControlState(BitStream stream, object value, params object[] CodecOptions)
    {
        // value must be a PlayerControlState; any other type throws InvalidCastException at this
        // cast.
        m_PlayerControlState = (PlayerControlState)value;
        // Reset starts a fresh message in the shared buffer before any field is written.
        m_BitBuffer.Reset();
        // Flags and player state together take 19 + 13 = 32 bits. Values must fit their widths,
        // because a 19-bit read can only yield 0 to 524287 and a 13-bit read only 0 to 8191.
        m_BitBuffer.WriteBits((uint)m_PlayerControlState.m_StateFlags /* 19 bits */, 19);
        m_BitBuffer.WriteBits(m_PlayerControlState.m_PlayerState /* 13 bits */, 13);
        // Speed goes through the unsigned packer with range argument 10 and 9 bits; the reader
        // must pass the same 10.0f and 9.
        m_BitBuffer.WritePackedUnsignedFloat(m_PlayerControlState.m_CurrentSpeed, 10.0f, 9);
        // Tracers and muzzle flash
        m_BitBuffer.WriteBits((uint)m_PlayerControlState.m_TracerFrame, 16);
        m_BitBuffer.WriteBits((uint)m_PlayerControlState.m_MuzzleFrame, 16);
        // Assumes m_TracerDirections has at least two entries. Both use range 1023 and width 11,
        // which DeserializePlayerControlState repeats.
        m_BitBuffer.WritePackedVector3(m_PlayerControlState.m_TracerDirections[0], 1023.0f, 11);
        m_BitBuffer.WritePackedVector3(m_PlayerControlState.m_TracerDirections[1], 1023.0f, 11);
        // Send bits over
        stream.WriteBytes(m_BitBuffer.ByteArray());
    }

    /// <summary>
    /// Reads one byte array, which must be the one written by SerializePlayerControlState, and
    /// decodes it into the shared cached instance rather than a new object.
    /// </summary>
    public static object DeserializePlayerControlState(BitStream stream, params object[] codecOptions)
    {
        m_BitBuffer.CopyFrom(stream.ReadBytes());
        // Fields carry no tags in this code, so reads must follow the write order and widths
        // exactly; the int cast restores the flags from their 19 raw bits.
        m_PlayerControlState.m_StateFlags = (int)m_BitBuffer.ReadBits(19/*bits*/);
        m_PlayerControlState.m_PlayerState = m_BitBuffer.ReadBits(13/*bits*/);
        m_PlayerControlState.m_CurrentSpeed = m_BitBuffer.ReadPackedUnsignedFloat(10.0f, 9);
        // The ushort casts match the 16-bit widths used when writing, covering 0 to 65535.
        m_PlayerControlState.m_TracerFrame = (ushort)m_BitBuffer.ReadBits(16);
        m_PlayerControlState.m_MuzzleFrame = (ushort)m_BitBuffer.ReadBits(16);
        m_PlayerControlState.m_TracerDirections[0] = m_BitBuffer.ReadPackedVector3(1023.0f, 11);
        m_PlayerControlState.m_TracerDirections[1] = m_BitBuffer.ReadPackedVector3(1023.0f, 11);
        // The same object is returned on every call, so a caller that keeps it must copy its
        // fields before the next decode.
        return m_PlayerControlState;
    }

    /// <summary>
    /// Declared after the methods that use it. This works because all static field initialisers run
    /// before any static member of the class is first used.
    /// </summary>
    private static PlayerControlState m_PlayerControlState = new PlayerControlState();

    // Player State for Server codec
    public static void SerializePlayerStateForServer(BitStream stream, object value, params object[] CodecOptions)
    {
        // The nested animation control state appends its own bits last through WriteToBitBuffer,
        // so its layout is owned by that type and must stay paired with its ReadFromBitBuffer.
        m_PlayerStateForServer = (PlayerStateForServer)value;
        m_BitBuffer.Reset();
        // IK - rotations and player anim control
        m_BitBuffer.WriteAngle(m_PlayerStateForServer.m_AimSpineXAdjust, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WriteAngle(m_PlayerStateForServer.m_AimSpineYAdjust, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WriteAngle(m_PlayerStateForServer.m_ModuleAimY, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WriteAngle(m_PlayerStateForServer.m_YRot, IK_ANGLE_BIT_PRECISION);
        // Velocity
        m_BitBuffer.WritePackedSignedFloat(m_PlayerStateForServer.m_XVel, 255.0f, 16);
        // X, Y and Z velocity each take 16 bits with the same 255 range argument, 48 bits in all,
        // and the reader must pass the identical pair.
        m_BitBuffer.WritePackedSignedFloat(m_PlayerStateForServer.m_YVel, 255.0f, 16);
        m_BitBuffer.WritePackedSignedFloat(m_PlayerStateForServer.m_ZVel, 255.0f, 16);

        // Position uses range 100 and 19 bits, the same setting as every position packed in this
        // class.
        m_BitBuffer.WritePackedVector3(m_PlayerStateForServer.m_Position, 100.0f, 19);
        // Six Euler triples follow: left arm, then right arm, each as upper arm, forearm and hand.
        // The reader assigns them in this same sequence.
        m_BitBuffer.WritePackedEulers(m_PlayerStateForServer.m_LeftArmIKBoneRotations.m_UpperArmOrShoulderMounted, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WritePackedEulers(m_PlayerStateForServer.m_LeftArmIKBoneRotations.m_Forearm, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WritePackedEulers(m_PlayerStateForServer.m_LeftArmIKBoneRotations.m_Hand, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WritePackedEulers(m_PlayerStateForServer.m_RightArmIKBoneRotations.m_UpperArmOrShoulderMounted, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WritePackedEulers(m_PlayerStateForServer.m_RightArmIKBoneRotations.m_Forearm, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WritePackedEulers(m_PlayerStateForServer.m_RightArmIKBoneRotations.m_Hand, IK_ANGLE_BIT_PRECISION);
        // Write the animation control state (all in one)
        m_PlayerStateForServer.m_AnimationControlState.WriteToBitBuffer(m_BitBuffer);
        // Send bits over
        stream.WriteBytes(m_BitBuffer.ByteArray());
    }

    private static PlayerStateForServer m_PlayerStateForServer = new PlayerStateForServer();

    /// <summary>
    /// Mirror of SerializePlayerStateForServer. The animation control state is read into the cached
    /// instance's existing object instead of a new one.
    /// </summary>
    public static object DeserializePlayerStateForServer(BitStream stream, params object[] codecOptions)
    {
        m_BitBuffer.CopyFrom(stream.ReadBytes());
        // IK rotations and player anim control
        m_PlayerStateForServer.m_AimSpineXAdjust = m_BitBuffer.ReadAngle(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForServer.m_AimSpineYAdjust = m_BitBuffer.ReadAngle(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForServer.m_ModuleAimY = m_BitBuffer.ReadAngle(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForServer.m_YRot = m_BitBuffer.ReadAngle(IK_ANGLE_BIT_PRECISION);
        // Velocity
        m_PlayerStateForServer.m_XVel = m_BitBuffer.ReadPackedSignedFloat(255.0f, 16);
        m_PlayerStateForServer.m_YVel = m_BitBuffer.ReadPackedSignedFloat(255.0f, 16);
        m_PlayerStateForServer.m_ZVel = m_BitBuffer.ReadPackedSignedFloat(255.0f, 16);

        m_PlayerStateForServer.m_Position = m_BitBuffer.ReadPackedVector3(100.0f, 19);
        m_PlayerStateForServer.m_LeftArmIKBoneRotations.m_UpperArmOrShoulderMounted = m_BitBuffer.ReadPackedEulers(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForServer.m_LeftArmIKBoneRotations.m_Forearm = m_BitBuffer.ReadPackedEulers(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForServer.m_LeftArmIKBoneRotations.m_Hand = m_BitBuffer.ReadPackedEulers(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForServer.m_RightArmIKBoneRotations.m_UpperArmOrShoulderMounted = m_BitBuffer.ReadPackedEulers(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForServer.m_RightArmIKBoneRotations.m_Forearm = m_BitBuffer.ReadPackedEulers(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForServer.m_RightArmIKBoneRotations.m_Hand = m_BitBuffer.ReadPackedEulers(IK_ANGLE_BIT_PRECISION);
        // Read the animation control state (all in one)
        m_PlayerStateForServer.m_AnimationControlState.ReadFromBitBuffer(m_BitBuffer);
        // Returns the shared cached instance, which the next decode of this type overwrites.
        return m_PlayerStateForServer;
    }

    // Player State for Proxy Bot codec
    public static void SerializePlayerStateForProxyBot(BitStream stream, object value, params object[] CodecOptions)
    {
        // Same cast rule as the other serializers: value must be a PlayerStateForProxyBot.
        m_PlayerStateForProxyBot = (PlayerStateForProxyBot)value;
        m_BitBuffer.Reset();
        // IK - rotations and player anim control
        m_BitBuffer.WriteAngle(m_PlayerStateForProxyBot.m_AimSpineXAdjust, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WriteAngle(m_PlayerStateForProxyBot.m_AimSpineYAdjust, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WriteAngle(m_PlayerStateForProxyBot.m_ModuleAimY, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WriteAngle(m_PlayerStateForProxyBot.m_YRotation, IK_ANGLE_BIT_PRECISION);
        // Unlike the server state there is no velocity here, so the position follows the four
        // angles directly and the message is 48 bits shorter.
        m_BitBuffer.WritePackedVector3(m_PlayerStateForProxyBot.m_Position, 100.0f, 19);
        m_BitBuffer.WritePackedEulers(m_PlayerStateForProxyBot.m_LeftArmIKBoneRotations.m_UpperArmOrShoulderMounted, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WritePackedEulers(m_PlayerStateForProxyBot.m_LeftArmIKBoneRotations.m_Forearm, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WritePackedEulers(m_PlayerStateForProxyBot.m_LeftArmIKBoneRotations.m_Hand, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WritePackedEulers(m_PlayerStateForProxyBot.m_RightArmIKBoneRotations.m_UpperArmOrShoulderMounted, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WritePackedEulers(m_PlayerStateForProxyBot.m_RightArmIKBoneRotations.m_Forearm, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WritePackedEulers(m_PlayerStateForProxyBot.m_RightArmIKBoneRotations.m_Hand, IK_ANGLE_BIT_PRECISION);
        // Write the animation control state (all in one)
        m_PlayerStateForProxyBot.m_AnimationControlState.WriteToBitBuffer(m_BitBuffer);
        // Send bits over
        stream.WriteBytes(m_BitBuffer.ByteArray());
    }

    private static PlayerStateForProxyBot m_PlayerStateForProxyBot = new PlayerStateForProxyBot();

    /// <summary>
    /// Must stay mirrored with SerializePlayerStateForProxyBot, including the absence of velocity
    /// fields.
    /// </summary>
    public static object DeserializePlayerStateForProxyBot(BitStream stream, params object[] codecOptions)
    {
        m_BitBuffer.CopyFrom(stream.ReadBytes());
        // IK rotations and player anim control
        m_PlayerStateForProxyBot.m_AimSpineXAdjust = m_BitBuffer.ReadAngle(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForProxyBot.m_AimSpineYAdjust = m_BitBuffer.ReadAngle(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForProxyBot.m_ModuleAimY = m_BitBuffer.ReadAngle(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForProxyBot.m_YRotation = m_BitBuffer.ReadAngle(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForProxyBot.m_Position = m_BitBuffer.ReadPackedVector3(100.0f, 19);
        m_PlayerStateForProxyBot.m_LeftArmIKBoneRotations.m_UpperArmOrShoulderMounted = m_BitBuffer.ReadPackedEulers(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForProxyBot.m_LeftArmIKBoneRotations.m_Forearm = m_BitBuffer.ReadPackedEulers(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForProxyBot.m_LeftArmIKBoneRotations.m_Hand = m_BitBuffer.ReadPackedEulers(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForProxyBot.m_RightArmIKBoneRotations.m_UpperArmOrShoulderMounted = m_BitBuffer.ReadPackedEulers(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForProxyBot.m_RightArmIKBoneRotations.m_Forearm = m_BitBuffer.ReadPackedEulers(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForProxyBot.m_RightArmIKBoneRotations.m_Hand = m_BitBuffer.ReadPackedEulers(IK_ANGLE_BIT_PRECISION);
        // Read the animation control state (all in one)
        m_PlayerStateForProxyBot.m_AnimationControlState.ReadFromBitBuffer(m_BitBuffer);
        return m_PlayerStateForProxyBot;
    }

    // Player State for Proxy Vehicle codec
    public static void SerializePlayerStateForProxyVehicle(BitStream stream, object value, params object[] CodecOptions)
    {
        m_PlayerStateForProxyVehicle = (PlayerStateForProxyVehicle)value;
        m_BitBuffer.Reset();
        // IK - rotations
        m_BitBuffer.WriteAngle(m_PlayerStateForProxyVehicle.m_ModuleAimY, IK_ANGLE_BIT_PRECISION);
        // Position sits between the aim angle and the three rotation angles, and the reader
        // expects exactly this interleaving.
        m_BitBuffer.WritePackedVector3(m_PlayerStateForProxyVehicle.m_Position, 100.0f, 19);
        // Rotation is sent as three separate 10-bit angles, 30 bits in all, rather than through
        // WritePackedEulers.
        m_BitBuffer.WriteAngle(m_PlayerStateForProxyVehicle.m_Rotation.x, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WriteAngle(m_PlayerStateForProxyVehicle.m_Rotation.y, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WriteAngle(m_PlayerStateForProxyVehicle.m_Rotation.z, IK_ANGLE_BIT_PRECISION);
        // Velocity uses range 10 and 11 bits here, a different setting from the 255/16 per-axis
        // velocity of the server state.
        m_BitBuffer.WritePackedVector3(m_PlayerStateForProxyVehicle.m_Velocity, 10.0f, 11);
        // Misc flags
        m_BitBuffer.WriteBits(m_PlayerStateForProxyVehicle.m_Flags, 12);
        // Send bits over
        stream.WriteBytes(m_BitBuffer.ByteArray());
    }

    public static object DeserializePlayerStateForProxyVehicle(BitStream stream, params object[] codecOptions)
    {
        // Must read in the order the vehicle serializer wrote: aim angle, position, three rotation
        // angles, velocity, flags.
        m_BitBuffer.CopyFrom(stream.ReadBytes());
        // IK rotations
        m_PlayerStateForProxyVehicle.m_ModuleAimY = m_BitBuffer.ReadAngle(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForProxyVehicle.m_Position = m_BitBuffer.ReadPackedVector3(100.0f, 19);
        m_PlayerStateForProxyVehicle.m_Rotation.x = m_BitBuffer.ReadAngle(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForProxyVehicle.m_Rotation.y = m_BitBuffer.ReadAngle(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForProxyVehicle.m_Rotation.z = m_BitBuffer.ReadAngle(IK_ANGLE_BIT_PRECISION);
        m_PlayerStateForProxyVehicle.m_Velocity = m_BitBuffer.ReadPackedVector3(10.0f, 11);
        m_PlayerStateForProxyVehicle.m_Flags = m_BitBuffer.ReadBits(12);
        return m_PlayerStateForProxyVehicle;
    }

    // AddModuleEffectData codec
    public static void SerializeAddModuleEffectData(BitStream stream, object value, params object[] CodecOptions)
    {
        // Writes, in order: the impact flag with an optional position, bot ID, module UID, two
        // packed floats, small indices, the special flag and the area list. After the buffer's
        // bytes, the source view ID goes straight to the stream.
        m_AddModuleEffectData = (AddModuleEffectData)value;
        m_BitBuffer.Reset();
        // The flag is written even when false, and the reader checks it before deciding whether a
        // position follows.
        m_BitBuffer.Write(m_AddModuleEffectData.m_UseImpactPosition);
        if (m_AddModuleEffectData.m_UseImpactPosition)
        {
            m_BitBuffer.WritePackedVector3(m_AddModuleEffectData.m_ImpactPosition, 100.0f, 19);
        }
        // Only the low 11 bits of the bot ID are sent; DeserializeAddModuleEffectData rebuilds the
        // rest.
        m_BitBuffer.WriteBits((uint)(int)m_AddModuleEffectData.m_BotID, 11);
        // All 32 bits of the module UID are kept, and the uint cast preserves negative values as
        // their bit pattern.
        m_BitBuffer.WriteBits((uint)m_AddModuleEffectData.m_ModuleUid, 32);
        m_BitBuffer.WritePackedUnsignedFloat(m_AddModuleEffectData.m_CriticalMultiplier, 100.0f, IK_ANGLE_BIT_PRECISION);
        m_BitBuffer.WritePackedUnsignedFloat(m_AddModuleEffectData.m_ChargeFactor, 255.0f, 8);
        // Seed 0 to 255, weapon index 0 to 3 and special index 0 to 1; larger values cannot come
        // back from these widths.
        m_BitBuffer.WriteBits((uint)m_AddModuleEffectData.m_RandomSeed, 8);
        m_BitBuffer.WriteBits((uint)m_AddModuleEffectData.m_WeaponIndex, 2);
        m_BitBuffer.WriteBits((uint)m_AddModuleEffectData.m_SpecialIndex, 1);
        m_BitBuffer.Write(m_AddModuleEffectData.m_SpecialAttack);
        // Null and empty lists both encode as a zero count, and the reader turns a zero count into
        // null, so an empty list arrives as null.
        if (m_AddModuleEffectData.m_AreaPositions != null && m_AddModuleEffectData.m_AreaPositions.Count > 0)
        {
            // The count has 11 bits, so at most 2047 positions can be sent and read back, each as
            // one packed vector.
            m_BitBuffer.WriteBits((uint)m_AddModuleEffectData.m_AreaPositions.Count, /* 2048, 11*/11);
            for (int i = 0; i < m_AddModuleEffectData.m_AreaPositions.Count; ++i)
            {
                m_BitBuffer.WritePackedVector3(m_AddModuleEffectData.m_AreaPositions[i], 100.0f, /* 19*/19);
            }
        }
        else
        {
            uint numberOfPositions = 0;
            m_BitBuffer.WriteBits(numberOfPositions, /* 2048, 11*/11);
        }
        // The bit buffer goes out as one byte array before the view ID, and the reader must take
        // them in that same order.
        stream.WriteBytes(m_BitBuffer.ByteArray());
        // Needs to be uncompressed, as they are used as list indexers and are not folded
        stream.WriteNetworkViewID(m_AddModuleEffectData.m_SourceNetworkViewID);
    }

    private static AddModuleEffectData m_AddModuleEffectData = new AddModuleEffectData();

    public static object DeserializeAddModuleEffectData(BitStream stream, params object[] codecOptions)
    {
        // Expects the byte array first; the view ID that follows it on the stream is read last.
        m_BitBuffer.CopyFrom(stream.ReadBytes());

        m_AddModuleEffectData.m_UseImpactPosition = m_BitBuffer.ReadBool();
        // When the flag is false, m_ImpactPosition is not assigned and keeps whatever value the
        // cached instance already held.
        if (m_AddModuleEffectData.m_UseImpactPosition)
        {
            m_AddModuleEffectData.m_ImpactPosition = m_BitBuffer.ReadPackedVector3(100.0f, 19);
        }
        // These are the 11 low bits the serializer wrote. Zero is left as zero.
        uint botIdSansHeader = m_BitBuffer.ReadBits(11);
        // If it's non-zero, set the allocation mask and game id class part.
        if (botIdSansHeader != 0)
        {
            // For a nonzero ID, the bits outside UidUtils.ValueMask() are taken from the fixed
            // constant and ORed in, restoring the part dropped when sending.
            botIdSansHeader |= 807403521u & ~WelreLia.UidUtils.ValueMask();
        }
        m_AddModuleEffectData.m_BotID = (WelreLia.Bot)botIdSansHeader;
        // The int cast gives back the 32-bit pattern written from the UID, including negative
        // values.
        m_AddModuleEffectData.m_ModuleUid = (int)m_BitBuffer.ReadBits(32);
        m_AddModuleEffectData.m_CriticalMultiplier = m_BitBuffer.ReadPackedUnsignedFloat(100.0f, IK_ANGLE_BIT_PRECISION);
        m_AddModuleEffectData.m_ChargeFactor = m_BitBuffer.ReadPackedUnsignedFloat(255.0f, 8);
        m_AddModuleEffectData.m_RandomSeed = (int)m_BitBuffer.ReadBits(8);
        m_AddModuleEffectData.m_WeaponIndex = (int)m_BitBuffer.ReadBits(2);
        m_AddModuleEffectData.m_SpecialIndex = (int)m_BitBuffer.ReadBits(1);
        m_AddModuleEffectData.m_SpecialAttack = m_BitBuffer.ReadBool();
        // Count read with the same 11-bit width it was written with, so 0 to 2047.
        uint areaPositions = m_BitBuffer.ReadBits(/* 2048, 11*/11);
        if (areaPositions > 0)
        {
            // A new list is allocated for each decode that has positions, so lists are not shared
            // between messages even though the outer object is.
            m_AddModuleEffectData.m_AreaPositions = new List<Vector3>();
            for (int i = 0; i < (int)areaPositions; ++i)
            {
                Vector3 position = m_BitBuffer.ReadPackedVector3(100.0f, /* 19 */ 19);
                m_AddModuleEffectData.m_AreaPositions.Add(position);
            }
        }
        else
        {
            m_AddModuleEffectData.m_AreaPositions = null;
        }
        // Needs to be uncompressed, as they are used as list indexers and are not folded
        m_AddModuleEffectData.m_SourceNetworkViewID = stream.ReadNetworkViewID();
        // Both the byte array and the trailing view ID have now been consumed from the stream.
        return m_AddModuleEffectData;
    }
}
