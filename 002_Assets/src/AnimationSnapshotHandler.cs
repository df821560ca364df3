/*
 * Smooths sudden pose changes for NPCs and robot-controlled players by taking snapshots of bone
 * transforms and blending away from them. Initialise sorts the owner's eligible bones into an
 * upper body group and a lower body group. Each group has two parallel SnapshotInfo sets: one
 * records the pose every update, and the other holds a frozen pose that is blended out. After a
 * caller raises a request with SetSnapshotFlags, the matching update method copies the last
 * recorded pose into the blending set. It then lerps the bones from that pose towards the animated
 * one over SNAPSHOT_DEFAULT_BLEND_TIME, and records the result. LateUpdate runs the upper body
 * step and then clears the flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimationSnapshotHandler : MonoBehaviour
{
    /// <summary>
    /// Bit flags combined by SetSnapshotFlags; full body sets both bits (1 | 2 = 3), so it starts
    /// both blends.
    /// </summary>
    public const int SNAPSHOT_LOWER_BODY_ONLY = 1;
    public const int SNAPSHOT_UPPER_BODY_ONLY = 2;
    public const int SNAPSHOT_FULL_BODY = 3;
    /// <summary>
    /// Seconds per blend; at 60 fps each Update adds about 0.0167 / 0.15 ≈ 0.11, so a blend ends
    /// after about nine frames.
    /// </summary>
    public const float SNAPSHOT_DEFAULT_BLEND_TIME = 0.15f;
    public enum SnapFlags { Lower = SNAPSHOT_LOWER_BODY_ONLY, Upper = SNAPSHOT_UPPER_BODY_ONLY }

    private PlayerControl m_PlayerControl;
    private bool m_IsNPC;

    private GameObject m_OwnerObject;
    private Transform m_RootBone;
    private Transform m_SpineBase;

    private int m_SnapshotFlags;
    /// <summary>
    /// The first two sets hold the frozen pose being faded out, and the Current sets hold the pose
    /// recorded after each update. Each pair must list the same bones in the same order, because
    /// StartBlend pairs them by index.
    /// </summary>
    private SnapshotInfo m_LowerBodySnapshotInfo = new SnapshotInfo();
    private SnapshotInfo m_UpperBodySnapshotInfo = new SnapshotInfo();
    private SnapshotInfo m_CurrentLowerBodySnapshotInfo = new SnapshotInfo();
    private SnapshotInfo m_CurrentUpperBodySnapshotInfo = new SnapshotInfo();

    [Serializable]
    public class TransformInfo
    {
        public Transform m_Transform;
        public Vector3 m_LocalPosition;
        public Quaternion m_LocalRotation;
        /// <summary>
        /// Only the root bone sets this, so only its position is stored and blended; other bones
        /// blend rotation only.
        /// </summary>
        public bool m_UsePosition;

        public TransformInfo(Transform _Transform)
        {
            m_Transform = _Transform;
            m_LocalPosition = _Transform.localPosition;
            m_LocalRotation = _Transform.localRotation;
            m_UsePosition = false;
        }

        /// <summary>
        /// Copies the stored pose but keeps the same Transform, so two sets can drive one bone
        /// through separate stored values.
        /// </summary>
        public TransformInfo(TransformInfo _TransformInfo)
        {
            m_Transform = _TransformInfo.m_Transform;
            m_LocalPosition = _TransformInfo.m_LocalPosition;
            m_LocalRotation = _TransformInfo.m_LocalRotation;
            m_UsePosition = _TransformInfo.m_UsePosition;
        }

        public bool UsePosition()
        {
            return m_UsePosition;
        }
    }

    [Serializable]
    public class SnapshotInfo
    {
        /// <summary>
        /// Blend progress: -1 means idle, and it runs from 0 to 1 while blending.
        /// </summary>
        private float m_SnapshotBlend;
        private float m_SnapshotBlendTime;
        private List<TransformInfo> m_SnapshotTransforms = new List<TransformInfo>();

        public SnapshotInfo()
        {
            Init();
        }

        public bool IsBlending()
        {
            return m_SnapshotBlend > 0.0f;
        }

        public void Init()
        {
            m_SnapshotTransforms.Clear();

            m_SnapshotBlend = m_SnapshotBlendTime = -1.0f;
        }

        public void AddTransformInfo(TransformInfo _TransformInfo)
        {
            m_SnapshotTransforms.Add(_TransformInfo);
        }

        public void Update()
        {
            if (m_SnapshotBlend < 0.0f)
            {
                return;
            }

            // Progress grows by the share of the blend time that passed this frame, so the first
            // weight applied is already above zero.
            m_SnapshotBlend += UnityEngine.Time.deltaTime / m_SnapshotBlendTime;

            // Once progress passes 1, the blend ends without touching the bones, so the animated
            // pose stands.
            if (m_SnapshotBlend > 1.0f)
            {
                m_SnapshotBlend = -1.0f;
                return;
            }

            for (var i = m_SnapshotTransforms.Count - 1; i >= 0 ; --i)
            {
                var TransformInfo = m_SnapshotTransforms[i];

                if (TransformInfo.UsePosition())
                {
                    // Weight 0 keeps the frozen pose and weight 1 keeps the animated one; at 0.5
                    // the bone sits halfway between them.
                    TransformInfo.m_Transform.localPosition = Vector3.Lerp(TransformInfo.m_LocalPosition, TransformInfo.m_Transform.localPosition, m_SnapshotBlend);
                }

                TransformInfo.m_Transform.localRotation = Quaternion.Lerp(TransformInfo.m_LocalRotation, TransformInfo.m_Transform.localRotation, m_SnapshotBlend);
            }
        }

        public void Snapshot()
        {
            for (var i = m_SnapshotTransforms.Count - 1; i >= 0; --i)
            {
                var transform_info = m_SnapshotTransforms[i];

                if (transform_info.UsePosition())
                {
                    transform_info.m_LocalPosition = transform_info.m_Transform.localPosition;
                }

                transform_info.m_LocalRotation = transform_info.m_Transform.localRotation;
            }
        }

        /// <summary>
        /// Restarts the blend even if one is running and takes the frozen pose from the source
        /// entry at the same index, so the source needs at least as many entries as this set.
        /// </summary>
        public void StartBlend(SnapshotInfo SourceSnapshotInfo, float BlendTime)
        {
            // IsBlending stays false until the next Update moves the progress above zero.
            m_SnapshotBlend = 0.0f;
            m_SnapshotBlendTime = BlendTime;

            for (var i = m_SnapshotTransforms.Count - 1; i >= 0; --i)
            {
                var TargetTransformInfo = m_SnapshotTransforms[i];
                var SourceTransformInfo = SourceSnapshotInfo.m_SnapshotTransforms[i];

                if (SourceTransformInfo.UsePosition())
                {
                    TargetTransformInfo.m_LocalPosition = SourceTransformInfo.m_LocalPosition;
                }

                TargetTransformInfo.m_LocalRotation = SourceTransformInfo.m_LocalRotation;
            }
        }
    }

    public void SetSnapshotFlags(int _Flags)
    {
        // Bits build up until LateUpdate clears them, so several calls in one frame combine.
        m_SnapshotFlags |= _Flags;
    }

    public bool IsLowerBodyBlending()
    {
        return m_LowerBodySnapshotInfo.IsBlending();
    }

    public bool IsUpperBodyBlending()
    {
        return m_UpperBodySnapshotInfo.IsBlending();
    }

    /// <summary>
    /// The owner decides which bone hierarchy is gathered, while NPC status and PlayerControl are
    /// looked up from this object's parents.
    /// </summary>
    public void Initialise(GameObject _OwnerObject)
    {
        m_OwnerObject = _OwnerObject;

        if (GameObjectExtensions.GetComponentInParents<NPCClient>(gameObject, true) != null)
        {
            m_IsNPC = true;
            m_PlayerControl = null;
        }
        else
        {
            m_IsNPC = false;
            m_PlayerControl = GameObjectExtensions.GetComponentInParents<PlayerControl>(gameObject, true);            
        }

        SetupSnapshotTransforms();
    }

    public void UpdateLowerBodySnapshotBlending()
    {
        // Snapshot blending is only applied to NPCs and robot players.
        if (m_IsNPC  ||  m_PlayerControl != null  &&  m_PlayerControl.IsRobot())
        {
            // Check for lower body snapshot
            if (m_SnapshotFlags != 0  &&  ((m_SnapshotFlags & SNAPSHOT_LOWER_BODY_ONLY) != 0))
            {
                // The pose recorded at the end of the previous update becomes the start of the new
                // blend.
                m_LowerBodySnapshotInfo.StartBlend(m_CurrentLowerBodySnapshotInfo, SNAPSHOT_DEFAULT_BLEND_TIME);
            }

            // Process our current snapshot stuff
            m_LowerBodySnapshotInfo.Update();
            // Recorded after blending, so a later blend starts from the pose actually shown rather
            // than the raw animation.
            m_CurrentLowerBodySnapshotInfo.Snapshot();
        }

        // Set the spinebase bone to compensate for the root bone rotation
        var RootBoneRotation = m_RootBone.localRotation;
        // Runs for every character, not only snapshotted ones, and needs both the root and spine
        // base bones found during setup.
        m_SpineBase.localRotation = Quaternion.Inverse(RootBoneRotation);
    }

    public void UpdateUpperBodySnapshotBlending()
    {
        // Snapshot blending is only applied to NPCs and robot players.
        if (m_IsNPC || m_PlayerControl != null && m_PlayerControl.IsRobot())
        {
            // Check for upper body snapshot
            if (m_SnapshotFlags != 0  &&  ((m_SnapshotFlags & SNAPSHOT_UPPER_BODY_ONLY) != 0))
            {
                m_UpperBodySnapshotInfo.StartBlend(m_CurrentUpperBodySnapshotInfo, SNAPSHOT_DEFAULT_BLEND_TIME);
            }

            // Process our current snapshot stuff
            m_UpperBodySnapshotInfo.Update();
            m_CurrentUpperBodySnapshotInfo.Snapshot();
        }
    }

    /// <summary>
    /// Only the upper body step runs here. UpdateLowerBodySnapshotBlending must be called by other
    /// code before this point in the frame, because the flags are cleared below.
    /// </summary>
    void LateUpdate()
    {
        UpdateUpperBodySnapshotBlending();

        m_SnapshotFlags = 0;
    }

    void SetupSnapshotTransforms()
    {
        m_LowerBodySnapshotInfo.Init();
        m_UpperBodySnapshotInfo.Init();

        // The true argument includes inactive children.
        var Transforms = m_OwnerObject.GetComponentsInChildren(typeof(Transform), true);

        foreach (Transform this_transform in Transforms)
        {
            if (this_transform.name.IsNullOrWhiteSpace())
            {
                continue;
            }
            
            if (SnapshotBones.CanSnapshotBone(this_transform.name))
            {
                var transform_info = new TransformInfo(this_transform);

                if (this_transform.name == "T_SH_ROOTJ")
                {
                    m_RootBone = this_transform;
                    transform_info.m_UsePosition = true;
                }
                else if (this_transform.name == "T_SH_spineBaseJ")
                {
                    m_SpineBase = this_transform;
                    // The spine base is kept out of both sets because its rotation is set directly
                    // in UpdateLowerBodySnapshotBlending.
                    continue;
                }

                // Each bone gets a separate copy for the Current set, so recording a pose never
                // changes the frozen pose being blended.
                var current_transform_info = new TransformInfo(transform_info);

                // Bones with an ancestor named after the spine base go to the upper body pair and
                // the rest go to the lower body pair, with both sets of a pair gaining entries in
                // the same order.
                if (GameObjectExtensions.FindParentTransformByName(this_transform.gameObject, "T_SH_spineBaseJ") != null)
                {
                    m_UpperBodySnapshotInfo.AddTransformInfo(transform_info);
                    m_CurrentUpperBodySnapshotInfo.AddTransformInfo(current_transform_info);
                }
                else
                {
                    m_LowerBodySnapshotInfo.AddTransformInfo(transform_info);
                    m_CurrentLowerBodySnapshotInfo.AddTransformInfo(current_transform_info);
                }
            }
        }
    }
}
