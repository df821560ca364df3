/*
 * Describes one animation as an asset: its clip, layer, playback speed, blend times, bone masks,
 * outgoing transitions and a bit set of behaviour flags, which the many small query methods each
 * test one bit of. GetLayer works out the layer to play on, and the additive flag overrides the
 * stored layer number. AnimTransitionInfo entries in m_Transitions point at further AnimationData
 * assets, and AnimationDataTable just gathers a list of them.
 */
using System;
using UnityEngine;

[System.Serializable]
public class AnimTransitionInfo
{
    public AnimationData m_AnimData;
    public float m_BlendTime;
    public float m_DestinationTime;
    public bool m_SameLayerOnly;

    /// <summary>
    /// A new transition has no target, blends over 0.2 seconds, starts the destination at time 0
    /// and stays on the same layer.
    /// </summary>
    public AnimTransitionInfo()
    {
        m_AnimData = null;
        m_BlendTime = 0.2f;
        m_DestinationTime = 0.0f;
        m_SameLayerOnly = true;
    }
}

[System.Serializable]
public class AnimationData : ScriptableObject
{
    /// <summary>
    /// Counts the names in AnimLayers, which is 6 here; because the layers run 0 to 5 without gaps,
    /// an array of this length has one slot for each layer value.
    /// </summary>
    public static int NUM_ANIMATION_LAYERS = System.Enum.GetNames( typeof( AnimLayers ) ).Length;

    [Serializable]
    public enum AnimLayers
    {
        FullBody = 0,
        RunWalkDepthBlend = 1,
        UpperBody = 2,
        AnimatedPanels = 3,
        TransformationPanels = 4,
        Additive = 5
    };

    public enum DepthBlendVars
    {
        /// <summary>
        /// None is -1 so it sits outside the 0-based range of the real variables.
        /// </summary>
        None = -1,
        ForwardRunSpeed = 0,
        BackwardRunSpeed = 1
    }

    /// <summary>
    /// Each flag is a distinct power of two so several can be combined in m_Flags; each query
    /// method below tests a single bit.
    /// </summary>
    [EnumDisplay(EnumDisplayMode.HideAndKeepOff)]
    public enum AnimFlags
    {
        AdditiveAnim = ( 1 << 0 ),
        AllowHitReacts = ( 1 << 1 ),
        DisableAiming = ( 1 << 2 ),
        IdleAnim = ( 1 << 3 ),
        MoveAnim = ( 1 << 4 ),
        AimAnim = ( 1 << 5 ),
        RecoilAnim = ( 1 << 6 ),
        DisableEquipmentAnims = ( 1 << 7 ),
        DisableUpperBodyRotations = ( 1 << 8 ),
        HandledByProxy = ( 1 << 9 ),
        MeleeAttackAnim = ( 1 << 10 ),
        GroundingDisabledTransformationAction = ( 1 << 11 ),
        OverrideWrapModeLooping = ( 1 << 12 ),
        OverrideWrapModeNonLooping = ( 1 << 13 ),
        OverrideWrapModeOnce = ( 1 << 14 ),
        SnapshotUpperBodyWithLowerBody = ( 1 << 15 ),
        SnapshotUpperBodyOnAnimStart = ( 1 << 16 ),
        SnapshotUpperBodyOnAnimEnd = ( 1 << 17 )
    } // make sure to update CharacterSystemConsistency if more flags are added

    public AnimationClip m_AnimClip;
    public string m_AnimName = string.Empty;

    public int m_Layer;

    /// <summary>
    /// A new asset starts with hit reactions allowed and every other flag clear.
    /// </summary>
    public AnimFlags m_Flags = AnimFlags.AllowHitReacts;

    public float m_PlaybackSpeed = 1.0f;
    public float m_DefaultBlendTime = 0.2f;
    public int m_AdditivePriority = 10;

    public string m_BoneMaskTag = string.Empty;
    public string[] m_BoneMasks;

    //if allow transform swap is true then depending on the bot's blend mode a different animation clip can be played
    public bool m_AllowMixingTransformChange = true;

    public float m_AimReblendTime = 0.75f;

    public AnimTransitionInfo[] m_Transitions;

    public DepthBlendVars m_DepthBlendVariable = DepthBlendVars.None;
    /// <summary>
    /// The animation paired with m_DepthBlendVariable; by default it is null while the variable is
    /// None.
    /// </summary>
    public AnimationData m_DepthBlendAnim = null;

