/*
 * Runs the client-side presentation of a networked NPC robot: on Awake it builds the robot and
 * weapon rigs under this object, registers audio bundles and wires the AnimationController, and
 * from then on it turns network calls into animation and effects. RpcAction sets animState and
 * starts the first clip of each action, and Update polls the controller every frame to advance
 * multi-clip sequences and fall back to Move, where MoveUpdate turns the velocity given to
 * SetVelocity into movement flags and locomotion clips. While attacking, LateUpdate turns the
 * spine toward the point given to SetTargetInfo, and DerotateSpineBase clears that turn at the
 * start of the next Update. LaunchProjectile, DoAttackImpactFX and AddAttackEffect read Attacks
 * through the weapon and stage indices last stored by an Attack action, so that action must come
 * first. Threat level is recomputed on enable and after every module effect is added or removed.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelreLia;
using Logging;
using Animation = UnityEngine.Animation;

/// <summary>
/// Derives from uLink's MonoBehaviour so the methods marked [RPC] below can be called on this
/// object over the network.
/// </summary>
public class NPCClient : uLink.MonoBehaviour
{
    /// <summary>
    /// Bit flags that MoveUpdate rebuilds from scratch every frame; several can be set at once, for
    /// example ToMove | ToLeft, or ToStatic | ToRotateRight.
    /// </summary>
    [CmBitfieldEnum(CmBitfieldEnum.Display.ShowHexAndToggle)]
    public enum MovementFlags : int
    {
        None                 = 0x00000000,
        ToMove               = 0x00000001,
        ToStatic             = 0x00000002,
        ToRun                = 0x00000004,
        ToWalk               = 0x00000008,
        ToForwards           = 0x00000010,
        ToBackwards          = 0x00000020,
        ToLeft               = 0x00000040,
        ToRight              = 0x00000080,
        ToRotateLeft         = 0x00000100,
        ToRotateRight        = 0x00000200,
    }

    /// <summary>
    /// ORs bits in and never clears them, which is why MoveUpdate sets movementFlags to None before
    /// it sets any flag.
    /// </summary>
    private void SetMovementFlag(MovementFlags a)
    {
        movementFlags |= a;
    }

    /// <summary>
    /// Returns true if any bit of the mask is set, so a combined mask works as an any-of test.
    /// </summary>
    private bool TestMovementFlag(MovementFlags a)
    {
        return (movementFlags & a) != MovementFlags.None;
    }

    /// <summary>
    /// Valid only inside the MoveUpdate call that built it; nothing else reads it.
    /// </summary>
    private MovementFlags movementFlags;
    /// <summary>
    /// Picks the branch Update runs. RpcAction cases set it, and the per-state update methods
    /// return it to Move when their closing clip ends.
    /// </summary>
    private AnimState animState;
    /// <summary>
    /// Loop clip queued by an Attack action. Update force-plays it once the start clip finishes on
    /// layer 2 and then clears it.
    /// </summary>
    private AnimationData nextAnim;
    /// <summary>
    /// Makes PlaySpawnAnim run at most once per enable; OnEnable clears it.
    /// </summary>
    private bool hasSpawnAnimPlayed;

    /// <summary>
    /// Per-instance option bits. PlayBuffets lets the React action play the Buffets hit reaction.
    /// </summary>
    [CmBitfieldEnum(CmBitfieldEnum.Display.ShowHexAndToggle)]
    public enum Flags
    {
        PlayBuffets = 1 << 0
    }

    /// <summary>
    /// Every state but Move, Die and Despawn has polling in Update that ends by returning to Move;
    /// Attack and React watch layer 2, and the rest watch layer 0.
    /// </summary>
    enum AnimState
    {
        Move,
        IdleExtra,
        Jump,
        Spawn,
        Alerted,
        Taunt,
        Knockback,
        KnockedDown,
        Stunned,
        CriticalDamaged,
        Attack,
        React, // When this completes, finish anim and begin Move.

        /// <summary>
        /// Update does nothing in these two states, so the NPC stays in them until OnEnable puts it
        /// back in Move.
        /// </summary>
        Despawn,
        Die,

    }

    private const Flags DefaultFlags = Flags.PlayBuffets;

    /// <summary>
    /// Checked through TestFlag; clearing PlayBuffets stops the React action from playing Buffets,
    /// while the hit effect still plays.
    /// </summary>
    public Flags flags = Flags.PlayBuffets;

    /// <summary>
    /// CharacterNameForAudio builds the "NPCs/" audio bundle name in Awake and the impact sound
    /// event path in DoAttackImpactFX.
    /// </summary>
    [System.Serializable]
    public class AudioParameters
    {
        [AudioEventField("", false)] public string m_KillStingMusic;
        [AudioEventField("", false)] public string m_KillStingVO;
        [AudioEventField("", false)] public string m_KillStingFX;

        public string CharacterNameForAudio;
    }

    public AudioParameters AudioParams = new AudioParameters();

    /// <summary>
    /// Static, so the debug command's on/off state is shared by every NPC rather than kept per
    /// instance.
    /// </summary>
    private static bool npcAudioEnabled = true;

    /// <summary>
    /// Clip names passed to the AnimationController. Several actions play them as sequences, such
    /// as Knockback01A to B to C or the critical-damaged In, Loop and Out clips.
    /// </summary>
    [System.Serializable]
    public class AnimationNames
    {
        public string RunBackwards = "Generic_RunBackwards";
        public string WalkBackwards = "Generic_WalkBackwards";
        public string Idle = "Generic_Idle";
        public string IdleExtra = "IdleExtra";
        public string WalkForwards = "Generic_WalkForwards";
        public string RunForwards = "Generic_RunForwards";
        public string Evade = "RunForwardsEvade";
        public string ShuffleLeft = "ShuffleLeft";
        public string ShuffleRight = "ShuffleRight";
        public string StationaryTurnLeft = "Generic_StationaryTurnLeft";
        public string StationaryTurnRight = "Generic_StationaryTurnRight";
        public string JumpLaunch = "Generic_JumpLaunch";
        public string JumpAirbourne02 = "Generic_JumpUpPose";
        public string JumpAirbourne03 = "Generic_Fall";
        public string JumpLanding = "Generic_Land";
        public string Alerted = "Alerted";
        public string Buffets = "Buffet01";
        public string Spawn = "Spawn";
        /// <summary>
        /// PlaySpawnAnim plays this extra clip only when the controller reports that it has a clip
        /// by this name.
        /// </summary>
        public string AdditionalSpawn = string.Empty;
        public string Knockback01A = "Knockback01A";
        public string Knockback01B = "Knockback01B";
        public string Knockback01C = "Knockback01C";
        public string KnockedDown01A = "KnockDown01A";
        public string KnockedDown01B = "KnockDown01B";
        public string KnockedDown01C = "KnockDown01C";
        public string Stunned01A = "Stunned01A";
        public string Stunned01B = "Stunned01B";
        public string Stunned01C = "Stunned01C";
        /// <summary>
        /// The critical-damaged clips default to the same names as the three Stunned clips.
        /// </summary>
        public string FullBodyCriticalDamagedIn = "Stunned01A";
        public string FullBodyCriticalDamagedLoop = "Stunned01B";
        public string FullBodyCriticalDamagedOut = "Stunned01C";
        public string Despawn = "Despawn";
        public string Death = "Death";
    }

    public AnimationNames AnimNames = new AnimationNames();

    public NpcSharedAttackData[] Attacks = new NpcSharedAttackData[0]; //This array is indexed by weaponIdx and provides specific behaviors for each attack

    /// <summary>
    /// Filled only by SetTargetInfo; LateUpdate reads it to aim while attacking.
    /// </summary>
    private class TargetInfo
    {
        public bool HasTarget = false;
        public uLink.NetworkViewID TargetId = new uLink.NetworkViewID();
        public Vector3 TargetCenterPosition = Vector3.zero;
    }

    private TargetInfo targetInfo = new TargetInfo();
    public NpcWeaponData Weapon;
    /// <summary>
    /// Set in Awake only when the weapon data has a rig prefab and the named attach joint is found.
    /// Spine aiming, muzzle lookup and the spine reset all do nothing while it is null.
    /// </summary>
    GameObject weaponRig = null;

    /// <summary>
    /// Holds the effect for Overheat and Charge fire types, while attackEffect holds the stage
    /// effect for the other fire types; RemoveAttackEffect stops both.
    /// </summary>
    VisualEffect overheatChargeEffect = null;

    /// <summary>
    /// At most one alert timeline at a time, because AddAlertEffect does nothing while this is set.
    /// </summary>
    Timeline alertEffect = null;
    VisualEffect attackEffect = null;

    public GameObject robotRigPrefab;
    /// <summary>
    /// Instantiated in Awake as a child of this object. The Animation component, the spine bone and
    /// the weapon attach joint are all looked up under it.
    /// </summary>
    GameObject robotRig = null;

    public GameObject spawnVFXTimeline;
    public TimelineData spawnEffectData;
    public TimelineData alertEffectData;
    public GameObject deathEffect;

    public GameObject hitEffect;

    /// <summary>
    /// Index of the band in threatLevels that the current points fall below; it ranges from 0 to
    /// threatLevels.Length.
    /// </summary>
    private int threatLevel = 0;

    /// <summary>
    /// Read in order as upper bounds by CalculateThreatLevel, so entries are expected to increase.
    /// </summary>
    public float[] threatLevels = new float[]{10f, 20f, 30f};

    public float defaultThreatPoints = 5f;

    public int GetThreatLevel()
    {
        return threatLevel;
    }

    /// <summary>
    /// Written only by JumpUpdate, each frame while in the Jump state.
    /// </summary>
    bool isGrounded;

    /// <summary>
    /// Both are set by the Attack action before its bounds check. They then stay in use by
    /// LateUpdate, LaunchProjectile, DoAttackImpactFX and AddAttackEffect until the next Attack
    /// action.
    /// </summary>
    private int currWeaponIdx;
    private int currStageIdx;
    private Transform spineBaseBone;
    /// <summary>
    /// Total aim rotation LateUpdate has applied to the spine this frame; DerotateSpineBase and
    /// OnEnable reset it to identity.
    /// </summary>
    private Quaternion spineBaseBoneRotationMod;
    /// <summary>
    /// Captured in OnEnable so OnDisable can undo any ToggleRadarMarker calls made during this
    /// life.
    /// </summary>
    private bool radarMarkerOriginalState;
    private AnimationController animationController;
    private CharacterController characterController;
    private Animation animationComponent;
    private ModuleController moduleController;
    private MaterialManager materialManager;
    private DeathEffect deathEffectComponent;
    /// <summary>
    /// Signed degrees from the NPC's facing yaw to its horizontal velocity heading, within -180 to
    /// 180; 0 means moving straight ahead.
    /// </summary>
    private float stickDir;
    /// <summary>
    /// Facing yaw recorded on the previous MoveUpdate, used to derive the turn rate in degrees per
    /// second.
    /// </summary>
    private float lastFacingDir;
    public string portrait;
    private NPCDisplayName displayNameComp;

    /// <summary>
    /// Supplied from outside through SetVelocity; nothing here integrates or moves by it, it only
    /// selects animations.
    /// </summary>
    private Vector3 velocity = Vector3.zero;
    /// <summary>
    /// Registered with the controller in Awake under ForwardRunSpeed and BackwardRunSpeed;
    /// BlendVisualRunSpeed smooths their m_CurrentValue toward the current speed each Move frame.
    /// </summary>
    private AnimationController.DepthBlendFloat forwardsDepthBlend = new AnimationController.DepthBlendFloat();
    private AnimationController.DepthBlendFloat backwardsDepthBlend = new AnimationController.DepthBlendFloat();

    /// <summary>
    /// Speeds are in velocity units and angles in degrees. With the defaults, MoveUpdate flags
    /// forwards below 35, backwards above 145, and left or right between 55 and 125 degrees of
    /// stickDir; the 35 to 55 and 125 to 145 bands get no direction flag.
    /// </summary>
    public float MoveSpeed = 0.1f;
    public float StaticMoveTol = 0.05f;
    public float RunSpeed = 15f;
    public float ForwardAng = 45f;
    public float ForwardTol = 10f;
    public float BackwardAng = 45f;
    public float BackwardTol = 10f;
    public float RotateTol = 1f;

    /// <summary>
    /// Reads the spawn data in this fixed order: original scale, scale adjustment, hp factor,
    /// damage scale, display name id, module id. Each pair is read with a short-circuit &amp;&amp;,
    /// so if the first read fails the second is never tried, and the order has to match what was
    /// written.
    /// </summary>
    public void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo info)
    {
        float scaleAdjust = 0f;
        float originalScale = 1f;
        if(info.networkView.initialData.TryRead(out originalScale) && info.networkView.initialData.TryRead(out scaleAdjust))
        {
            // For example, an original scale of 1.0 and an adjustment of 0.25 give a uniform
            // localScale of 1.25.
            float finalScale = originalScale + scaleAdjust;
            this.transform.localScale = Vector3.one * finalScale;
        }
        // These two values are read only so the stream moves past them and the name and module
        // reads that follow line up.
        float hpFactorScale = 0f;
        float damageScale = 0f;
        if(info.networkView.initialData.TryRead(out hpFactorScale) && info.networkView.initialData.TryRead(out damageScale))
        {
        }
        TextID npcDisplayNameEnum = TextID.Unassigned;
        if(info.networkView.initialData.TryRead(out npcDisplayNameEnum))
        {
            // Fetched on first use here, because Awake does not look this component up.
            if (this.displayNameComp == null)
            {
                this.displayNameComp = this.GetComponent<NPCDisplayName>();
            }

            // An Unassigned id leaves whatever name the component already holds.
            if(this.displayNameComp != null && npcDisplayNameEnum != TextID.Unassigned) {
                this.displayNameComp.displayName = npcDisplayNameEnum;
            }
        }
        int moduleId = 0;
        // Needs the module controller found in Awake and a valid uid. The module is made a child
        // at once, and its effects are applied later by the coroutine once its assets have
        // streamed in.
        if(info.networkView.initialData.TryRead(out moduleId) && this.moduleController != null && UidUtils.IsUidValid(moduleId))
        {
            ModuleData md = ModuleManager.GetModule(moduleId);
            if(md != null)
            {
                this.InstantiateAsChild(ref md);
                StartCoroutine(ApplySpawnEffectModule(md));
            }
        }
    }

    /// <summary>
    /// Polls once per frame until the streamer reports the module's assets as loaded, then applies
    /// the module's effects to this NPC's view id. If the assets never load, it keeps polling until
    /// Unity stops the object's coroutines.
    /// </summary>
    IEnumerator ApplySpawnEffectModule(ModuleData moduleToApply)
    {
        //Wait until the module and prefab have been loaded
        while(!PrefabAssetStreamer.AssetsAreLoaded(moduleToApply)) { yield return null; }

        //apply module upgrades
        this.moduleController.AddModuleEffects(moduleToApply.m_uid, networkView.viewID, WelreLia.Bot.None, -1, 0, false, 1.0f, Vector3.zero);
    }

    /// <summary>
    /// Order matters here: robotRig must exist before the weapon rig is attached, before
    /// AnimationController.Init and before the spine bone lookup, because all of them search inside
    /// it.
    /// </summary>
    void Awake()
    {
        this.robotRig = (GameObject)GameObject.Instantiate(this.robotRigPrefab, this.transform.position, this.transform.rotation);
        this.robotRig.transform.parent = this.transform;

        DisableRenderOnCameraIntersect.AddToEachCurrentRendererInChildren(this.robotRig);

        Animation anim = this.robotRig.GetComponentInChildren<Animation>();
        // Assumes the robot rig prefab has an Animation component somewhere in its children.
        anim.tag = "Robot";

        if (this.Weapon != null && this.Weapon.RigPrefab)
        {
            // The weapon rig is created only when the attach joint name is not blank and a
            // transform of that name exists under the robot rig; otherwise weaponRig stays null.
            var wai = WeaponAttachmentInfo.GetAttachJointInfo(this.Weapon.AttachJoint);
            if (!StringUtils.IsNullOrWhiteSpace(wai.m_Joint))
            {
                Transform weaponAttachTransform = this.robotRig.FindChildTransformByName(wai.m_Joint, true);
                if (weaponAttachTransform != null)
                {
                    weaponRig = (GameObject)GameObject.Instantiate(this.Weapon.RigPrefab, weaponAttachTransform.position, weaponAttachTransform.rotation);
                    weaponRig.transform.parent = weaponAttachTransform;
                }
            }
        }

        AddAudioRequire("NPCs/" + AudioParams.CharacterNameForAudio); // Don't be tempted to make this an argument, we want sounds to be globally available

        // Registers audio bundles for each attack's module, skipping null entries and attacks
        // without a valid module uid.
        foreach (NpcSharedAttackData attack in Attacks)
        {
            if (attack == null) continue;
            
            if(UidUtils.IsUidValid(attack.uidModule))
            {
                ModuleData md = ModuleManager.GetModule(attack.uidModule);
                AddAudioRequiresForModule(md);
            }
        }

        if (this.Weapon != null && this.Weapon.NamesForAudio != null)
        {
            foreach (string weaponNameForAudio in this.Weapon.NamesForAudio)
            {
                AddAudioRequire("Weapons/" + weaponNameForAudio);
            }
        }

        this.animationController = this.GetComponent<AnimationController>();
        this.animationController.Init(this.robotRig, false);

        this.characterController = this.GetComponent<CharacterController>();
        // Used by PlaySpawnAnim to sample the pose straight after the spawn clip starts.
        this.animationComponent = this.GetComponentInChildren<Animation>();

        this.moduleController = this.GetComponentInChildren<ModuleController>();

        this.materialManager = this.GetComponent<MaterialManager>();
        // Added when missing so that Refresh in OnEnable and the material caching below can rely
        // on it.
        if (materialManager == null)
        {
            materialManager = this.gameObject.AddComponent<MaterialManager>();
        }

        this.deathEffectComponent = this.GetComponent<DeathEffect>();

        // If the bone is missing, spineBaseBone is null and LateUpdate aiming and
        // DerotateSpineBase both skip their work.
        this.spineBaseBone = this.robotRig.FindChildTransformByName("T_SH_spine01J", true);
        this.animationController.SetUpperBodyAnimRootBone(spineBaseBone);

        this.animationController.SetIsRobot(true);
        // Both blends are set up with RunSpeed as their second argument and then handed to the
        // controller, which sees the values BlendVisualRunSpeed writes into them.
        this.forwardsDepthBlend.Init(5.5f, RunSpeed);
        this.backwardsDepthBlend.Init(3.5f, RunSpeed);
        this.animationController.RegisterDepthBlendVar(AnimationData.DepthBlendVars.ForwardRunSpeed, this.forwardsDepthBlend);
        this.animationController.RegisterDepthBlendVar(AnimationData.DepthBlendVars.BackwardRunSpeed, this.backwardsDepthBlend);

        // Prepare materials for the colour shifting
        this.materialManager.AddMaterialsToCache(this.transform, MaterialManager.Type.Bot);

        // Copies this object's layer onto the renderers of the rigs just instantiated beneath it.
        this.gameObject.SetLayerRecursivelyOnAllRenderers(this.gameObject.layer);
    }

    /// <summary>
    /// Resets per-life state so each enable starts in Move with the spawn clip still allowed to
    /// play. The debug command registered here is removed again in OnDisable.
    /// </summary>
    void OnEnable()
    {
        this.animState = AnimState.Move;
        this.hasSpawnAnimPlayed = false;

        this.characterController.enabled = true;

        this.spineBaseBoneRotationMod = Quaternion.identity;

        this.threatLevel = 0;
        // Cleared first so that threatLevel is never stale, then recomputed from the base points
        // plus the module controller's points.
        this.CalculateThreatLevel();

        this.materialManager.Refresh();

        RadarMarker radarMarker = this.gameObject.GetComponent<RadarMarker>();
        // Only an existing RadarMarker is remembered; with none, OnDisable's ToggleRadarMarker
        // finds nothing to change.
        if(radarMarker != null) {
            this.radarMarkerOriginalState = radarMarker.enabled;
        }

        RegisterDebugCommands();
    }

    /// <summary>
    /// Destroys every VisualEffect object under this NPC through PrefabPoolManager.
    /// </summary>
    void OnPreDisable()
    {
        //call the cleanup of all VFX off children
        KillAllEffectsFromChildren();
    }

    /// <summary>
    /// Stops the alert and attack effects and puts the radar marker back to the state it had at
    /// enable.
    /// </summary>
    void OnDisable()
    {
        this.RemoveAlertEffect();
        this.RemoveAttackEffect();

        this.ToggleRadarMarker(this.radarMarkerOriginalState);

        UnregisterDebugCommands();
    }

    /// <summary>
    /// Kills the alert timeline if one is still held, and releases the attack assets counted in
    /// Start.
    /// </summary>
    void OnDestroy()
    {
        if (this.alertEffect != null)
        {
            this.alertEffect.Kill();
            this.alertEffect = null;
        }

        this.DecrementAssetUserCountForBotItems();
    }

    /// <summary>
    /// Paired with the decrement in OnDestroy; it also makes each attack's module a child of this
    /// NPC.
    /// </summary>
    void Start()
    {
        this.IncrementAssetUserCountForBotItems();
    }

    /// <summary>
    /// The spine reset runs before the state switch, so the aim offset LateUpdate applies is
    /// rebuilt each frame rather than stacked onto last frame's.
    /// </summary>
    void Update()
    {
        DerotateSpineBase();
        switch (this.animState)
        {
            // Removing the attack effect on every Move frame means an attack effect only lasts
            // through Attack and React.
            case AnimState.Move:
                {
                    this.RemoveAttackEffect();
                    this.MoveUpdate();
                    this.BlendOutPartialAnim();
                }
                break;
            case AnimState.Die:
                break;
            case AnimState.Despawn:
                break;
            // Attack and React track the clip on layer 2. When it finishes, a queued loop clip is
            // force-played and the state is kept; with nothing queued, the state returns to Move
            // and layers 2 and 5 fade over 0.5 seconds. With nothing playing on layer 2, the state
            // drops straight to Move. MoveUpdate runs in every case so the legs keep moving.
            case AnimState.Attack:
            case AnimState.React:
                {
                    string animName;
                    if (this.animationController.GetAnimPlayingOnLayer(2, out animName))
                    {
                        if (this.animationController.IsAnimFinished(animName) && animationController.IsAnimFinishedOnLayer(2))
                        {
                            this.animationController.GetAnimPlayingOnLayer(2, out animName);
                            if (this.nextAnim != null)
                            {
                                this.animationController.ForcePlayAnim(this.nextAnim.m_AnimName);
                                this.nextAnim = null;
                            }
                            else
                            {
                                if (this.animState == AnimState.React)
                                {
                                    this.RemoveAttackEffect();
                                }
                                this.animState = AnimState.Move;
                                this.BlendOutPartialAnim(0.5f);
                            }
                        }
                    }
                    else
                    {
                        this.animState = AnimState.Move;
                    }
                    this.MoveUpdate();
                }
                break;
            // One-shot full-body clips on layer 0: once the current clip reports finished, the
            // state returns to Move and Idle is requested.
            case AnimState.IdleExtra:
            case AnimState.Spawn:
            case AnimState.Alerted:
            case AnimState.Taunt:
                {
                    string animName;
                    if (this.animationController.GetAnimPlayingOnLayer(0, out animName) && this.animationController.IsAnimFinished(animName))
                    {
                        this.animState = AnimState.Move;
                        this.animationController.PlayAnim(this.AnimNames.Idle);
                    }
                }
                break;
            // Each of the next four states has its own method that steps through its clip sequence
            // and returns to Move at the end.
            case AnimState.Jump:
                {
                    this.JumpUpdate();
                }
                break;
            case AnimState.Knockback:
                {
                    this.KnockbackUpdate();
                }
                break;
            case AnimState.KnockedDown:
                {
                    this.KnockedDownAnimUpdate();
                }
                break;
            case AnimState.Stunned:
                {
                    this.StunnedAnimUpdate();
                }
                break;
            case AnimState.CriticalDamaged:
                {
                    this.CriticalDamagedAnimUpdate();
                }
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Runs only in Attack with a target, a weapon rig and a spine bone. It finds the per-axis
    /// angle between the weapon's base-to-muzzle line and the base-to-target line, then turns the
    /// spine by it so the whole upper body brings the gun onto the target. For example, a
    /// difference of (12, -5) with an AimTiltAngle of 2 turns the spine by Euler(10, -5, 0).
    /// </summary>
    protected void LateUpdate()
    {
        if (this.weaponRig != null && this.animState == AnimState.Attack && this.spineBaseBone != null && this.targetInfo != null && this.targetInfo.HasTarget)
        {
            Vector3 aimAt = this.targetInfo.TargetCenterPosition;
            GameObject weaponBase = GetWeaponBase();
            GameObject weaponMuzzle = GetWeaponMuzzle();
            if (weaponBase != null && weaponMuzzle != null)
            {
                Vector3 flatMuzzleDir = (weaponMuzzle.transform.position - weaponBase.transform.position).normalized;
                Vector2 angles = GetXYAngles(flatMuzzleDir, (aimAt - weaponBase.transform.position).normalized);

                // Without a valid, non-null attack entry for the current index, no tilt is
                // subtracted.
                if (this.currWeaponIdx < this.Attacks.Length && this.currWeaponIdx >= 0 && this.Attacks[this.currWeaponIdx] != null)
                {
                    angles.x -= this.Attacks[this.currWeaponIdx].AimTiltAngle;
                }

                Quaternion rot = Quaternion.Euler(angles.x, angles.y, 0f);
                this.spineBaseBone.rotation *= rot;
                this.spineBaseBoneRotationMod *= rot;
            }
        }
    }

    /// <summary>
    /// Picks locomotion clips from the horizontal speed and the heading relative to facing. For
    /// example, facing yaw 90 with velocity (0, 0, 1) gives a heading of 0 and a stickDir of -90,
    /// which lands in the sideways band and sets ToLeft.
    /// </summary>
    private void MoveUpdate()
    {
        Vector3 velocity = this.velocity;
        float stickDirTarget = 0f;
        float stickSpeed = VectorUtils.MagnitudeXZ(velocity);
        // Below 0.1 the heading is treated as straight ahead (0), so a nearly stopped NPC never
        // picks a side or back direction from noise.
        if (stickSpeed > 0.1f)
        {
            stickDirTarget = Mathf.DeltaAngle(this.transform.rotation.eulerAngles.y, Mathf.Atan2(velocity.x, velocity.z) * Mathf.Rad2Deg);
        }

        // Degrees per second of yaw change since the last MoveUpdate; for example, 3 degrees over
        // a 0.02 second frame gives 150.
        float turnAmount = Mathf.DeltaAngle(this.lastFacingDir, this.transform.rotation.eulerAngles.y) / Time.deltaTime;
        this.lastFacingDir = this.transform.rotation.eulerAngles.y;
        if (float.IsNaN(this.stickDir) || stickSpeed < this.MoveSpeed - this.StaticMoveTol)
        {
            this.stickDir = stickDirTarget;
        }
        else
        {
            this.stickDir = MathExtensions.WrapAngleDegreesSigned(this.stickDir);
            this.stickDir = stickDirTarget;
        }

        // Cleared first because SetMovementFlag only ORs bits in.
        this.movementFlags = MovementFlags.None;

        // A speed exactly equal to StaticMoveTol sets neither ToMove nor ToStatic, so no
        // locomotion clip is requested that frame and only the blend values update.
        if (stickSpeed > this.StaticMoveTol)
        {
            this.SetMovementFlag(MovementFlags.ToMove);
        }
        else if (stickSpeed < this.StaticMoveTol)
        {
            this.SetMovementFlag(MovementFlags.ToStatic);
        }

        if (Mathf.Abs(this.stickDir) < (this.ForwardAng - this.ForwardTol))
        {
            this.SetMovementFlag(MovementFlags.ToForwards);
        }

        if (Mathf.Abs(this.stickDir) > (180f - (this.BackwardAng - this.BackwardTol)))
        {
            this.SetMovementFlag(MovementFlags.ToBackwards);
        }

        // A stickDir in one of the gap bands, for example 40 with the defaults, gets no direction
        // flag; with ToMove set, no clip is requested and whatever is already playing continues.
        if (Mathf.Abs(this.stickDir) > (this.ForwardAng + this.ForwardTol) && Mathf.Abs(this.stickDir) < (180f - (this.BackwardAng + this.BackwardTol)))
        {
            if (this.stickDir < 0f)
            {
                this.SetMovementFlag(MovementFlags.ToLeft);
            }
            else if (this.stickDir > 0f)
            {
                this.SetMovementFlag(MovementFlags.ToRight);
            }
        }

        // Turning in place is only considered while static: above RotateTol degrees per second it
        // flags a right turn, and below minus RotateTol a left turn.
        if (this.TestMovementFlag(MovementFlags.ToStatic))
        {
            if (turnAmount > this.RotateTol)
            {
                this.SetMovementFlag(MovementFlags.ToRotateRight);
            }
            else if (turnAmount < -this.RotateTol)
            {
                this.SetMovementFlag(MovementFlags.ToRotateLeft);
            }
        }

        // Sideways shuffles take priority over forwards and backwards; the flag ranges above
        // already keep those from overlapping.
        if (this.TestMovementFlag(MovementFlags.ToMove))
        {
            if (this.TestMovementFlag(MovementFlags.ToLeft) || this.TestMovementFlag(MovementFlags.ToRight))
            {
                if (this.TestMovementFlag(MovementFlags.ToLeft))
                {
                    this.animationController.PlayAnim(this.AnimNames.ShuffleLeft);
                }
                else if (this.TestMovementFlag(MovementFlags.ToRight))
                {
                    this.animationController.PlayAnim(this.AnimNames.ShuffleRight);
                }
            }
            else if (this.TestMovementFlag(MovementFlags.ToForwards))
            {
                // Both the walk and the run clip are requested; the forward and backward depth
                // blend values updated at the end of this method are what the controller has to
                // weigh them with.
                this.animationController.PlayAnim(this.AnimNames.WalkForwards, -1);
                this.animationController.PlayAnim(this.AnimNames.RunForwards, -1);
            }
            else if (this.TestMovementFlag(MovementFlags.ToBackwards))
            {
                this.animationController.PlayAnim(this.AnimNames.WalkBackwards, -1);
                this.animationController.PlayAnim(this.AnimNames.RunBackwards, -1);
            }
        }
        else if (this.TestMovementFlag(MovementFlags.ToStatic))
        {
            if (this.TestMovementFlag(MovementFlags.ToRotateRight))
            {
                this.animationController.PlayAnim(this.AnimNames.StationaryTurnRight);
            }
            else if (this.TestMovementFlag(MovementFlags.ToRotateLeft))
            {
                this.animationController.PlayAnim(this.AnimNames.StationaryTurnLeft);
            }
            else
            {
                // If Idle is already playing, layer 1 is faded out before Idle is requested again.
                if (this.animationController.IsAnimPlaying(this.AnimNames.Idle))
                {
                    this.BlendOutRunWalkDepthAnim();
                }
                this.animationController.PlayAnim(this.AnimNames.Idle);
            }
        }

        // Runs on every Move frame, including static ones, so the blend values ease back toward
        // zero when the NPC stops.
        this.BlendVisualRunSpeed(stickSpeed);
    }

    /// <summary>
    /// Counts the NPC as grounded if the controller says so or its last move collided below. The
    /// clips run Launch, then the up pose, then Fall, then Landing, and back to Move with Idle.
    /// Launch and Landing hand over once GetAnimTime, called with true, returns more than 0.9; the
    /// air clips hand over on falling velocity or touching ground.
    /// </summary>
    private void JumpUpdate()
    {
        this.isGrounded = false;
        if (this.characterController.isGrounded || (this.characterController.collisionFlags & CollisionFlags.Below) != 0)
        {
            this.isGrounded = true;
        }

        string animName;
        if (this.animationController.GetAnimPlayingOnLayer(0, out animName))
        {
            float animTime = this.animationController.GetAnimTime(animName, true);
                
            if (animName == this.AnimNames.JumpLaunch)
            {
                if (animTime > 0.9f)
                {
                    this.animationController.PlayAnim(this.AnimNames.JumpAirbourne02);
                }
            }
            else if (animName == this.AnimNames.JumpAirbourne02)
            {
                if (this.GetVelocity().y < 0f) // Only do this once falling
                {
                    this.animationController.PlayAnim(this.AnimNames.JumpAirbourne03);
                }

                // Reaching the ground during the up pose goes straight to Landing; if the NPC is
                // also falling that frame, Landing is requested after Fall, so the Landing request
                // comes last.
                if (this.isGrounded) 
                {
                    this.animationController.PlayAnim(this.AnimNames.JumpLanding);
                }
            }
            else if (animName == this.AnimNames.JumpAirbourne03) // Fall
            {
                if (this.isGrounded)
                {
                    this.animationController.PlayAnim(this.AnimNames.JumpLanding);
                }
            }
            else if (animName == this.AnimNames.JumpLanding)
            {
                if (animTime > 0.9f)
                {
                    this.animState = AnimState.Move;
                    this.animationController.PlayAnim(this.AnimNames.Idle);
                }
            }
        }

    }

    /// <summary>
    /// Nothing here moves on from KnockedDown01A; the KnockedDownEnd action force-plays 01C, and
    /// only once 01C finishes does the state return to Move.
    /// </summary>
    private void KnockedDownAnimUpdate()
    {
        string animName;
        if (this.animationController.GetAnimPlayingOnLayer(0, out animName))
        {
            if (animName.Equals(this.AnimNames.KnockedDown01C))
            {
                if (this.animationController.IsAnimFinished(animName))
                {
                    this.animState = AnimState.Move;
                    this.animationController.PlayAnim(this.AnimNames.Idle);
                }
            }
        }
    }

    /// <summary>
    /// Works like the knocked-down update: the state waits for StunnedEnd to force Stunned01C, then
    /// returns to Move when that clip finishes.
    /// </summary>
    private void StunnedAnimUpdate()
    {
        string animName;
        if (this.animationController.GetAnimPlayingOnLayer(0, out animName))
        {
            if (animName.Equals(this.AnimNames.Stunned01C))
            {
                if (this.animationController.IsAnimFinished(animName))
                {
                    this.animState = AnimState.Move;
                    this.animationController.PlayAnim(this.AnimNames.Idle);
                }
            }
        }
    }

    /// <summary>
    /// The In clip moves on by itself to the Loop clip. The Loop clip holds until the
    /// CriticalDamagedEnd action forces Out, and Out finishing returns the state to Move.
    /// </summary>
    private void CriticalDamagedAnimUpdate()
    {
        string animName;
        if (this.animationController.GetAnimPlayingOnLayer(0, out animName))
        {
            if (animName.Equals(this.AnimNames.FullBodyCriticalDamagedIn))
            {
                if (this.animationController.IsAnimFinished(animName))
                {
                    this.animationController.PlayAnim(this.AnimNames.FullBodyCriticalDamagedLoop);
                }
            }

            if (animName.Equals(this.AnimNames.FullBodyCriticalDamagedOut))
            {
                if (this.animationController.IsAnimFinished(animName))
                {
                    this.animState = AnimState.Move;
                    this.animationController.PlayAnim(AnimNames.Idle);
                }
            }
        }
    }

    // This needs to be here to be called
    [RPC]
    public void DoKnockback(Vector3 dir, float power)
    {
    }

    /// <summary>
    /// Knockback01A moves on to 01B once its time passes 0.9. 01B holds until the KnockbackEnd
    /// action forces 01C, and 01C passing 0.9 returns the state to Move.
    /// </summary>
    private void KnockbackUpdate()
    {
        string animName;
        if (this.animationController.GetAnimPlayingOnLayer(0, out animName))
        {
            float animTime = this.animationController.GetAnimTime(animName, true);
            if (animName == this.AnimNames.Knockback01A)
            {
                if (animTime > 0.9f)
                {
                    this.animationController.PlayAnim(this.AnimNames.Knockback01B);
                }
            }
            else if (animName == this.AnimNames.Knockback01C)
            {
                if (animTime > 0.9f)
                {
                    this.animState = AnimState.Move;
                    this.animationController.PlayAnim(this.AnimNames.Idle);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same bone and weapon-rig conditions as LateUpdate, so the reset only happens where
    /// aiming could have applied a rotation. It sets the world rotation to identity.
    /// </summary>
    protected void DerotateSpineBase()
    {
        if (this.spineBaseBone == null || this.weaponRig == null) return;

        this.spineBaseBone.rotation = Quaternion.identity;
        this.spineBaseBoneRotationMod = Quaternion.identity;
    }

    /// <summary>
    /// Takes the per-axis angles of both directions and wraps each difference into the signed
    /// range, giving the shorter turn. For example, a start yaw of 170 and a target yaw of -170
    /// give 20, not -340.
    /// </summary>
    public Vector2 GetXYAngles(Vector3 start, Vector3 target)
    {
        Vector2 startAngle = start.GetXYAngles();
        Vector2 endAngle = target.GetXYAngles();
        endAngle.x = MathExtensions.WrapAngleDegreesSigned(endAngle.x - startAngle.x);
        endAngle.y = MathExtensions.WrapAngleDegreesSigned(endAngle.y - startAngle.y);
        return endAngle;
    }

    /// <summary>
    /// Stores a velocity despite the parameter name; MoveUpdate reads it for locomotion and
    /// JumpUpdate reads its y to detect falling.
    /// </summary>
    public void SetVelocity(Vector3 pos)
    {
        this.velocity = pos;
    }

    public Vector3 GetVelocity()
    {
        return this.velocity;
    }

    /// <summary>
    /// Moves both blend values toward the current speed at a frame-compensated rate of 10, with
    /// each frame's step bounded by plus or minus maxChangePerSecond times deltaTime. While layer 0
    /// plays a move clip the bound is 10 per second; for example, going from 0 to a speed of 15
    /// then takes at least 1.5 seconds.
    /// </summary>
    protected void BlendVisualRunSpeed(float currentVelocity)
    {
        float maxChangePerSecond = 100;
        AnimationController.LayerInfo layerInfo = this.animationController.GetAnimationLayerInfo(0);
        if (layerInfo != null && layerInfo.m_AnimationData.IsMoveAnim())
        {
            // Only smooth while moving around
            maxChangePerSecond = 10;
        }

        this.forwardsDepthBlend.m_CurrentValue = MathExtensions.LerpMinMax(this.forwardsDepthBlend.m_CurrentValue, currentVelocity, MathExtensions.FrameCompensatedInterpRate(10f, Time.deltaTime), -(maxChangePerSecond * Time.deltaTime), (maxChangePerSecond * Time.deltaTime));
        this.backwardsDepthBlend.m_CurrentValue = MathExtensions.LerpMinMax(this.backwardsDepthBlend.m_CurrentValue, currentVelocity, MathExtensions.FrameCompensatedInterpRate(10f, Time.deltaTime), -(maxChangePerSecond * Time.deltaTime), (maxChangePerSecond * Time.deltaTime));
    }

    /// <summary>
    /// Stores the target for LateUpdate's aiming and also passes the id to the module controller,
    /// so the module controller must already exist.
    /// </summary>
    public void SetTargetInfo(bool hasTarget, Vector3 targetCenterPos, uLink.NetworkViewID targetId)
    {
        this.targetInfo.HasTarget = hasTarget;
        this.targetInfo.TargetCenterPosition = targetCenterPos;
        this.targetInfo.TargetId = targetId;
        this.moduleController.SetTarget(targetId);
    }

    /// <summary>
    /// True when any bit of the given flag is set in the public flags field.
    /// </summary>
    private bool TestFlag(Flags flag)
    {
        return ((this.flags & flag) != (Flags)0);
    }

    /// <summary>
    /// Runs once per enable. It enters the Spawn state, which Update leaves once the layer-0 clip
    /// finishes, and falls back to Idle when there is no Spawn clip. A spawn timeline is preferred;
    /// otherwise the VFX prefab plays at the NPC's position, turned only by its yaw.
    /// </summary>
    private void PlaySpawnAnim()
    {
        if (this.hasSpawnAnimPlayed)
        {
            return;
        }

        this.hasSpawnAnimPlayed = true;
        this.animState = AnimState.Spawn;
        if (this.animationController.HasAnim(this.AnimNames.Spawn))
        {
            this.animationController.PlayAnim(this.AnimNames.Spawn);
        }
        else
        {
            this.animationController.PlayAnim(this.AnimNames.Idle);
        }

        if (this.animationController.HasAnim(this.AnimNames.AdditionalSpawn))
        {
            this.animationController.PlayAnim(this.AnimNames.AdditionalSpawn);
        }

        this.animationComponent.Sample(); //need to sample so the node can be found below to position the early spawn VFX

        if (this.spawnEffectData != null)
        {
            Timeline.Play(this.spawnEffectData, this.gameObject);
        }
        else
        {
            GameObject vfx = this.spawnVFXTimeline;
            if (vfx)
            {
                VisualEffect.Play(vfx, this.transform.position, Quaternion.Euler(0.0f, this.transform.rotation.eulerAngles.y, 0.0f), 0, this.gameObject, this.gameObject, null);
            }
        }
    }

    // This is here because the client calls it, the client needs the RPCs to be
    // defined so it can call them
    [RPC]
    private void RpcAction(byte actionId, byte weaponIdx, byte stageIdx)
    {
        // actionId holds an NPCActionId cast to a byte, and unknown ids are ignored. The End
        // actions only act while the matching state is still active, so an End that arrives after
        // a different action has taken over does nothing.
        switch (actionId)
        {
            default:
                break;
            case (byte)NPCActionId.Attack:
                {
                    // The indices are stored before the bounds check, so later projectile and
                    // impact calls use them even if no clip is found.
                    this.currWeaponIdx = weaponIdx;
                    this.currStageIdx = stageIdx;

                    AnimationData animToPlay = null;
                    // Byte indices can't be negative, so only the upper bounds are checked. The
                    // start clip plays now and the loop clip waits in nextAnim until Update sees
                    // the start clip end on layer 2.
                    if (weaponIdx < this.Attacks.Length)
                    {
                        NpcSharedAttackData attackData = this.Attacks[weaponIdx];
                        if (stageIdx < attackData.stages.Length)
                        {
                            NpcSharedAttackData.Stages stageData = attackData.stages[stageIdx];
                            animToPlay = stageData.animStart;
                            this.nextAnim = stageData.animLoop;

                            this.AddAttackEffect();
                        }
                    }

                    // When no start clip is found, the state is left as it was and the failure is
                    // logged with both indices.
                    if (animToPlay == null)
                    {
                        Logger.Error(GameLog.NPC, "RpcAction: Anim not found for " + this.gameObject + " weaponIdx=" + weaponIdx + " stageIdx=" + stageIdx);
                    }
                    else
                    {
                        this.animState = AnimState.Attack;
                        this.animationController.ForcePlayAnim(animToPlay.m_AnimName);
                    }
                }
                break;
            // With an exit clip, the state stays Attack until Update sees that clip end on layer
            // 2; without one, an Attack state drops straight to Move.
            case (byte)NPCActionId.AttackEnd:
                {
                    AnimationData animToPlay = null;
                    if (weaponIdx < this.Attacks.Length && stageIdx < this.Attacks[weaponIdx].stages.Length)
                    {
                        NpcSharedAttackData.Stages stageData = this.Attacks[weaponIdx].stages[stageIdx];
                        animToPlay = stageData.animExit;
                    }

                    if (animToPlay != null)
                    {
                        this.animationController.ForcePlayAnim(animToPlay.m_AnimName);
                    }
                    else if (this.animState == AnimState.Attack)
                    {
                        this.animState = AnimState.Move;
                    }

                    this.RemoveAttackEffect();
                }
                break;
            // Buffets plays only when the flag is on, the previous buffet has finished and the NPC
            // is not in Knockback or Attack, so hits don't cut into those clips. The hit effect
            // plays whenever the prefab is set.
            case (byte)NPCActionId.React:
                {
                    if (this.TestFlag(Flags.PlayBuffets))
                    {
                        if (this.animationController.IsAnimFinished(this.AnimNames.Buffets))
                        {
                            if (this.animState != AnimState.Knockback && this.animState != AnimState.Attack)
                            {
                                this.animationController.ForcePlayAnim(this.AnimNames.Buffets);
                            }
                        }
                    }

                    if (hitEffect)
                    {
                        VisualEffect.Play(hitEffect, this.gameObject);
                    }
                }
                break;

            // The NPC enters Jump only when a launch clip exists; either way the attack effect and
            // partial layers are cleared.
            case (byte)NPCActionId.Jump:
                {
                    if(this.animationController.HasAnim(this.AnimNames.JumpLaunch))
                    {
                        this.animState = AnimState.Jump;
                        this.animationController.PlayAnim(this.AnimNames.JumpLaunch);
                    }
                    this.RemoveAttackEffect();
                    this.BlendOutPartialAnim();
                }
                break;
            // Requests Landing; JumpUpdate turns that into a return to Move only while the state
            // is still Jump.
            case (byte)NPCActionId.JumpEnd:
                {
                    this.animationController.PlayAnim(this.AnimNames.JumpLanding);
                }
                break;
            // Disabling the character controller stops further collision moves. The Die state
            // makes Update skip all per-frame work, and the death effect and any DeathEffect
            // component play once.
            case (byte)NPCActionId.Die:
                {
                    this.characterController.enabled = false;

                    this.RemoveAlertEffect();
                    this.RemoveAttackEffect();

                    this.animState = AnimState.Die;
                    this.BlendOutPartialAnim(0.1f);

                    this.animationController.PlayAnim(this.AnimNames.Death);

                    VisualEffect.Play(deathEffect, this.gameObject);
                    if (this.deathEffectComponent)
                    {
                        this.deathEffectComponent.Play();
                    }
                }
                break;
            case (byte)NPCActionId.Spawn:
                {
                    this.PlaySpawnAnim();
                }
                break;
            // All six layers, 0 to 5, are stopped so nothing stays layered over the Despawn clip.
            // The VFX is placed at the spine base node, which must exist under this object.
            case (byte)NPCActionId.Despawn:
                {
                    this.RemoveAlertEffect();

                    this.animState = AnimState.Despawn;
                    if (this.animationController.HasAnim(this.AnimNames.Despawn))
                    {
                        this.animationController.StopAnimOnLayer(2);
                        this.animationController.StopAnimOnLayer(0);
                        this.animationController.StopAnimOnLayer(1);
                        this.animationController.StopAnimOnLayer(4);
                        this.animationController.StopAnimOnLayer(3);
                        this.animationController.StopAnimOnLayer(5);
                        this.animationController.PlayAnim(this.AnimNames.Despawn);
                    }
                    else
                    {
                        this.animationController.PlayAnim(this.AnimNames.Idle);
                    }

                    if (this.spawnVFXTimeline != null)
                    {
                        GameObject vfx = this.spawnVFXTimeline;
                        if(vfx) { 
                            GameObject spineBase = this.gameObject.FindChildGameObjectByName("T_SH_spineBaseJ", true);
                            VisualEffect.Play(vfx, spineBase.transform.position, Quaternion.Euler(0.0f, this.transform.rotation.eulerAngles.y, 0.0f), 0, this.gameObject, this.gameObject, null);
                        }
                    }
                }
                break;
            // Alerted plays the clip and enters a state that returns to Move when it ends, while
            // AlertedQuick only adds the effect.
            case (byte)NPCActionId.Alerted:
                this.AddAlertEffect();
                this.animState = AnimState.Alerted;
                this.animationController.PlayAnim(this.AnimNames.Alerted);
                break;
            case (byte)NPCActionId.AlertedQuick:
                this.AddAlertEffect();
                break;
            case (byte)NPCActionId.AlertedCancel:
                this.RemoveAlertEffect();
                break;
            // Evade and Idle only clear the alert effect here; neither changes animState.
            case (byte)NPCActionId.Evade:
                this.RemoveAlertEffect();
                break;
            case (byte)NPCActionId.Idle:
                this.RemoveAlertEffect();
                break;
            // Forced so it replaces the current clip at once; Update returns to Move when it
            // finishes.
            case (byte)NPCActionId.IdleExtra:
                this.animState = AnimState.IdleExtra;
                this.animationController.ForcePlayAnim(this.AnimNames.IdleExtra);
                break;
            // Each reaction below force-plays its first clip and fades the partial layers over
            // 0.25 seconds, so upper-body clips don't stay layered over the full-body reaction.
            case (byte)NPCActionId.Knockback:
                {
                    this.animState = AnimState.Knockback;
                    this.animationController.ForcePlayAnim(this.AnimNames.Knockback01A);
                    this.BlendOutPartialAnim(0.25f);
                }
                break;
            case (byte)NPCActionId.KnockbackEnd:
                {
                    if (this.animState == AnimState.Knockback)
                    {
                        this.animationController.ForcePlayAnim(this.AnimNames.Knockback01C);
                    }
                }
                break;
            case (byte)NPCActionId.KnockedDown:
                {
                    this.animState = AnimState.KnockedDown;
                    this.animationController.ForcePlayAnim(this.AnimNames.KnockedDown01A);
                    this.BlendOutPartialAnim(0.25f);
                }
                break;
            case (byte)NPCActionId.KnockedDownEnd:
                {
                    if (this.animState == AnimState.KnockedDown)
                    {
                        this.animationController.ForcePlayAnim(this.AnimNames.KnockedDown01C);
                    }
                }
                break;
            case (byte)NPCActionId.Stunned:
                {
                    this.animState = AnimState.Stunned;
                    this.animationController.ForcePlayAnim(this.AnimNames.Stunned01A);
                    this.BlendOutPartialAnim(0.25f);
                }
                break;
            case (byte)NPCActionId.StunnedEnd:
                {
                    if (this.animState == AnimState.Stunned)
                    {
                        this.animationController.ForcePlayAnim(this.AnimNames.Stunned01C);
                    }
                }
                break;
            case (byte)NPCActionId.CriticalDamagedStart:
                {
                    this.animState = AnimState.CriticalDamaged;
                    this.animationController.ForcePlayAnim(this.AnimNames.FullBodyCriticalDamagedIn);
                    this.BlendOutPartialAnim(0.25f);
                }
                break;
            case (byte)NPCActionId.CriticalDamagedEnd:
                {
                    if (this.animState == AnimState.CriticalDamaged)
                    {
                        this.animationController.ForcePlayAnim(this.AnimNames.FullBodyCriticalDamagedOut);
                    }
                }
                break;
        }
    }

    // This RPC is here so the server and client can share it, ideally it wouldn't be
    // here.
    [RPC]
    public void LaunchProjectile(Vector3 muzzlePos, Vector3 dir, ProjectileTargetData id)
    {
        // Relies on currWeaponIdx from an earlier Attack action; it does nothing without an attack
        // entry, a valid module uid and a known module.
        if (this.currWeaponIdx < 0 || this.Attacks == null || this.Attacks[this.currWeaponIdx] == null)
        {
            return;
        }

        int moduleId = this.Attacks[this.currWeaponIdx].uidModule;
        if (!UidUtils.IsUidValid(moduleId))
        {
            return;
        }


        ModuleData md = ModuleManager.GetModule(moduleId);
        if (md == null) { return; }

        // Nothing is launched when the target data does not resolve to a target object.
        UidUtils.ResolvedFnTu parsedFn = new UidUtils.ResolvedFnTu(id);
        if (parsedFn.m_Target != null)
        {
            Vector3 adjustedMuzzlePos = muzzlePos;
            // dir is used as a point to aim at: the launch direction is that point minus the
            // muzzle position sent in.
            Vector3 adjustedMuzzleDir = dir - muzzlePos;

            // Adjust to Bot weapon muzzle if necessary
            GameObject sourceObjForProjectile = this.gameObject;
            // With a weapon rig, the projectile is sourced from the rig and starts at the rig's
            // muzzle node, so it leaves the visible gun rather than the position sent in.
            if (this.weaponRig != null)
            {
                sourceObjForProjectile = this.weaponRig;
                GameObject weaponMuzzle = GetWeaponMuzzle();
                if (weaponMuzzle)
                {
                    adjustedMuzzlePos = weaponMuzzle.transform.position;
                }
            }

            if (md.m_ProjectilePrefab == null)
            {
                Logger.Warning(GameLog.NPC, "NPCClient::LaunchProjectile() Missing projectile prefab from " + md.name);
                return;
            }

            bool isTracer = false;

            Projectile projectileComponent = md.m_ProjectilePrefab.GetComponent<Projectile>();
            if (projectileComponent == null) { return; }

            // For parabolic shots, the launch direction is corrected for the moved muzzle. The
            // angle between the old and new lines to the aim point is taken, the direction is
            // pitched by AimTiltAngle minus the x difference and yawed by the negated y
            // difference, using axes built from cross products with world up.
            if (projectileComponent.m_Type == Projectile.Type.Parabolic)
            {
                Vector3 dirToTarget = (dir - muzzlePos).normalized;
                Vector3 trueDirToTarget = (dir - adjustedMuzzlePos).normalized;
                Vector2 angles = GetXYAngles(dirToTarget, trueDirToTarget);
                Vector3 yAxis = Vector3.Cross(adjustedMuzzleDir, Vector3.up);
                Vector3 xAxis = -Vector3.Cross(adjustedMuzzleDir, yAxis);
                adjustedMuzzleDir = Vector3.RotateTowards(adjustedMuzzleDir, xAxis, Mathf.Deg2Rad * (this.Attacks[this.currWeaponIdx].AimTiltAngle - angles.x), 0f);
                adjustedMuzzleDir = Vector3.RotateTowards(adjustedMuzzleDir, yAxis, Mathf.Deg2Rad * -angles.y, 0f);
            }

            //Instantiate
            if(projectileComponent.m_Type == Projectile.Type.Tracer)
            {
                // The primary tracer's range is the distance to the centre of the target
                // collider's bounds, less 0.5.
                GameObject muzzleVFX = null;
                GameObject impactVFX = null;
                muzzleVFX = md.m_ProjectileVFXPrefab;
                impactVFX = md.m_ImpactVFXPrefab;
                float range = (parsedFn.m_Target.collider.bounds.center - adjustedMuzzlePos).magnitude - 0.5f;
                Projectile.Launch(
                    sourceObjForProjectile //source
                    , md.m_ProjectilePrefab //md.m_ProjectilePrefab
                    , adjustedMuzzlePos //md.m_MuzzlePos
                    , VectorUtils.AlignToDir(adjustedMuzzleDir) //rotation
                    , range //range
                    , parsedFn.m_Target //targetId
                    , moduleId//muzzleIndex
                    , false //isTickIndex
                    , parsedFn.m_Target.collider.bounds.IntersectRay(new Ray(adjustedMuzzlePos, adjustedMuzzleDir))
                    , muzzleVFX //muzzleFlashVFXPrefab
                    , null //impactMarkDecalPrefabs
                    , impactVFX //impactVFXPrefab
                    , null //impactVFXPrefabs
                    , null //impactSound
                    , null //namesForAudio
                    , null //attachToGO
                    , null //vfxPrefabs
                );

                // Launch the extra shotgun pellets
                NpcSharedAttackData attackData = this.Attacks[this.currWeaponIdx];
                // Adds ConeMaxTracersPerShot minus one untargeted tracers, each turned by random
                // pitch and yaw within half of ConeAngle. For example, 5 tracers per shot with a
                // 20 degree cone adds 4 extra, each within plus or minus 10 degrees; a value of 1
                // or less adds none.
                for (int i = attackData.stages[this.currStageIdx].ConeMaxTracersPerShot - 1; i > 0; i--)
                {
                    Vector3 coneDirection = adjustedMuzzleDir;
                    float coneDeviationAngle = attackData.stages[this.currStageIdx].ConeAngle * 0.5f;
                    coneDirection = (Quaternion.Euler(UnityEngine.Random.Range(-coneDeviationAngle, coneDeviationAngle), UnityEngine.Random.Range(-coneDeviationAngle, coneDeviationAngle), 0f) * coneDirection);

                    Projectile.LaunchTracerNoTarget(
                        sourceObjForProjectile //source
                        , md.m_ProjectilePrefab //md.m_ProjectilePrefab
                        , adjustedMuzzlePos //md.m_MuzzlePos
                        , VectorUtils.AlignToDir(coneDirection) //rotation
                        , range //range
                        , moduleId//muzzleIndex
                        , false //isTickIndex
                        , parsedFn.m_Target.collider.bounds.IntersectRay(new Ray(adjustedMuzzlePos, coneDirection))
                        , muzzleVFX //muzzleFlashVFXPrefab
                        , null //impactMarkDecalPrefabs
                        , impactVFX //impactVFXPrefab
                        , null //impactVFXPrefabs
                        , null //impactSound
                        , null //namesForAudio
                        , null //attachToGO
                        , null //vfxPrefabs
                    );
                }

                isTracer = true;
            }

            // Every type except Tracer uses the targeted launch, with unit damage and ammo scales
            // and the parsed target.
            if (!isTracer)
            {
                Projectile.Launch(
                    sourceObjForProjectile //source
                    , 0 //furionFlags
                    , md.m_ProjectilePrefab //md.m_ProjectilePrefab
                    , adjustedMuzzlePos //md.m_MuzzlePos
                    , VectorUtils.AlignToDir(adjustedMuzzleDir) //rotation
                    , moduleId//muzzleIndex
                    , false //isTickIndex
                    , 0 //sourceProxyEnergy
                    , 0f //furionBoost
                    , 1f //damageScale
                    , 1f //ammoBonus
                    , false //isPilot
                    , null //gimmicRef
                    , parsedFn //target
                    , false
                );
            }

            // The muzzle flash plays on the same object the projectile was sourced from.
            if (md.m_MuzzleFlashVFXPrefab)
            {
                VisualEffect.Play(md.m_MuzzleFlashVFXPrefab, sourceObjForProjectile, (string)null);
            }
        }
    }

    /// <summary>
    /// These pull RPCs have empty bodies, so the calls they receive have no effect on this side.
    /// </summary>
    [RPC]
    public void PullToPosition(Vector3 v3Pos, float range, float pullSpeed) { }

    [RPC]
    public void PullToViewID(uLink.NetworkViewID viewId, float range, float pullSpeed) { }

    [RPC]
    public void StopPullEffect() { }

    /// <summary>
    /// Fades layers 2 and 5, the partial layers the Attack and React states play on, to zero weight
    /// over the given time.
    /// </summary>
    private void BlendOutPartialAnim(float duration = 0.25f)
    {
        this.animationController.BlendAnimOnLayer(2, 0.0f, duration, true);
        this.animationController.BlendAnimOnLayer(5, 0.0f, duration, true);
    }

    /// <summary>
    /// Fades layer 1 to zero over a fixed 0.2 seconds.
    /// </summary>
    private void BlendOutRunWalkDepthAnim(float duration = 0.25f)
    {
        this.animationController.BlendAnimOnLayer(1, 0.0f, 0.2f, true);
    }

    /// <summary>
    /// The muzzle node; together with the base node below, LateUpdate treats the line from base to
    /// muzzle as the barrel direction.
    /// </summary>
    private GameObject GetWeaponMuzzle()
    {
        return this.weaponRig != null ? this.weaponRig.FindChildGameObjectByName("Loc_TargetingB", true) : null;
    }

    private GameObject GetWeaponBase()
    {
        return this.weaponRig != null ? this.weaponRig.FindChildGameObjectByName("Loc_TargetingA", true) : null;
    }

    /// <summary>
    /// Uses the current weapon and stage indices. It posts the stage's impact sound on the target,
    /// then places the impact VFX at the point nearest this NPC's collider centre on each enabled
    /// CharacterController or BoxCollider under the target's parent. The type check is exact, so
    /// subclasses are skipped; with no colliders at all, the VFX plays on the target itself.
    /// </summary>
    [RPC]
    public void DoAttackImpactFX(uLink.NetworkViewID targetId)
    {
        uLink.NetworkView target = uLink.NetworkView.Find(targetId);

        if (target && target.gameObject)
        {
            NpcSharedAttackData.Stages stageData = this.Attacks[this.currWeaponIdx].stages[this.currStageIdx];

            AudioManager.PostEvent("NPCs/" + AudioParams.CharacterNameForAudio + "/" + stageData.impactSound, target.gameObject);

            int moduleUid = this.Attacks[this.currWeaponIdx].uidModule;
            if(UidUtils.IsUidValid(moduleUid))
            {
                ModuleData md = ModuleManager.GetModule(moduleUid);
                if (md && md.m_ImpactVFXPrefab != null)
                {
                    Collider[] targetColliders = target.gameObject.transform.parent.GetComponentsInChildren<Collider>(false);
                    if (targetColliders != null && targetColliders.Length > 0)
                    {
                        foreach (Collider collider in targetColliders)
                        {
                            if (collider.enabled)
                            {
                                if (collider.GetType() == typeof(CharacterController) || collider.GetType() == typeof(BoxCollider)) // only for the right collider types
                                {
                                    Vector3 pos = collider.ClosestPointOnBounds(this.gameObject.collider.bounds.center);
                                    VisualEffect.Play(md.m_ImpactVFXPrefab, pos);
                                }
                            }
                        }
                    }
                    else
                    {
                        VisualEffect.Play(md.m_ImpactVFXPrefab, target.gameObject);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Starts a timeline only when none is held and timeline data is set, so repeated alert actions
    /// don't stack effects.
    /// </summary>
    private void AddAlertEffect()
    {
        if (this.alertEffect == null && this.alertEffectData != null)
        {
            this.alertEffect = Timeline.Play(this.alertEffectData, this.gameObject);
        }
    }

    /// <summary>
    /// Destroys the timeline's GameObject and clears the reference so a later alert can start a new
    /// one.
    /// </summary>
    private void RemoveAlertEffect()
    {
        if (this.alertEffect != null)
        {
            GameObject.Destroy(this.alertEffect.gameObject);
            this.alertEffect = null;
        }
    }

    /// <summary>
    /// Overheat and Charge fire types play the module's prefab on the muzzle's parent, or on this
    /// NPC when there is no muzzle. Other types play the stage prefab at its attach point, and only
    /// when no attack effect is already held.
    /// </summary>
    private void AddAttackEffect()
    {
        NpcSharedAttackData attackData = this.Attacks[this.currWeaponIdx];
        NpcSharedAttackData.Stages stageData = attackData.stages[this.currStageIdx];
        int moduleUid = this.Attacks[this.currWeaponIdx].uidModule;
        ModuleData md = null;
        if (UidUtils.IsUidValid(moduleUid))
        {
            md = ModuleManager.GetModule(moduleUid);
        }
        
        switch (attackData.FireType)
        {
            case WeaponData.FireType.Overheat:
            case WeaponData.FireType.Charge:
                {
                    if (md != null && md.m_OverheatChargePrefab != null)
                    {
                        GameObject muzzle = this.GetWeaponMuzzle();
                        this.overheatChargeEffect = VisualEffect.Play(md.m_OverheatChargePrefab, muzzle != null ? muzzle.transform.parent.gameObject : this.gameObject);
                    }
                }
                break;
            case WeaponData.FireType.Ammo:
            default:
                {
                    if (stageData.prefab && this.attackEffect == null)
                    {
                        this.attackEffect = VisualEffect.Play(stageData.prefab, this.gameObject, stageData.attachPoint);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Stops both kinds of attack effect and clears the references so AddAttackEffect can create
    /// them again.
    /// </summary>
    private void RemoveAttackEffect()
    {
        if (this.attackEffect != null)
        {
            this.attackEffect.Stop(true, false);
            this.attackEffect = null;
        }

        if (this.overheatChargeEffect != null)
        {
            this.overheatChargeEffect.Stop(false, false);
            this.overheatChargeEffect = null;
        }
    }
    /// <summary>
    /// Hands every VisualEffect object under this NPC back to PrefabPoolManager.
    /// </summary>
    private void KillAllEffectsFromChildren()
    {
        VisualEffect[] vfx = this.GetComponentsInChildren<VisualEffect>();
        for (int i = 0; i < vfx.Length; i++)
        {
            PrefabPoolManager.Destroy(vfx[i].gameObject);
        }
    }

    /// <summary>
    /// Module audio goes under "Modules/" and projectile audio under "Weapons/"; a null module adds
    /// nothing.
    /// </summary>
    private void AddAudioRequiresForModule(ModuleData md)
    {
        if (md != null)
        {
            foreach (string moduleNameForAudio in md.namesForAudio)
            {
                this.AddAudioRequire("Modules/" + moduleNameForAudio);
            }

            foreach (string moduleNameForAudio in md.m_NamesForAudioProjectile)
            {
                this.AddAudioRequire("Weapons/" + moduleNameForAudio);
            }
        }
    }

    /// <summary>
    /// Each call adds a separate AudioRequire component, and duplicates are not filtered, so two
    /// attacks sharing a module add two components with the same bundle name.
    /// </summary>
    private void AddAudioRequire(string bundleName)
    {
        AudioRequire audioRequire = this.gameObject.AddComponent<AudioRequire>();
        audioRequire.BundleName = bundleName;
    }

    /// <summary>
    /// Moves the transform directly; the stored velocity and movement state are left as they were.
    /// </summary>
    [RPC]
    public void DoTeleport(Vector3 point, Quaternion rotation)
    {
        this.transform.position = point;
        this.transform.rotation = rotation;
    }

    /// <summary>
    /// Affects only the first Renderer found under this object, not every renderer on the rigs.
    /// </summary>
    private void EnableRender(bool enable = true)
    {
        Renderer renderer = this.transform.GetComponentInChildren<Renderer>();
        if (renderer)
        {
            renderer.enabled = enable;
        }
    }

    private void DisableRender()
    {
        this.EnableRender(false);
    }

    /// <summary>
    /// Also called from OnDisable to restore the state remembered in OnEnable; without a
    /// RadarMarker it does nothing.
    /// </summary>
    [RPC]
    public void ToggleRadarMarker(bool enable)
    {
        RadarMarker radarMarker = this.gameObject.GetComponent<RadarMarker>();
        if(radarMarker != null)
        {
            radarMarker.enabled = enable;
        }
    }

    /// <summary>
    /// For each non-null attack, raises its asset user count and makes its module a child of this
    /// NPC; OnDestroy lowers the same counts.
    /// </summary>
    private void IncrementAssetUserCountForBotItems()
    {
        foreach (NpcSharedAttackData attack in Attacks)
        {
            if (attack == null) continue;

            attack.IncrementAssetsUserCount();
            if (UidUtils.IsUidValid(attack.uidModule))
            {
                ModuleData md = ModuleManager.GetModule(attack.uidModule);
                if (md != null)
                {
                    this.InstantiateAsChild(ref md);
                }
            }
        }
    }

    private void DecrementAssetUserCountForBotItems()
    {
        foreach (NpcSharedAttackData attack in Attacks)
        {
            if (attack == null) continue;

            attack.DecrementAssetsUserCount();
        }
    }

    /// <summary>
    /// Both module callbacks ignore the uid and simply recompute the threat level.
    /// </summary>
    private void AddModuleEffectCompleted(int controllerUid)
    {
        // Recalculate the Threat Level
        this.CalculateThreatLevel();
    }

    private void RemoveModuleEffectCompleted(int controllerUid)
    {
        // Recalculate the Threat Level
        this.CalculateThreatLevel();
    }

    /// <summary>
    /// Adds the module controller's points to the base points and finds the first band whose limit
    /// is above the total. With the defaults, a total of 5 gives level 0, 25 gives level 2, and 30
    /// or more matches no band and gives level 3.
    /// </summary>
    private void CalculateThreatLevel()
    {
        float points = this.defaultThreatPoints;

        if (this.moduleController)
        {
            points += this.moduleController.GetThreatPoints();
        }

        // Determine the threatLevel
        for (int i = 0; i < this.threatLevels.Length; i++)
        {
            if (points < this.threatLevels[i])
            {
                this.threatLevel = i;
                return;
            }
        }

        //Still more than the highest threat value...
        this.threatLevel = this.threatLevels.Length;
    }
    

    /// <summary>
    /// Projectiles currently homing on this NPC, with no duplicates, so ClearAllHomingProjectiles
    /// can stop each one.
    /// </summary>
    private List<Projectile> m_HomingProjectilesTargettingMe = new List<Projectile>(8);


    public void RegisterHomingProjectile(Projectile projectile)
    {
        if (!m_HomingProjectilesTargettingMe.Contains(projectile))
        {
            m_HomingProjectilesTargettingMe.Add(projectile);
        }
    }

    public void UnregisterHomingProjectile(Projectile projectile)
    {
        if (m_HomingProjectilesTargettingMe.Contains(projectile))
        {
            m_HomingProjectilesTargettingMe.Remove(projectile);
        }
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries that have not been visited yet.
    /// </summary>
    [RPC]
    public void ClearAllHomingProjectiles()
    {
        for (int i = m_HomingProjectilesTargettingMe.Count - 1; i >= 0; --i)
        {
            m_HomingProjectilesTargettingMe[i].ClearHoming();
            m_HomingProjectilesTargettingMe.RemoveAt(i);
        }
    }

    /// <summary>
    /// With an argument the command sets audio from on or off; without one it toggles. It then
    /// enables or disables the first AudioRequire found under each object tagged "NPC" and returns
    /// a status line.
    /// </summary>
    private static void RegisterDebugCommands()
    {
        DebugCommands.Register(DbgCmd.npc_audio, true, "Usage: 'npc_audio on/off'", (string cmd, uLink.NetworkPlayer sender) =>
        {
            npcAudioEnabled = DebugCommands.GetArgs(cmd).Any() ? DebugCommands.IsOn(cmd) : !npcAudioEnabled;

            var audioComponents = GameObject.FindGameObjectsWithTag("NPC")
                .Select(d => d.GetComponentInChildren<AudioRequire>())
                .Where(e => e != null);

            audioComponents.ForEach(f => f.enabled = npcAudioEnabled);

            return "!!!NPCs AUDIO IS NOW " + (npcAudioEnabled ? "active!!!" : "INACTIVE!!!");
        });
    }

    private static void UnregisterDebugCommands()
    {
        DebugCommands.Unregister(DbgCmd.npc_audio);
    }
}
