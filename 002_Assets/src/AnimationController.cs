/*
 * Drives Unity's legacy Animation component for one tagged owner object and tracks, for each
 * animation layer, which clip this controller is currently driving. Init finds the owner and
 * registers every AnimationData clip under a unique clip name, a control name and a byte index.
 * Play requests go through PlayAnim, ForcePlayAnim or PlayAnimFromIndex into SetAnim. SetAnim
 * works out the blend and start times, asks for pose snapshots, sets up depth blending or a plain
 * play or crossfade, and records the layer state in m_LayerAnims. For robots, LateUpdate then
 * adjusts upper-body masking, updates depth-blend weights and disables clips that have faded out,
 * while CanPlayAudioForClip filters animation audio events against the same layer state. Awake or
 * Init must run before any layer query, and Init must run before SetIsRobot so the snapshot
 * handler receives the owner object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using Logging;

public class AnimationController : MonoBehaviour
{
    /// <summary>
    /// State of one animation layer. A slot counts as active only while m_AnimIndex is not NO_ANIM;
    /// the clip and control names are left in place when the slot is released.
    /// </summary>
    [System.Serializable]
    public class LayerInfo
	{
		/// <summary>
		/// Index into m_AnimationDataList, or NO_ANIM when this controller is not driving the
		/// layer.
		/// </summary>
		public byte m_AnimIndex;
        /// <summary>
        /// Set by SetAnim to the index that was replaced, or to NO_ANIM when the same animation is
        /// requested again.
        /// </summary>
        public byte m_PreviousAnimIndex;
		public string m_ClipName; //animation windups/layers/delayed exhausted all contribute to this not being control name
		public string m_ControlName;
		[PrefabAssetStreamMe]
		public AnimationData m_AnimationData;

		/// <summary>
		/// Together with m_LastAnimRequestBlendTime, this defines the window Time.time &lt; request
		/// time + blend time, which SetAnim treats as "still blending in".
		/// </summary>
		public float m_LastAnimRequestTime;
		public float m_LastAnimRequestBlendTime;
		/// <summary>
		/// Bookkeeping for ValidateAudioEvent. A frame of -1 means no event has been accepted since
		/// the last request, so the spacing checks are skipped.
		/// </summary>
		public float m_LastAudioEventTime;
		public int m_LastAudioEventFrame;

        public LayerInfo()
		{
            m_PreviousAnimIndex = NO_ANIM;
			m_AnimIndex = NO_ANIM;
            m_ClipName = m_ControlName = null;
            m_AnimationData = null;
            m_LastAnimRequestTime = 0.0f;
            m_LastAnimRequestBlendTime = 0.0f;
            m_LastAudioEventTime = 0.0f;
            m_LastAudioEventFrame = -1;
        }

        /// <summary>
        /// Makes the previous index equal the current one, so comparing the two reads as no change.
        /// </summary>
        public void SyncPreviousAnimIndex()
        {
            m_PreviousAnimIndex = m_AnimIndex;
        }
	}

    /// <summary>
    /// Holds the clip names that are being faded to zero. Update disables each one once its weight
    /// reaches zero and then drops it. StopAnimOnLayer and zero-weight BlendAnimOnLayer calls add
    /// names. SetAnim removes a name when that clip is played again, so a clip that is fading back
    /// in is not disabled.
    /// </summary>
    public class AnimWeightBlender
    {
        private HashSet<string> m_BlendingAnims = new HashSet<string>();

        public AnimWeightBlender()
        {
        }

        public void AddAnim( string Anim )
        {
            if( m_BlendingAnims.Contains( Anim ) == false )
            {
                m_BlendingAnims.Add( Anim );
            }
        }

        public void RemoveAnim( string Anim )
        {
            if( m_BlendingAnims.Contains( Anim ) == true )
            {
                m_BlendingAnims.Remove( Anim );
            }
        }

        public bool IsAnimInList( string Anim )
        {
            return m_BlendingAnims.Contains( Anim );
        }

        /// <summary>
        /// Names are copied to an array and removals are collected in a second list, so the set is
        /// not changed while it is being read. A clip whose weight is still above zero stays in the
        /// set and is checked again next frame.
        /// </summary>
        public void Update( Animation Animation )
        {
            int listLength = m_BlendingAnims.Count;
            if( listLength == 0 )
                return;

            string[] animArray = m_BlendingAnims.ToArray();

            List<string> removeList = new List<string>();
            for( int i = 0; i < listLength; ++i )
            {
                if( Animation[ animArray[ i ] ].weight <= 0.0f )
                {
                    Animation[ animArray[ i ] ].enabled = false;
                    removeList.Add( animArray[ i ] );
                }
            }

            int removeLength = removeList.Count;
            for( int i = 0; i < removeLength; ++i )
            {
                m_BlendingAnims.Remove( removeList[ i ] );
            }
        }
    }

	/// <summary>
	/// A value bounded by a minimum and a maximum that drives depth blending. The object is
	/// registered by reference, so the owner updates m_CurrentValue directly and
	/// SetDepthBlendingValues reads it. For example, Init(2, 6) gives a range of 4.
	/// </summary>
	public class DepthBlendFloat
	{
		public float m_CurrentValue;
		public float m_MinValue;
		public float m_MaxValue;
		public float m_Range;

		public DepthBlendFloat(){}
		public void Init(float MinValue, float MaxValue)
		{
			m_CurrentValue = 0.0f;
			m_MinValue = MinValue;
			m_MaxValue = MaxValue;
			m_Range = MaxValue - MinValue;
		}
	}

	/// <summary>
	/// When set, SetAnim starts the new clip at the normalized time of the clip it replaces, and
	/// move animations get a zero blend time.
	/// </summary>
	private bool m_MatchFrame = false;
	/// <summary>
	/// Only suppresses the "Missing anim" info log in PlayAnim and ForcePlayAnim.
	/// </summary>
	private bool m_IsWeapon = false;
	/// <summary>
	/// LateUpdate does nothing unless this is set, so for non-robots the weight blender never
	/// disables faded clips.
	/// </summary>
	private bool m_IsRobot = false;
    /// <summary>
    /// Sentinel for "no animation". Indices handed out by AddAnim are bytes, so every valid index
    /// must stay below this value.
    /// </summary>
    public const byte NO_ANIM = 255;
	/// <summary>
	/// Stays null unless SetIsRobot(true) is called. Snapshot and SetAnim check for null, but
	/// IsUpperBodySnapshotBlending and LateUpdate use it directly.
	/// </summary>
	private AnimationSnapshotHandler m_AnimationSnapshotHandler = null;

    private Animation m_Animation;
    private GameObject m_OwnerObject;

    private byte m_NumAnims;

    public string m_ObjectTag;

    [PrefabAssetStreamMe]
    public AnimationData[] m_AnimationList;
    [PrefabAssetStreamMe]
    public AnimationDataTable[] m_AnimationTables;

	public AnimationController(){}

	public void SetMatchFrame(bool a) { m_MatchFrame = a; }
	/// <summary>
	/// Each call with true adds a new handler component. The handler receives m_OwnerObject as it
	/// is at that moment.
	/// </summary>
	public void SetIsRobot(bool a)
	{
		m_IsRobot = a;
		if(m_IsRobot)
		{
			m_AnimationSnapshotHandler = gameObject.AddComponent<AnimationSnapshotHandler>();
			m_AnimationSnapshotHandler.Initialise(m_OwnerObject);
		}
	}

    /// <summary>
    /// Position in this list equals the index stored in m_AnimIndexRemap, because AddAnim appends
    /// to the list and records m_NumAnims in the same step.
    /// </summary>
    private List<AnimationData> m_AnimationDataList;

    /// <summary>
    /// Control name mapped to the names of the transforms currently added as mixing transforms. The
    /// bool value is always true. Entries are keyed by transform name, so two bones with the same
    /// name count as one.
    /// </summary>
    private Dictionary<string, Dictionary<string, bool>> m_MixingTransforms = new Dictionary<string, Dictionary<string, bool>>();

    private Dictionary<string, byte> m_AnimIndexRemap = new Dictionary<string, byte>();

    /// <summary>
    /// These two maps are inverses of each other. Clip names are unique because AddAnim duplicates
    /// any clip whose name is already taken.
    /// </summary>
    private Dictionary<string, string> m_ControlNameToClipName = new Dictionary<string, string>();
    private Dictionary<string, string> m_ClipNameToControlName = new Dictionary<string, string>();

	/// <summary>
	/// One entry per layer, indexed by casting AnimationData.AnimLayers to int. Entries are created
	/// by SetupLayerInfoArray.
	/// </summary>
	private LayerInfo[] m_LayerAnims = new LayerInfo[AnimationData.NUM_ANIMATION_LAYERS];

    private AnimWeightBlender m_AnimWeightBlender = new AnimWeightBlender();

    /// <summary>
    /// While this is null, HandleFullBodyUpperBodyState does nothing.
    /// </summary>
    private Transform m_UpperBodyAnimRootBone = null;

	public Dictionary<AnimationData.DepthBlendVars, DepthBlendFloat> m_DepthBlendVars = new Dictionary<AnimationData.DepthBlendVars, DepthBlendFloat>();
	/// <summary>
	/// The first registration for a key wins. A later one is logged and ignored.
	/// </summary>
	public void RegisterDepthBlendVar(AnimationData.DepthBlendVars a, DepthBlendFloat b)
	{
		if(m_DepthBlendVars.ContainsKey(a))
		{
			Logger.Error( GameLog.PLAYER, "RegisterDepthBlendVar() - Already registered " + a.ToString() + "." );
			return;
		}

		m_DepthBlendVars.Add(a, b);
	}

    public void SetUpperBodyAnimRootBone( Transform Bone )
    {
        m_UpperBodyAnimRootBone = Bone;
    }

    /// <summary>
    /// Registers one AnimationData. A control name that is already registered is skipped, so the
    /// first entry in list order wins. The clip is added under its (possibly duplicated) clip name
    /// at zero weight on its data's layer. The name maps are filled before the bone-mask loops
    /// because AddMixingTransform looks up the clip through GetClipName.
    /// </summary>
    private void AddAnim(AnimationData AZ, string ErrorPrefixStr)
    {
		if(AZ == null)
		{
			Logger.Error( GameLog.PLAYER, ErrorPrefixStr + "AnimationData was null!" );
			return;
		}

		AnimationClip AnimClip = AZ.m_AnimClip;
		if(AnimClip == null)
		{
			Logger.Error( GameLog.PLAYER, ErrorPrefixStr + "AnimClip in " + AZ.name + " was null!" );
			return;
		}

		string AnimName = AZ.m_AnimName;
		if(m_ControlNameToClipName.ContainsKey(AnimName))
			return;

		//If the clips have the same names, they will be combiner. So dup them.
		if(m_ClipNameToControlName.ContainsKey(AnimClip.name))
		{
			AnimClip = AnimationClipManager.GetDuplicateAnimationClip(AnimClip, AnimName);
		}

		m_ClipNameToControlName.Add(AnimClip.name, AnimName);
		m_ControlNameToClipName.Add(AnimName, AnimClip.name);
		m_Animation.AddClip(AnimClip, AnimClip.name);
		m_Animation[AnimClip.name].layer = (int)AZ.GetLayer();
		m_Animation[AnimClip.name].weight = 0.0f;
		m_Animation[AnimClip.name].blendMode = AZ.IsAdditiveAnim() ? AnimationBlendMode.Additive : AnimationBlendMode.Blend;

		// The data overrides are checked in this order: looping, then non-looping (ClampForever),
		// then once. With no override, a clip's own Loop or Once mode is kept and any other mode
		// becomes ClampForever.
		if(AZ.OverrideWrapModeLooping())
		{
			m_Animation[AnimClip.name].wrapMode = WrapMode.Loop;
		}
		else if(AZ.OverrideWrapModeNonLooping())
		{
			m_Animation[AnimClip.name].wrapMode = WrapMode.ClampForever;
		}
		else if(AZ.OverrideWrapModeOnce())
		{
			m_Animation[AnimClip.name].wrapMode = WrapMode.Once;
		}
		else
		{
			if(m_Animation[AnimClip.name].wrapMode != WrapMode.Loop && m_Animation[AnimClip.name].wrapMode != WrapMode.Once)
			{
				m_Animation[AnimClip.name].wrapMode = WrapMode.ClampForever;
			}
		}

        // Named bones that cannot be found under the owner are skipped without a log.
        foreach (string boneName in AZ.m_BoneMasks)
        {
            GameObject bone = GameObjectExtensions.FindChildGameObjectByName(m_OwnerObject, boneName, true);
            if (bone)
            {
                AddMixingTransform(AnimName, bone.transform);
            }
        }

        // "None" and an empty tag both mean no tag mask. Every transform under the owner with the
        // tag is added, inactive ones included, and a "RobotPanel" mask also matches transforms
        // tagged "AnimatedPanel".
        if (AZ.m_BoneMaskTag != "None" && AZ.m_BoneMaskTag != string.Empty)
        {
            bool foundBone = false;
            Component[] compArray = m_OwnerObject.GetComponentsInChildren(typeof(Transform), true);
            foreach (Transform comp in compArray)
            {
                if (comp.gameObject.tag == AZ.m_BoneMaskTag || (comp.gameObject.tag == "AnimatedPanel" && AZ.m_BoneMaskTag == "RobotPanel"))
                {
                    AddMixingTransform(AnimName, comp);
                    foundBone = true;
                }
            }
            if (!foundBone)
            {
                Logger.Error( GameLog.PLAYER, ErrorPrefixStr + " Trying to add mixing transforms for " + AZ.name + " but found no bones with tag of " + AZ.m_BoneMaskTag );
            }
        }

        m_AnimationDataList.Add(AZ);
        if (m_AnimIndexRemap.ContainsKey(AnimName))
        {
            Logger.Error( GameLog.PLAYER, "Unable to add originalAnimName: " + AnimClip.name.ToString() + " m_NumAnims: " + m_NumAnims.ToString());
        }
        m_AnimIndexRemap.Add(AnimName, m_NumAnims);
        m_NumAnims++;
    }

	public void Awake()
	{
		// The layer array must exist before InvalidateAnims writes into it.
		SetupLayerInfoArray();

		InvalidateAnims();
	}

	/// <summary>
	/// Only fills empty slots, so calling it again keeps existing layer state.
	/// </summary>
	public void SetupLayerInfoArray()
	{
		for(int a = 0; a < AnimationData.NUM_ANIMATION_LAYERS; ++a)
		{
			if(m_LayerAnims[a] == null)
			{
				m_LayerAnims[a] = new LayerInfo();
			}
		}
	}

	/// <summary>
	/// Only clears the indices. Clips keep playing, and the stored clip names remain for SetAnim's
	/// match-frame read.
	/// </summary>
	public void InvalidateAnims()
	{
		for(int a = 0; a < AnimationData.NUM_ANIMATION_LAYERS; ++a)
		{
			m_LayerAnims[a].m_AnimIndex = NO_ANIM;
		}
	}

	/// <summary>
	/// Looks for the owner by tag under go, then inside a PlayerInstancer's instance. If neither
	/// search finds it, the method returns after logging, with no Animation component and no anims
	/// registered. Plain AnimationData entries are added before table entries, so for a duplicated
	/// control name the plain list wins.
	/// </summary>
	public void Init( GameObject go, bool IsWeapon = false)
    {
		m_IsWeapon = IsWeapon;

		SetupLayerInfoArray();

        m_NumAnims = 0;
		m_AnimationDataList = new List<AnimationData>();

        m_OwnerObject = GameObjectExtensions.FindChildGameObjectByTag( go, m_ObjectTag, true);
		if(m_OwnerObject == null)
		{
			PlayerInstancer instancer = go.GetComponentInChildren<PlayerInstancer>();
			if(instancer)
			{
				GameObject geo = instancer.GetInstance();
				if(geo)
				{
					m_OwnerObject = GameObjectExtensions.FindChildGameObjectByTag(geo, m_ObjectTag, true);
				}
			}
		}

		if(m_OwnerObject == null)
		{
			Logger.Error( GameLog.PLAYER, "Can't find owner object with tag of " + m_ObjectTag );
			return;
		}

		m_Animation = m_OwnerObject.GetComponent<Animation>();
		if(m_Animation == null)
		{
			m_Animation = m_OwnerObject.AddComponent<Animation>();
		}
		// AlwaysAnimate keeps the clips evaluating even when the renderers are not visible.
		m_Animation.cullingType = AnimationCullingType.AlwaysAnimate;

		// An event handler component is added on every call and linked back to this controller.
		AnimationEventHandler eventHandler = m_OwnerObject.AddComponent<AnimationEventHandler>();
		if(eventHandler)
		{
			eventHandler.Init(this);
		}

		InvalidateAnims();

        foreach (AnimationData AZ in m_AnimationList)
        {
            AddAnim(AZ, "AnimationController.AddAnim() failed processing anim list for " + m_OwnerObject.name + ". ");
        }

        foreach (AnimationDataTable AZTable in m_AnimationTables)
        {
            foreach (AnimationData AZ in AZTable.m_AnimationDataList)
            {
                AddAnim(AZ, "AnimationController.AddAnim() failed processing anim table " + AZTable.name + " for " + m_OwnerObject.name + ". ");
            }
        }
    }

	private void LateUpdate()
	{
		if(m_OwnerObject == null || !m_IsRobot)
			return;

		if(!m_OwnerObject.activeInHierarchy)
			return;

		m_AnimationSnapshotHandler.UpdateLowerBodySnapshotBlending();

		//Process weird full to upper body transitions after current anim has blended.
		HandleFullBodyUpperBodyState();

		//Depth blending. Set value to be used next frame
		UpdateDepthBlending();

		//Don't update the weighting until we're sure we haven't used whatever weights are left.
		m_AnimWeightBlender.Update( m_Animation );
	}

	public bool IsUpperBodySnapshotBlending()
	{
		return m_AnimationSnapshotHandler.IsUpperBodyBlending();
	}

	/// <summary>
	/// Uses the dictionary indexer, so an unknown name throws KeyNotFoundException. Every public
	/// method that goes through GetClipName or GetControlName inherits this.
	/// </summary>
	public string GetControlName(string clipName)
    {
        return m_ClipNameToControlName[clipName];
    }

	public string GetClipName(string controlName)
    {
        return m_ControlNameToClipName[controlName];
    }

    /// <summary>
    /// Poses the owner at time 0 of the clip without changing the AnimationState.
    /// </summary>
    public void SampleAnimation( string AnimName )
    {
        m_OwnerObject.SampleAnimation(m_Animation[GetClipName(AnimName)].clip, 0.0f);
    }

    /// <summary>
    /// Looping clips never count as finished. Other clips count as finished once they pass 0.99
    /// normalized time. An inactive layer returns false.
    /// </summary>
    public bool IsAnimFinishedOnLayer( int Layer )
    {
		if(m_LayerAnims[Layer].m_AnimIndex != NO_ANIM && m_Animation[m_LayerAnims[Layer].m_ClipName].wrapMode != WrapMode.Loop && m_Animation[m_LayerAnims[Layer].m_ClipName].normalizedTime > 0.99f )
		{
			return true;
		}
		return false;
    }

	/// <summary>
	/// Also returns true for a clip that is not playing at all, for example one that was never
	/// started.
	/// </summary>
	public bool IsAnimFinished(string AnimName)
	{
		if(m_Animation[GetClipName(AnimName)].normalizedTime > 0.99f || !m_Animation.IsPlaying(GetClipName(AnimName)))
		{
			return true;
		}
		return false;
	}

    public bool IsAnimPlaying( string AnimName )
    {
        return m_Animation.IsPlaying(GetClipName(AnimName));
    }

	public byte GetAnimIndexPlayingOnLayer( int Layer )
	{
		return m_LayerAnims[Layer].m_AnimIndex;
	}

    /// <summary>
    /// Returns "None" and false while the layer is inactive.
    /// </summary>
    public bool GetAnimPlayingOnLayer( int Layer, out string ControlName )
    {
        if (m_LayerAnims[Layer].m_AnimIndex != NO_ANIM)
        {
            ControlName = m_LayerAnims[Layer].m_ControlName;
            return true;
        }
        ControlName = "None";
        return false;
    }

    /// <summary>
    /// Drops the clip's weight to zero at once and freezes it with speed 0. It is then handed to
    /// the weight blender, so LateUpdate disables it. The layer is released, but the clip name
    /// stays.
    /// </summary>
    public void StopAnimOnLayer( int Layer )
    {
        if (m_LayerAnims[Layer].m_AnimIndex != NO_ANIM)
        {
            string clipName = m_LayerAnims[Layer].m_ClipName;
            m_Animation.Blend(clipName, 0.0f, 0.0f);
			m_AnimWeightBlender.AddAnim( clipName );
			m_Animation[clipName].speed = 0.0f;

            m_LayerAnims[Layer].m_AnimIndex = NO_ANIM;
        }
    }

    public void StopAnimOnLayers(int[] LayerList)
    { 
        foreach (int Layer in LayerList)
        {
            StopAnimOnLayer(Layer);
        }
    }

	/// <summary>
	/// With cachedAccess true, Time is normalized (0 to 1 per cycle); otherwise it is in seconds.
	/// Pose forces full weight and samples immediately. An unpaused clip gets speed 1, not its
	/// data's m_PlaybackSpeed.
	/// </summary>
	public void SetAnimTimeOnLayer( int Layer, float Time, bool Pose, bool Pause = false, bool cachedAccess = true )
	{
		if( m_LayerAnims[ Layer ].m_AnimIndex != NO_ANIM )
		{
			string clipName = m_LayerAnims[ Layer ].m_ClipName;
			m_Animation[ clipName ].speed = Pause ? 0.0f : 1.0f;
			if(cachedAccess)
			{
				m_Animation[ clipName ].normalizedTime = Time;
			}
			else
			{
				m_Animation[ clipName ].time = Time;
			}

			if( Pose )
			{
				m_Animation[ clipName ].weight = 1.0f;
				m_Animation.Sample();
			}
		}
	}

	/// <summary>
	/// Same normalized-versus-seconds rule as SetAnimTimeOnLayer, but the target is found by
	/// control name.
	/// </summary>
	public void SetAnimTime( string AnimName, float Time, bool cachedAccess = true )
	{
		if(cachedAccess)
		{
			m_Animation[ GetClipName(AnimName) ].normalizedTime = Time;
		}
		else
		{
			m_Animation[ GetClipName(AnimName) ].time = Time;
		}
	}

    public float GetAnimTime( string AnimName, bool cachedAccess = true )
    {
		if(cachedAccess)
		{
			return m_Animation[ GetClipName(AnimName) ].normalizedTime;
		}
		return m_Animation[ GetClipName(AnimName) ].time;
    }	

	/// <summary>
	/// Takes a clip name directly, skipping the control-name lookup.
	/// </summary>
	public void SetAnimClipTime( string ClipName, float Time, bool cachedAccess = true )
	{
		if(cachedAccess)
		{
			m_Animation[ ClipName ].normalizedTime = Time;
		}
		else
		{
			m_Animation[ ClipName ].time = Time;
		}
	}

    public float GetAnimClipTime( string ClipName, bool cachedAccess = true )
    {
		if(cachedAccess)
		{
			return m_Animation[ ClipName ].normalizedTime;
		}
		return m_Animation[ ClipName ].time;
    }

	public void SetAnimWeightOnLayer( int Layer, float Weight )
    {
        if (m_LayerAnims[Layer].m_AnimIndex != NO_ANIM)
        {
            string clipName = m_LayerAnims[Layer].m_ClipName;
            m_Animation[clipName].weight = Weight;
        }
    }

    /// <summary>
    /// Returns the weight that was just assigned.
    /// </summary>
    public float SetAnimWeight( string controlName, float Weight )
    {
        return m_Animation[GetClipName( controlName )].weight = Weight;
    }

	/// <summary>
	/// Returns -1 while the layer is inactive.
	/// </summary>
	public float GetAnimTimeOnLayer( int Layer, bool cachedAccess = true )
    {
        if(m_LayerAnims[Layer].m_AnimIndex != NO_ANIM)
        {
            string clipName = m_LayerAnims[Layer].m_ClipName;
			if(cachedAccess)
				return m_Animation[clipName].normalizedTime;
			return m_Animation[ clipName ].time;
        }
        return -1.0f;
    }

    /// <summary>
    /// Current time in seconds multiplied by the clip's frame rate. For example, 0.5 s at 30 fps
    /// gives 15. Returns -1 while the layer is inactive.
    /// </summary>
    public float GetAnimFrameOnLayer(int Layer)
    {
        if (m_LayerAnims[Layer].m_AnimIndex != NO_ANIM)
        {
            string clipName = m_LayerAnims[Layer].m_ClipName;
            return (m_Animation[clipName].time * m_Animation[clipName].clip.frameRate);
        }
        return -1.0f;
    }

    public float GetAnimWeightOnLayer(int Layer)
    {
        if (m_LayerAnims[Layer].m_AnimIndex != NO_ANIM)
        {
            string clipName = m_LayerAnims[Layer].m_ClipName;
            return m_Animation[clipName].weight;
        }
        return -1.0f;
    }

    public void SetAnimSpeed( string AnimName, float Speed )
    {
        m_Animation[GetClipName( AnimName )].speed = Speed;
    }

	/// <summary>
	/// Returns 0 for an inactive layer, unlike the -1 returned by the other layer getters.
	/// </summary>
	public float GetAnimSpeedOnLayer( int Layer)
	{
		if(m_LayerAnims[Layer].m_AnimIndex != NO_ANIM)
		{
			string clipName = m_LayerAnims[Layer].m_ClipName;
			return m_Animation[clipName].speed;
		}
		return 0.0f;
	}

	public void SetAnimSpeedOnLayer( int Layer, float Speed )
	{
		if(m_LayerAnims[Layer].m_AnimIndex != NO_ANIM)
		{
			string clipName = m_LayerAnims[Layer].m_ClipName;
			m_Animation[clipName].speed = Speed;
		}
	}

    public bool IsMixingTransformPresent( string controlName, Transform Transform )
    {
        if (m_MixingTransforms.ContainsKey(controlName))
        {
            return m_MixingTransforms[controlName].ContainsKey(Transform.name);
        }
        return false;
    }

    /// <summary>
    /// A transform name already recorded for this control returns early, before any snapshot.
    /// Otherwise the snapshot is requested before the mask changes. In Unity, once a state has any
    /// mixing transform, only those subtrees are animated by it; recursive includes the children.
    /// </summary>
    public void AddMixingTransform( string controlName, Transform Transform, int SnapFlags=0, bool recursive=true )
    {
        bool clipExists = m_MixingTransforms.ContainsKey(controlName);
        if (clipExists && m_MixingTransforms[controlName].ContainsKey(Transform.name))
        {
            return;
        }

        if (clipExists == false)
        {
            m_MixingTransforms.Add(controlName, new Dictionary<string, bool>());
        }

        m_MixingTransforms[controlName].Add(Transform.name, true);

        if (SnapFlags != 0)
        {
            Snapshot(SnapFlags);
        }

        m_Animation[GetClipName(controlName)].AddMixingTransform(Transform, recursive);
    }

    /// <summary>
    /// The inner map is dropped when it becomes empty. In Unity, a state with no mixing transforms
    /// animates the whole hierarchy again.
    /// </summary>
    public void ClearMixingTransform( string controlName, Transform Transform, int SnapFlags=0)
    {
        if (m_MixingTransforms.ContainsKey(controlName) && m_MixingTransforms[controlName].ContainsKey(Transform.name))
        {
            m_MixingTransforms[controlName].Remove(Transform.name);
            if (m_MixingTransforms[controlName].Count == 0)
            {
				m_MixingTransforms.Remove(controlName);
            }

            if (SnapFlags != 0)
            {
                Snapshot(SnapFlags);
            }

            m_Animation[GetClipName(controlName)].RemoveMixingTransform(Transform);

        }
    }

	/// <summary>
	/// Only NO_ANIM is handled; any other index is used directly on the list.
	/// </summary>
	public AnimationData GetAnimationDataFromIndex( byte a)
	{
		if(a==NO_ANIM)
			return null;
		return m_AnimationDataList[a];
	}

    public AnimationData GetAnimationData(string controlName)
    {
        if( m_AnimIndexRemap.ContainsKey(controlName) == false )
        {
            return null;
        }
        return m_AnimationDataList[m_AnimIndexRemap[controlName]];
    }

	public LayerInfo GetAnimationLayerInfo(int Layer)
	{
		if(m_LayerAnims[Layer].m_AnimIndex != NO_ANIM)
		{
			return m_LayerAnims[Layer];
		}
		return null;
	}

	public AnimationData GetAnimationDataOnLayer(int Layer)
	{
		if(m_LayerAnims[Layer].m_AnimIndex != NO_ANIM)
		{
			return m_LayerAnims[Layer].m_AnimationData;
		}
		return null;
	}

    /// <summary>
    /// Returns 0 for an unknown control name. Otherwise returns the clip length in seconds.
    /// </summary>
    public float GetAnimationLength(string controlName)
    {
        if( m_AnimIndexRemap.ContainsKey(controlName) == false )
        {
            return 0;
        }
        return m_AnimationDataList[m_AnimIndexRemap[controlName]].m_AnimClip.length;
    }

    /// <summary>
    /// Unlike PlayAnim, this goes through SetAnim even when the same animation is already on its
    /// layer, so it restarts. Returns the layer, or -1 for an unknown name.
    /// </summary>
    public int ForcePlayAnim( string controlName, float BlendTime = -1.0f )
    {
        if(m_AnimIndexRemap.ContainsKey(controlName) == false)
        {
            if(!m_IsWeapon)
			{
				Logger.Info( GameLog.PLAYER, "Missing anim " + controlName );
			}
			return -1;
        }

        byte animIndex = m_AnimIndexRemap[controlName];
		int layer = (int)m_AnimationDataList[animIndex].GetLayer();

		if(layer == (int)AnimationData.AnimLayers.UpperBody)
			HandleFullBodyUpperBodyState(true, controlName);

        m_Animation[GetClipName(controlName)].time = 0.0f;
        return SetAnim(GetClipName(controlName), animIndex, layer, BlendTime);
    }

	/// <summary>
	/// NO_ANIM stops whatever is on Layer: the upper body fades out over 0.3 s, and other layers
	/// stop at once. Otherwise, the animation plays on its own data's layer. Layer is only used for
	/// the stop case and the recoil comparison.
	/// </summary>
	public void PlayAnimFromIndex( byte a, int Layer, float BlendTime )
	{
		if(a == NO_ANIM)
		{
			if(m_LayerAnims[Layer].m_AnimIndex != NO_ANIM)
			{
				if(Layer == (int)AnimationData.AnimLayers.UpperBody)
					BlendAnimOnLayer( Layer, 0.0f, 300.0f/1000.0f, true);
				else
					StopAnimOnLayer(Layer);
			}
			return;
		}

		AnimationData animData = m_AnimationDataList[a];

		// A recoil animation that is already on this layer and not looping is restarted only after
		// it passes 1.25 normalized time. Any other request goes through PlayAnim, which leaves a
		// running copy alone.
		if(animData.IsRecoilAnim() && m_LayerAnims[Layer].m_AnimIndex == a
		   && animData.m_AnimClip.wrapMode != WrapMode.Loop
		   && m_Animation[m_LayerAnims[Layer].m_ClipName].normalizedTime > 1.25f) // If an exhausted signal came through, only repeat it if the signal has settled and the animation has really ended. (don't repeatedly exhausted signals on the same frame.)
		{
			ForcePlayAnim( animData.m_AnimName, BlendTime );
		}
		else
		{
			PlayAnim( animData.m_AnimName, BlendTime );
		}
	}

    /// <summary>
    /// Returns -1 for an unknown name. Otherwise it returns the animation's layer, including when
    /// nothing changes because the animation is already playing there.
    /// </summary>
    public int PlayAnim( string controlName, float BlendTime = -1.0f )
    {
        if(m_AnimIndexRemap.ContainsKey(controlName) == false)
        {
			if(!m_IsWeapon)
			{
				Logger.Info( GameLog.PLAYER, "Missing anim " + controlName );
			}
			return -1;
        }

        byte animIndex = m_AnimIndexRemap[controlName];
        int layer = (int)m_AnimationDataList[animIndex].GetLayer();

		if(layer == (int)AnimationData.AnimLayers.UpperBody)
			HandleFullBodyUpperBodyState(true, controlName);

        if (m_LayerAnims[layer].m_AnimIndex != animIndex)
        {
            // On the TransformationPanels layer, a new animation with a lower m_AdditivePriority
            // cannot replace a current one whose weight is above zero. The request is refused, but
            // the layer is still returned.
            if (layer == (int)AnimationData.AnimLayers.TransformationPanels && m_LayerAnims[layer].m_AnimIndex != NO_ANIM)
            {
                AnimationData animData = m_LayerAnims[layer].m_AnimationData;
                if (m_Animation[GetClipName(animData.m_AnimName)].weight > 0)
                {
                    if (m_AnimationDataList[animIndex].m_AdditivePriority < animData.m_AdditivePriority)
                    {
                        return layer;
                    }
                }
            }

			return SetAnim( GetClipName(controlName), animIndex, layer, BlendTime );
        }
        
        return layer;
    }

	/// <summary>
	/// Makes animIndex the animation on layer. The order of steps is: resolve the blend time, pick
	/// a start time, request snapshots, record request and audio timing, then either hand over to
	/// depth blending or play or crossfade normally, and finally set the clip time. Returns layer.
	/// </summary>
	private int SetAnim( string animName, byte animIndex, int layer, float blendTime)
	{
		// A clip that is fading out and is requested again is removed here, so LateUpdate does not
		// disable it while it fades back in.
		m_AnimWeightBlender.RemoveAnim( animName );

		// A negative blendTime means the data's default. CheckTransitions may still replace the
		// value below.
		if( m_MatchFrame && m_AnimationDataList[ animIndex ].IsMoveAnim() )
		{
			blendTime = 0.0f;
		}
		else if( blendTime < 0.0f )
		{
			blendTime = m_AnimationDataList[animIndex].m_DefaultBlendTime;
		}

		float AnimClipStartTime;
		if(m_MatchFrame)
		{
			// Reads the clip now on this layer before it is replaced. If the layer has no clip
			// yet, its clip name is still null and the clip starts at 0.
			AnimClipStartTime = m_LayerAnims[layer].m_ClipName != null ? m_Animation[m_LayerAnims[layer].m_ClipName].normalizedTime : 0.0f;
		}
		else
		{
			// In this branch the start time is in seconds, whereas the match-frame branch above
			// holds a normalized time.
			AnimClipStartTime = CheckTransitions( animIndex, layer, ref blendTime );
		}

		if(m_AnimationSnapshotHandler != null)
		{
			int snapflags = 0;
			// For FullBody, any half of the body whose snapshot is still blending is snapshotted
			// again.
			if(layer == (int)AnimationData.AnimLayers.FullBody)
			{
				if(m_AnimationSnapshotHandler.IsUpperBodyBlending())
				{
					snapflags |= (int)AnimationSnapshotHandler.SnapFlags.Upper;
				}
				if(m_AnimationSnapshotHandler.IsLowerBodyBlending())
				{
					snapflags |= (int)AnimationSnapshotHandler.SnapFlags.Lower;
				}
			}
			else if(layer == (int)AnimationData.AnimLayers.UpperBody)
			{
				if(m_AnimationSnapshotHandler.IsUpperBodyBlending())
				{
					snapflags |= (int)AnimationSnapshotHandler.SnapFlags.Upper;
				}
			}

			if(layer == (int)AnimationData.AnimLayers.UpperBody)
			{
				if(m_AnimationDataList[animIndex].SnapshotUpperBodyOnAnimStart() ||
					m_LayerAnims[layer].m_AnimationData != null && m_LayerAnims[layer].m_AnimationData.SnapshotUpperBodyOnAnimEnd())
				{
					snapflags |= (int)AnimationSnapshotHandler.SnapFlags.Upper;
				}
			}

			// Switching between an upper-body animation that allows mixing transform changes and
			// one that does not also snapshots the lower body.
			if(layer == (int)AnimationData.AnimLayers.UpperBody
			   && m_LayerAnims[layer].m_AnimIndex != NO_ANIM
			   && m_AnimationDataList[animIndex].AllowMixingTransformChange() != m_LayerAnims[layer].m_AnimationData.AllowMixingTransformChange() )
			{
				snapflags |= (int)AnimationSnapshotHandler.SnapFlags.Lower;
			}

			//Steal snaps that will happen on the other layer.
			if(layer == (int)AnimationData.AnimLayers.FullBody || layer == (int)AnimationData.AnimLayers.UpperBody)
			{
				// A request that arrives before the previous request on this layer has finished
				// blending snapshots the pose that blend has reached. For FullBody, the upper half
				// is included only when no visible upper-body animation owns it.
				if(m_LayerAnims[layer].m_AnimIndex != NO_ANIM && Time.time < m_LayerAnims[layer].m_LastAnimRequestTime+m_LayerAnims[layer].m_LastAnimRequestBlendTime)
				{
					if(layer == (int)AnimationData.AnimLayers.UpperBody)
					{
						snapflags |= (int)AnimationSnapshotHandler.SnapFlags.Upper;
					}
					else
					{
						if(m_LayerAnims[(int)AnimationData.AnimLayers.UpperBody].m_AnimIndex != NO_ANIM && GetAnimWeightOnLayer((int)AnimationData.AnimLayers.UpperBody) > 0.0f)
						{
							snapflags |= (int)AnimationSnapshotHandler.SnapFlags.Lower;
						}
						else
						{
							snapflags |= (int)AnimationSnapshotHandler.SnapFlags.Lower | (int)AnimationSnapshotHandler.SnapFlags.Upper;
						}
					}
				}
			}

			if(snapflags != 0)
				Snapshot(snapflags);
		}

		// The audio tracking reset lets the first event of the new clip pass ValidateAudioEvent.
		m_LayerAnims[layer].m_LastAnimRequestTime = Time.time;
		m_LayerAnims[layer].m_LastAnimRequestBlendTime = blendTime;

		m_LayerAnims[layer].m_LastAudioEventTime = Time.time;
		m_LayerAnims[layer].m_LastAudioEventFrame = -1;

		// Depth-blend animations take over both the FullBody and RunWalkDepthBlend layers and set
		// the weights directly, so the play and crossfade below are skipped for them.
		if(CheckForAndInitialiseDepthBlend(animIndex, blendTime) == false)
		{
			if(layer == (int)AnimationData.AnimLayers.FullBody)
			{
				// A normal full-body request fades the depth-blend layer out over the same blend
				// time and releases it.
				BlendAnimOnLayer((int)AnimationData.AnimLayers.RunWalkDepthBlend, 0.0f, blendTime, true);
			}

			m_LayerAnims[layer].m_PreviousAnimIndex = (animIndex == m_LayerAnims[layer].m_AnimIndex) ? NO_ANIM : m_LayerAnims[layer].m_AnimIndex;

			m_LayerAnims[layer].m_AnimIndex = animIndex;
			m_LayerAnims[layer].m_ClipName = animName;
			m_LayerAnims[layer].m_ControlName = m_AnimationDataList[animIndex].m_AnimName;
			m_LayerAnims[layer].m_AnimationData = m_AnimationDataList[animIndex];

			// If nothing is playing, the clip plays and is sampled so the pose applies this frame.
			// A blend under 0.001 s is a hard cut. Otherwise CrossFade fades out the other clips
			// on the same layer.
			if(m_Animation.isPlaying == false)
			{
				m_Animation.Play(animName);
				m_Animation.Sample();
			}
			else if(blendTime < 0.001f)
			{
				m_Animation.Play(animName);
			}
			else
			{
				m_Animation.CrossFade(animName, blendTime, PlayMode.StopSameLayer);
			}

			//Apply playbackspeed just incase crossfade doesnap the speed
			m_Animation[animName].speed = m_AnimationDataList[animIndex].m_PlaybackSpeed;
		}

		// When a RunWalkDepthBlend clip starts here, the FullBody clip is moved to the same phase
		// so the two stay in step.
		if(m_MatchFrame)
		{
			m_Animation[animName].normalizedTime = AnimClipStartTime;
			if(layer == (int)AnimationData.AnimLayers.RunWalkDepthBlend)
			{
				m_Animation[m_LayerAnims[(int)AnimationData.AnimLayers.FullBody].m_ClipName].normalizedTime = AnimClipStartTime;
			}
		}
		else
		{
			// The start is moved back by the distance the clip covers during the blend, so it
			// reaches the target time when the blend ends. For example, a target of 0.5 s with a
			// 0.2 s blend at speed 1.5 starts at 0.2 s. A target of 0 with a 0.25 s blend on a 2 s
			// clip gives -0.25 (C# % keeps the sign), which becomes 1.75 for a looping clip and 0
			// otherwise.
			AnimClipStartTime -= blendTime * m_AnimationDataList[animIndex].m_PlaybackSpeed;
			AnimClipStartTime %= m_Animation[animName].length;
			if(AnimClipStartTime < 0.0f)
			{
				if(m_Animation[animName].wrapMode == WrapMode.Loop)
				{
					AnimClipStartTime += m_Animation[animName].length;
				}
				else
				{
					AnimClipStartTime = 0.0f;
				}
			}
			m_Animation[animName].time = AnimClipStartTime;

			if(layer == (int)AnimationData.AnimLayers.RunWalkDepthBlend)
			{
				m_Animation[m_LayerAnims[(int)AnimationData.AnimLayers.FullBody].m_ClipName].normalizedTime = m_Animation[animName].normalizedTime;
			}
		}

		return layer;
	}

	/// <summary>
	/// Layers are scanned in index order, and each active layer's transition list in order. The
	/// first entry targeting animIndex sets blendTime and returns its destination time, which
	/// SetAnim uses as seconds. Entries marked m_SameLayerOnly apply only to the requested layer.
	/// Every transition target must be registered here, because the lookup uses the dictionary
	/// indexer. With no match, blendTime is unchanged and 0 is returned.
	/// </summary>
	private float CheckTransitions(byte animIndex, int layer, ref float blendTime)
	{
		for( int layerIndex = 0; layerIndex < AnimationData.NUM_ANIMATION_LAYERS; ++layerIndex)
		{
			if(m_LayerAnims[layerIndex].m_AnimIndex != NO_ANIM)
			{
				foreach(AnimTransitionInfo transitionInfo in m_LayerAnims[layerIndex].m_AnimationData.m_Transitions)
				{
					if(transitionInfo == null)
						continue;

					if( transitionInfo.m_SameLayerOnly && layerIndex != layer)
						continue;

					byte transitionToAnimIndex = m_AnimIndexRemap[transitionInfo.m_AnimData.m_AnimName];
					if(transitionToAnimIndex == animIndex)
					{
						blendTime = transitionInfo.m_BlendTime;
						return transitionInfo.m_DestinationTime;
					}
				}
			}
		}

		return 0.0f;
	}



	/// <summary>
	/// An animation is a depth-blend animation only if all four hold: it is on RunWalkDepthBlend,
	/// it names a variable, it has a partner animation, and that variable is registered.
	/// </summary>
	public bool IsDepthBlendAnim(byte animIndex)
	{
		if(animIndex == NO_ANIM)
			return false;

		AnimationData animData = m_AnimationDataList[animIndex];
		if(animData.GetLayer() == AnimationData.AnimLayers.RunWalkDepthBlend
		   && animData.m_DepthBlendVariable != AnimationData.DepthBlendVars.None
		   && animData.m_DepthBlendAnim != null
		   && m_DepthBlendVars.ContainsKey(animData.m_DepthBlendVariable) )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Snapshots the lower body, and the upper body too when no upper-body animation is active. It
	/// then zeroes and releases both movement layers at once. The partner m_DepthBlendAnim is
	/// assigned to FullBody and this animation to RunWalkDepthBlend; both clips are enabled and
	/// weighted directly. m_PreviousAnimIndex is not updated on this path.
	/// </summary>
	private bool CheckForAndInitialiseDepthBlend(byte animIndex, float blendTime)
	{
		if(IsDepthBlendAnim(animIndex))
		{
			AnimationData animData = m_AnimationDataList[animIndex];

			if(m_LayerAnims[(int)AnimationData.AnimLayers.UpperBody].m_AnimIndex != NO_ANIM)
			{
				Snapshot((int)AnimationSnapshotHandler.SnapFlags.Lower);
			}
			else
			{
				Snapshot((int)AnimationSnapshotHandler.SnapFlags.Lower | (int)AnimationSnapshotHandler.SnapFlags.Upper);
			}

			BlendAnimOnLayer((int)AnimationData.AnimLayers.FullBody, 0.0f, 0.0f, true);
			BlendAnimOnLayer((int)AnimationData.AnimLayers.RunWalkDepthBlend, 0.0f, 0.0f, true);

			AnimationData data = animData.m_DepthBlendAnim;
			m_LayerAnims[(int)AnimationData.AnimLayers.FullBody].m_AnimIndex = m_AnimIndexRemap[data.m_AnimName];
			m_LayerAnims[(int)AnimationData.AnimLayers.FullBody].m_ClipName = GetClipName(data.m_AnimName);
			m_LayerAnims[(int)AnimationData.AnimLayers.FullBody].m_ControlName = data.m_AnimName;
			m_LayerAnims[(int)AnimationData.AnimLayers.FullBody].m_AnimationData = data;
			m_Animation[GetClipName(data.m_AnimName)].enabled = true;

			m_LayerAnims[(int)AnimationData.AnimLayers.RunWalkDepthBlend].m_AnimIndex = animIndex;
			m_LayerAnims[(int)AnimationData.AnimLayers.RunWalkDepthBlend].m_ClipName = GetClipName(animData.m_AnimName);
			m_LayerAnims[(int)AnimationData.AnimLayers.RunWalkDepthBlend].m_ControlName = animData.m_AnimName;
			m_LayerAnims[(int)AnimationData.AnimLayers.RunWalkDepthBlend].m_AnimationData = animData;
			m_Animation[GetClipName(animData.m_AnimName)].enabled = true;

			SetDepthBlendingValues();

			return true;
		}
	
		return false;
	}

	/// <summary>
	/// Runs from LateUpdate only while both layers are held. The conditions are checked again
	/// because the RunWalkDepthBlend data may not be a depth-blend animation.
	/// </summary>
	private void UpdateDepthBlending()
	{
		//Shutdown?
		if(m_LayerAnims[(int)AnimationData.AnimLayers.FullBody].m_AnimIndex == NO_ANIM
		   || m_LayerAnims[(int)AnimationData.AnimLayers.RunWalkDepthBlend].m_AnimIndex == NO_ANIM)
			return;

		if(m_LayerAnims[(int)AnimationData.AnimLayers.RunWalkDepthBlend].m_AnimationData.m_DepthBlendVariable != AnimationData.DepthBlendVars.None
		   && m_LayerAnims[(int)AnimationData.AnimLayers.RunWalkDepthBlend].m_AnimationData.m_DepthBlendAnim != null
		   && m_DepthBlendVars.ContainsKey(m_LayerAnims[(int)AnimationData.AnimLayers.RunWalkDepthBlend].m_AnimationData.m_DepthBlendVariable) )
		{
			SetDepthBlendingValues();
		}
	}

	/// <summary>
	/// Sets the weights from the variable's position within its range. For example, with min 2 and
	/// max 6 (range 4): current 4 gives Diff 2, so BlendStop = BlendStart = 0.5 and each clip gets
	/// weight 0.5. Current 7 gives 1.25, clamped to 1.2 for BlendStop, while BlendStart is 1, so
	/// the RunWalkDepthBlend clip gets full weight. At or below the minimum, the FullBody clip gets
	/// full weight.
	/// </summary>
	private void SetDepthBlendingValues()
	{
		float BlendStart = 0.0f;
		float BlendStop = 1.0f;

		float Diff = m_DepthBlendVars[m_LayerAnims[(int)AnimationData.AnimLayers.RunWalkDepthBlend].m_AnimationData.m_DepthBlendVariable].m_CurrentValue - m_DepthBlendVars[m_LayerAnims[(int)AnimationData.AnimLayers.RunWalkDepthBlend].m_AnimationData.m_DepthBlendVariable].m_MinValue;
		if( Diff > 0.0f )
		{
			BlendStop = Mathf.Clamp(Diff/m_DepthBlendVars[m_LayerAnims[(int)AnimationData.AnimLayers.RunWalkDepthBlend].m_AnimationData.m_DepthBlendVariable].m_Range, 0.0f, 1.2f);
			BlendStart = Mathf.Clamp01(BlendStop);
		}

		string animName1 = m_LayerAnims[(int)AnimationData.AnimLayers.FullBody].m_ClipName;
		string animName2 = m_LayerAnims[(int)AnimationData.AnimLayers.RunWalkDepthBlend].m_ClipName;

		m_Animation[animName1].weight = 1.0f - BlendStart;
		m_Animation[animName2].weight = BlendStart;

		// Audio tracking is reset on FullBody when BlendStart is above 0.5, and on
		// RunWalkDepthBlend otherwise.
		int dominantLayer = BlendStart > 0.5f ? (int)AnimationData.AnimLayers.FullBody : (int)AnimationData.AnimLayers.RunWalkDepthBlend;
		m_LayerAnims[dominantLayer].m_LastAudioEventFrame = -1;
		m_LayerAnims[dominantLayer].m_LastAudioEventTime = Time.time;

		m_Animation[animName1].enabled = true;
		m_Animation[animName2].enabled = true;

		float fullLength = m_LayerAnims[(int)AnimationData.AnimLayers.FullBody].m_AnimationData.m_AnimClip.length;
		float runWalkLength = m_LayerAnims[(int)AnimationData.AnimLayers.RunWalkDepthBlend].m_AnimationData.m_AnimClip.length;

		// Both clips share one speed, and the FullBody clip copies the other's normalized time, so
		// the two stay in phase. For example, with a 0.8 s RunWalkDepthBlend clip and a 1.0 s
		// FullBody clip, BlendStart 0.5 and BlendStop 0.5 give Lerp(0.8, 1, 0.5) = 0.9. At
		// BlendStop 1.2 and BlendStart 1, the speed is 1.2.
		float PlaybackWeight = Mathf.Lerp( runWalkLength/fullLength, Mathf.Max(BlendStop, 1.0f), BlendStart);

		// For example, with current 1 and min 2, BlendStart is 0, so the speed becomes 0.8 × 1/2 =
		// 0.4.
		if(Diff < 0.0f) //Slow down below the min.
		{
			PlaybackWeight *= m_DepthBlendVars[m_LayerAnims[(int)AnimationData.AnimLayers.RunWalkDepthBlend].m_AnimationData.m_DepthBlendVariable].m_CurrentValue/m_DepthBlendVars[m_LayerAnims[(int)AnimationData.AnimLayers.RunWalkDepthBlend].m_AnimationData.m_DepthBlendVariable].m_MinValue;
		}

		m_Animation[animName2].speed = PlaybackWeight;
		m_Animation[animName1].speed = PlaybackWeight;

		m_Animation[animName1].normalizedTime = m_Animation[animName2].normalizedTime;
	}

    /// <summary>
    /// Blend fades the clip's weight toward Weight over BlendTime without stopping other clips. A
    /// target of zero hands the clip to the weight blender so it is disabled once fully faded.
    /// EndControl releases the layer at once while the clip is still fading.
    /// </summary>
    public void BlendAnimOnLayer( int Layer, float Weight, float BlendTime = 0.3f, bool EndControl = false )
    {
        if (m_LayerAnims[Layer].m_AnimIndex != NO_ANIM)
        {
            string clipName = m_LayerAnims[Layer].m_ClipName;
            m_Animation.Blend(clipName, Weight, BlendTime);

			if(Weight == 0.0f)
			{
				m_AnimWeightBlender.AddAnim( clipName );
			}

            if (EndControl)
            {
                m_LayerAnims[Layer].m_AnimIndex = NO_ANIM;
            }
        }
    }

    public bool HasAnim(string AnimName)
    {
        return m_AnimIndexRemap.ContainsKey(AnimName);        
    }

    /// <summary>
    /// Returns false if any active layer's animation disables equipment animations.
    /// </summary>
    public bool CanPlayEquipmentAnim()
    {
        for (int layer = 0; layer < AnimationData.NUM_ANIMATION_LAYERS; ++layer)
        {
            if (m_LayerAnims[layer].m_AnimIndex != NO_ANIM)
            {
                if (m_LayerAnims[layer].m_AnimationData.DisableEquipmentAnims())
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Returns false if any active animation forbids hit reactions. It also returns false when a
    /// visible TransformationPanels animation outranks "Buffet01" by m_AdditivePriority, matching
    /// the refusal in PlayAnim. That name must be registered whenever the priority check is
    /// reached.
    /// </summary>
    public bool CanPlayBuffetAnim()
    {
        for (int layer = 0; layer < AnimationData.NUM_ANIMATION_LAYERS; ++layer)
        {
            if (m_LayerAnims[layer].m_AnimIndex != NO_ANIM)
            {
                if (!m_LayerAnims[layer].m_AnimationData.AllowHitReacts())
                {
                    return false;
                }
                if(layer == (int)AnimationData.AnimLayers.TransformationPanels)
                {
                    AnimationData animData = m_LayerAnims[layer].m_AnimationData;
                    if (m_Animation[GetClipName(animData.m_AnimName)].weight > 0)
                    {
                        byte buffetAnimIndex = m_AnimIndexRemap["Buffet01"];
                        if (m_AnimationDataList[buffetAnimIndex].m_AdditivePriority < animData.m_AdditivePriority)
                        {
                            return false;
                        }
                    }
                }
            }
        }
        return true;
    }

	/// <summary>
	/// Does nothing without a snapshot handler. A lower-body request is widened to both halves when
	/// the active upper-body animation asks to be snapshotted together with the lower body.
	/// </summary>
	public void Snapshot(int snapFlags)
	{
		if(m_AnimationSnapshotHandler == null)
			return;
		if(( snapFlags & (int)AnimationSnapshotHandler.SnapFlags.Lower ) != 0)
		{
			LayerInfo layerInfo = GetAnimationLayerInfo( (int)AnimationData.AnimLayers.UpperBody );
			if( layerInfo != null && layerInfo.m_AnimationData.SnapshotUpperBodyWithLowerBody() )
			{
				snapFlags = (int)AnimationSnapshotHandler.SnapFlags.Lower | (int)AnimationSnapshotHandler.SnapFlags.Upper;
			}
		}
		m_AnimationSnapshotHandler.SetSnapshotFlags(snapFlags);
	}

	/// <summary>
	/// With no cName, acts on the active upper-body animation, and returns if there is none. If
	/// that animation allows mixing transform changes: a non-idle full-body animation restricts it
	/// to the subtree under m_UpperBodyAnimRootBone, while an idle full-body animation with
	/// bBlendOut lifts the restriction. Both changes snapshot the lower body. LateUpdate passes
	/// false, so only play requests lift the restriction. Repeat calls do not snapshot again,
	/// because AddMixingTransform returns early for a transform already recorded.
	/// </summary>
	private void HandleFullBodyUpperBodyState(bool bBlendOut = false, string cName = null)
	{
		if(m_UpperBodyAnimRootBone == null)
			return;

		AnimationData animData;
		string controlName = cName;
		if(string.IsNullOrEmpty(controlName) == true)
		{
			if(m_LayerAnims[ (int)AnimationData.AnimLayers.UpperBody ].m_AnimIndex == NO_ANIM)
				return;

			animData = m_LayerAnims[ (int)AnimationData.AnimLayers.UpperBody ].m_AnimationData;
			controlName = m_LayerAnims[ (int)AnimationData.AnimLayers.UpperBody ].m_ControlName;
		}
		else
		{
			animData = GetAnimationData(controlName);
		}

		if( animData.m_AllowMixingTransformChange == false )
			return;

		AnimationData fullBodyAnimData = GetAnimationDataOnLayer( (int)AnimationData.AnimLayers.FullBody );
		if(fullBodyAnimData != null)
		{
			if( fullBodyAnimData.IsIdleAnim() == false )
			{
				AddMixingTransform( controlName, m_UpperBodyAnimRootBone, 
					(int)AnimationSnapshotHandler.SnapFlags.Lower);
			}
			else if(bBlendOut)
            {
				ClearMixingTransform(
					controlName, m_UpperBodyAnimRootBone, 
					(int)AnimationSnapshotHandler.SnapFlags.Lower);
			}
		}
	}

	/// <summary>
	/// playbackSpeed here is frames per second at the clip's current speed. An accepted event
	/// updates the layer's last frame and time.
	/// </summary>
	private bool ValidateAudioEvent( string name, int evtFrame, string clipName, LayerInfo LayerInfo, int totalFrames)
	{
		float MinDeltaTime = Time.time - LayerInfo.m_LastAudioEventTime;

		float playbackSpeed = 50.0f * m_Animation[ LayerInfo.m_ClipName ].speed; //Animation is assumed to run at 50FPS.

		if(LayerInfo.m_LastAudioEventFrame != -1)
		{
			//Never allow double animation event if within 50% of a frame from the previous event to try and mitigate occasional animevent tex off.
			if(LayerInfo.m_LastAudioEventFrame == evtFrame && MinDeltaTime < ((float)totalFrames/playbackSpeed) * 0.5f)
			{
				return false;
			}

			// Frames are counted forward and wrap past the end: last frame 45 and event frame 5 on
			// a 50-frame clip is 10 frames, or 0.2 s. For example, last frame 10 and event frame
			// 40 need 0.6 s. If only 0.3 s has passed, 0.6 is greater than 0.3 + 0.1, so the event
			// is rejected.
			if(LayerInfo.m_LastAudioEventFrame != evtFrame)
			{
				int normalizedEventFrame = evtFrame;
				if(normalizedEventFrame < LayerInfo.m_LastAudioEventFrame)
					normalizedEventFrame += totalFrames;
				float minRealTimeBetweenEvents = ((float)(normalizedEventFrame - LayerInfo.m_LastAudioEventFrame))/playbackSpeed;


				//This is supposed to stop the duplicate animations where they're on 2 layers at the same time...
				//Allows 5 frames clean slip so events aren't missed through anim + wrapmode + animevents issues.
				if(minRealTimeBetweenEvents > MinDeltaTime + 5.0f/playbackSpeed)
				{
					return false;
				}
			}
		}

		LayerInfo.m_LastAudioEventFrame = evtFrame;
		LayerInfo.m_LastAudioEventTime = Time.time;
        return true;
    }

	/// <summary>
	/// cName is a clip name. An event passes only if the clip is not fading out, its layer is
	/// active, and that layer is playing this exact clip; the layer rules below then decide. An
	/// unknown clip name throws in GetControlName.
	/// </summary>
	public bool CanPlayAudioForClip( string name, string cName, float time )
	{
        if (m_AnimWeightBlender.IsAnimInList(cName) == true)
        {
            return false;
        }

        string controlName = GetControlName(cName);
		AnimationData animData = GetAnimationData(controlName);
		if(animData == null)
		{
			return false;
		}

		AnimationData.AnimLayers animLayer = animData.GetLayer();
		LayerInfo LayerInfo = GetAnimationLayerInfo( (int)animLayer );
		if(LayerInfo == null)
			return false;

		if( LayerInfo.m_ClipName != cName )
			return false;

		// Event time is turned into a truncated frame number. For example, 0.37 s gives frame 18.
		int evtFrame = (int)(time*50.0f);
		int totalFrames = (int)(m_Animation[ LayerInfo.m_ClipName ].length * 50.0f);

		//Transformation panels always get the audio.
		if(animLayer == AnimationData.AnimLayers.TransformationPanels || animLayer == AnimationData.AnimLayers.Additive)
		{
			return ValidateAudioEvent( name, evtFrame, cName, LayerInfo, totalFrames );
		}

		// While an upper-body animation is active, its own events are validated, and events with
		// "Foley_Upper" in their name from other layers are rejected.
		if(m_LayerAnims[(int)AnimationData.AnimLayers.UpperBody].m_AnimIndex != NO_ANIM)
		{
			if( animLayer == AnimationData.AnimLayers.UpperBody )
			{
				return ValidateAudioEvent( name, evtFrame, cName, LayerInfo, totalFrames );
			}

			if(name.Contains( "Foley_Upper" ))
			{
				return false;
			}
		}

		//Don't allow double up foley/footsteps, just go for whichever is stronger!
		if(animLayer != AnimationData.AnimLayers.FullBody &&  animLayer != AnimationData.AnimLayers.RunWalkDepthBlend)
			return false;

		// Between the two movement layers, only the clip with the strictly higher weight plays its
		// audio. With equal weights, such as 0.5 and 0.5, neither does. If the other movement
		// layer is inactive, the event is validated directly.
		int altMovelayer = (animLayer == AnimationData.AnimLayers.FullBody) ? (int)AnimationData.AnimLayers.RunWalkDepthBlend : (int)AnimationData.AnimLayers.FullBody;

		if(m_LayerAnims[altMovelayer].m_AnimIndex == NO_ANIM)
		{
			return ValidateAudioEvent( name, evtFrame, cName, LayerInfo, totalFrames );
		}

		if(m_Animation[ m_LayerAnims[(int)animLayer].m_ClipName ].weight > m_Animation[ m_LayerAnims[altMovelayer].m_ClipName ].weight)
		{
			return ValidateAudioEvent( name, evtFrame, cName, LayerInfo, totalFrames );
		}

		return false;
	}
}