    /// <summary>
    /// Returns Additive whenever the additive flag is set, whatever m_Layer holds; otherwise it
    /// casts m_Layer straight to the enum, so a stored 2 gives UpperBody.
    /// </summary>
    public AnimLayers GetLayer()
    {
        if( IsAdditiveAnim() )
            return AnimLayers.Additive;
        return (AnimLayers)m_Layer;
    }

    public bool IsAdditiveAnim()
    {
        // Masking and then comparing to the flag is true only when that bit is set; for example,
        // flags of AdditiveAnim and AllowHitReacts (value 3) pass this test and the hit-react test
        // but fail DisableAiming.
        return ( m_Flags & AnimFlags.AdditiveAnim ) == AnimFlags.AdditiveAnim;
    }

    public bool AllowHitReacts()
    {
        return ( m_Flags & AnimFlags.AllowHitReacts ) == AnimFlags.AllowHitReacts;
    }

    public bool DisableAiming()
    {
        return ( m_Flags & AnimFlags.DisableAiming ) == AnimFlags.DisableAiming;
    }

    public bool IsIdleAnim()
    {
        return ( m_Flags & AnimFlags.IdleAnim ) == AnimFlags.IdleAnim;
    }

    public bool IsMoveAnim()
    {
        return ( m_Flags & AnimFlags.MoveAnim ) == AnimFlags.MoveAnim;
    }

    public bool IsAimAnim()
    {
        return ( m_Flags & AnimFlags.AimAnim ) == AnimFlags.AimAnim;
    }

    public bool IsRecoilAnim()
    {
        return ( m_Flags & AnimFlags.RecoilAnim ) == AnimFlags.RecoilAnim;
    }

    public bool DisableEquipmentAnims()
    {
        return ( m_Flags & AnimFlags.DisableEquipmentAnims ) == AnimFlags.DisableEquipmentAnims;
    }

    public bool DisableUpperBodyRotations()
    {
        return ( m_Flags & AnimFlags.DisableUpperBodyRotations ) == AnimFlags.DisableUpperBodyRotations;
    }

    public bool HandledByProxy()
    {
        return ( m_Flags & AnimFlags.HandledByProxy ) == AnimFlags.HandledByProxy;
    }

    public bool IsMeleeAttackAnim()
    {
        return ( m_Flags & AnimFlags.MeleeAttackAnim ) == AnimFlags.MeleeAttackAnim;
    }

    public bool IsGroundingDisabledTransformationAction()
    {
        return ( m_Flags & AnimFlags.GroundingDisabledTransformationAction ) == AnimFlags.GroundingDisabledTransformationAction;
    }

    public bool OverrideWrapModeLooping()
    {
        return ( m_Flags & AnimFlags.OverrideWrapModeLooping ) == AnimFlags.OverrideWrapModeLooping;
    }

    public bool OverrideWrapModeNonLooping()
    {
        return ( m_Flags & AnimFlags.OverrideWrapModeNonLooping ) == AnimFlags.OverrideWrapModeNonLooping;
    }

    public bool OverrideWrapModeOnce()
    {
        return ( m_Flags & AnimFlags.OverrideWrapModeOnce ) == AnimFlags.OverrideWrapModeOnce;
    }

    public bool SnapshotUpperBodyWithLowerBody()
    {
        return ( m_Flags & AnimFlags.SnapshotUpperBodyWithLowerBody ) == AnimFlags.SnapshotUpperBodyWithLowerBody;
    }

    public bool SnapshotUpperBodyOnAnimStart()
    {
        return ( m_Flags & AnimFlags.SnapshotUpperBodyOnAnimStart ) == AnimFlags.SnapshotUpperBodyOnAnimStart;
    }

    public bool SnapshotUpperBodyOnAnimEnd()
    {
        return ( m_Flags & AnimFlags.SnapshotUpperBodyOnAnimEnd ) == AnimFlags.SnapshotUpperBodyOnAnimEnd;
    }

    public bool AllowMixingTransformChange()
    {
        return m_AllowMixingTransformChange;
    }
}

/// <summary>
/// A serialized list of animation assets with no behaviour of its own.
/// </summary>
[System.Serializable]
public class AnimationDataTable : ScriptableObject
{
    public AnimationData[] m_AnimationDataList;
}
