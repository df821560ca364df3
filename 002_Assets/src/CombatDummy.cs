/*
 * Drives a networked practice target that reacts to hits, spawn and despawn actions and stun
 * messages with animations, effects and collider movement. RPCs and the stun messages set a state
 * and start an animation; Update then runs a small state machine that returns to Idle once that
 * animation ends, and switches between Idle and Immobalize by the bot's speed modifier. The
 * animator is found once in Awake from the faction mesh, while faction data is looked up again
 * from the object's faction on each use. The dummy starts in WaitForSpawn and stays there until a
 * Spawn action arrives.
 */
using System.Collections;
using System.Linq;
using Logging;
using UnityEngine;

public class CombatDummy : uLink.MonoBehaviour
{
    /// <summary>
    /// Set to WaitForSpawn in Awake; changed by the RPCs and stun messages, and by Update when an
    /// animation finishes.
    /// </summary>
    private State state;
    private BasicAnimator factionBasicAnimator;
    private FactionComponent factionComponent;

    /// <summary>
    /// Time.time at which a looping buffet started, or -1 when the last buffet does not loop;
    /// Update only times out buffets while this is positive.
    /// </summary>
    private float lastLoopBuffetTime;

    private SimpleBotStatInterface botStat;

    private MaterialManager materialManager;
    /// <summary>
    /// World-space Y of the collider's bounds centre, captured in Awake before any collider
    /// movement, and used by MoveCollider as its reference height.
    /// </summary>
    private float defaultCollisionCenterY;

    #region Designer Pass 1 Data

    public float downTime = 3.0f;
    public float upTime = 10.0f;

    /// <summary>
    /// Collider scale change per second: at 2.0 a full 0-to-1 sweep takes 0.5 seconds.
    /// </summary>
    public float CollisionChangingSpeed = 2.0f;

    #region Faction Data

    [System.Serializable]
    public class FactionData
    {
        /// <summary>
        /// Start registers a material override only when this has a replacement material or shader.
        /// </summary>
        public ModuleEffect.VFXCategory.OverrideData MaterialOverrideData = null;
        public WeaponDamageBasedVfx DamageVfxs = new WeaponDamageBasedVfx();
        /// <summary>
        /// PlayActionVfx uses the first entry whose DummyAction matches.
        /// </summary>
        public ActionVfx[] ActionVfxs = new ActionVfx[] {};
    }

    [System.Serializable]
    public class ActionVfx
    {
        public Action DummyAction;
        public GameObject VfxTimeline;
    }

    /// <summary>
    /// GetFactionData picks one of these two by faction; any other faction gets no data and so no
    /// effects.
    /// </summary>
    public FactionData AutobotFactionData = new FactionData();
    public FactionData DecepticonFactionData = new FactionData();

    #endregion

    #region Buffet Data

    /// <summary>
    /// Handed to the BuffetAnimData helpers for hit, stun and immobilize animations.
    /// </summary>
    public BuffetAnimData[] BuffetAnims = new BuffetAnimData[] { };

    /// <summary>
    /// The list IsPlayingAnyBuffet checks; a buffet animation left out of it counts as finished, so
    /// Buffets ends on the next frame.
    /// </summary>
    public WelreLia.Animation[] AllBuffetsAnimIds = new[]
                                                  {
                                                      WelreLia.Animation.BuffetMelee01,
                                                      WelreLia.Animation.BuffetMelee02,
                                                      WelreLia.Animation.BuffetMelee03,
                                                      WelreLia.Animation.BuffetMelee04,
                                                      WelreLia.Animation.BuffetMeleeSpecial01,
                                                      WelreLia.Animation.BuffetMeleeSpecial02,
                                                      WelreLia.Animation.BuffetRanged01,
                                                      WelreLia.Animation.BuffetRanged02,
                                                      WelreLia.Animation.BuffetRanged03,
                                                      WelreLia.Animation.BuffetRanged04,
                                                      WelreLia.Animation.BuffetRangedLooping01,
                                                      WelreLia.Animation.BuffetRangedSpecial01,
                                                      WelreLia.Animation.BuffetRangedSpecial02
                                                  };

    /// <summary>
    ///  Loop Buffet should only be played if they really want to keep bot CDS in Buffet state. LoopBuffetAnimTimeMax defines how long does the Buffet anim should be looping.
    /// </summary>
    public float LoopBuffetAnimTimeMax = 0.5f;

    #endregion

    /// <summary>
    /// Cross-fade in seconds used for every animation started through PlayAnim.
    /// </summary>
    public float CrossFadeTime = 0.067f;

    #endregion

    public enum Action
    {
        Spawn,
        Despawn
    }

    private enum State
    {
        Idle,
        Spawn,
        WaitForSpawn,
        Despawn,
        Buffets,
        Stun,
        Immobalize
    }

    private void Awake()
    {
        state = State.WaitForSpawn;

        GetAnimComponent();
        factionComponent = GetComponentInChildren<FactionComponent>();
        botStat = GetComponent<SimpleBotStatInterface>();
        materialManager = GetComponent<MaterialManager>();
        // Read before anything moves the collider, so it holds the resting height.
        defaultCollisionCenterY = collider.bounds.center.y;
    }

    private void Start()
    {
        if (materialManager != null)
        {
            materialManager.AddMaterialsToCache(transform, MaterialManager.Type.Bot);

            FactionData data = GetFactionData();
            if (data != null)
            {
                if (data.MaterialOverrideData.m_ReplacementMaterial != null || data.MaterialOverrideData.m_ReplacementShader != null)
                {
                    materialManager.AddMaterialOverride(gameObject.name, MaterialManager.Type.Bot, data.MaterialOverrideData, new ModuleEffect.VFXCategory.WeaponData(), 0.0f);                    
                }
            }
        }
    }

    private void Update()
    {
        // Stun and Immobalize are left only by OnStunOff or by the speed modifier rising above
        // epsilon; WaitForSpawn waits for a Spawn action.
        switch (state)
        {
            case State.Idle:
                // A speed modifier at or below epsilon, such as 0, counts as immobilized.
                if (botStat.GetRobotSpeedModifier() <= float.Epsilon)
                {
                    state = State.Immobalize;
                    BuffetAnimData.PlayImmobalizeAnim(factionBasicAnimator,BuffetAnims);
                }
                break;
            case State.Spawn:
                if (!factionBasicAnimator.IsPlaying(WelreLia.Animation.Spawn))
                {
                    
                    PlayAnim(WelreLia.Animation.Idle);
                    state = State.Idle;
                }
                break;
            case State.WaitForSpawn:
                break;
            case State.Despawn:
                // Either death clip may be playing, since Despawn picks one at random.
                if (!factionBasicAnimator.IsPlaying(WelreLia.Animation.Death01) &&
                    !factionBasicAnimator.IsPlaying(WelreLia.Animation.Death02))
                {
                    PlayAnim(WelreLia.Animation.SpawnIdle);
                    state = State.WaitForSpawn;
                }
                break;
            case State.Buffets:
                // Leaves Buffets when no listed buffet plays, or when a looping buffet has run its
                // time: started at 12.0 with a 0.5 limit, Idle returns on the first frame at or
                // after 12.5.
                if (!IsPlayingAnyBuffet()
                    // Loop Buffet 
                    || (lastLoopBuffetTime>0 && Time.time >= (lastLoopBuffetTime + LoopBuffetAnimTimeMax)))
                {
                    PlayAnim(WelreLia.Animation.Idle);
                    state = State.Idle;
                }
                break;
            case State.Immobalize: 
                if (botStat.GetRobotSpeedModifier()>float.Epsilon)
                {
                    PlayAnim(WelreLia.Animation.Idle);
                    state = State.Idle;
                }
                break;
        }
    }

    /// <summary>
    /// Scans AllBuffetsAnimIds in order and returns true on the first one the animator is playing.
    /// </summary>
    private bool IsPlayingAnyBuffet()
    {
        WelreLia.Animation[] buffetAnimIds = AllBuffetsAnimIds;
        foreach (WelreLia.Animation animId in buffetAnimIds)
        {
            if (factionBasicAnimator.IsPlaying(animId))
            {
                return true;
            }
        }
        return false;
    }

    [RPC]
    void PlayReaction(WeaponType weaponType, float damage, bool isCrit)
    {
        //The combat dummy plays the buffet animations when it is hit by weapons.
        WelreLia.Animation playingAnimation = WelreLia.Animation.Empty;
        // The state changes only when the helper reports that it started an animation, which it
        // writes into playingAnimation.
        if (BuffetAnimData.PlayWeaponDamageAnim(factionBasicAnimator, BuffetAnims, weaponType, damage, isCrit, ref playingAnimation))
        {
            state = State.Buffets;
            // Only looping clips get a timeout; other clips end Buffets when they stop playing.
            lastLoopBuffetTime = factionBasicAnimator.GetAnimWrapMode(playingAnimation) == WrapMode.Loop ? Time.time : -1.0f;
        }
        // The damage effect plays even when no buffet animation started.
        PlayBuffetVfx(weaponType, damage);
    }

    /// <summary>
    /// Returns without effect when the dummy has no faction component, no data for its faction or
    /// no damage effects.
    /// </summary>
    private void PlayBuffetVfx(WeaponType weaponType, float damage)
    {
        if (factionComponent == null)
        {
            return;
        }

        WeaponDamageBasedVfx vfx = null;
        FactionData data = GetFactionData();
        if (data == null)
        {
            return;
        }

        vfx = data.DamageVfxs;

        if (vfx == null)
        {
            return;                
        }

        vfx.PlayVfx(weaponType, damage, gameObject);
    }

    /// <summary>
    /// Starts the animation and collider move for the action, then its effect; Spawn leads through
    /// Spawn to Idle, Despawn through Despawn to WaitForSpawn.
    /// </summary>
    [RPC]
    void DoAction(Action action)
    {
        //The combat dummy has an action acquired (e.g. spawn, despawn in the future).
        switch (action)
        {
            case Action.Spawn:
                PlayAnim(WelreLia.Animation.Spawn);
                state = State.Spawn;
                // Target 0 starts the scale at 1, so the collider rises from one height below its
                // rest position back to rest.
                StartCoroutine(MoveCollider(0.0f, CollisionChangingSpeed));
                Logger.InfoConcat (GameLog.TUTORIAL, new object[]{"Combat Dummy (", gameObject, ") - I have been hit!"});
                break;
            case Action.Despawn:
                PlayAnim(
                    UnityEngine.Random.Range(0, 2) < 1
                        ? WelreLia.Animation.Death01
                        : WelreLia.Animation.Death02);
                state = State.Despawn;
                // Target 1 starts the scale at 0, so the collider sinks by one full height.
                StartCoroutine(MoveCollider(1.0f,CollisionChangingSpeed));
                break;
        }

        PlayActionVfx(action);
    }

    private void PlayActionVfx(Action a)
    {
        if (factionComponent == null)
        {
            return;
        }

        FactionData data = GetFactionData();
        if (data == null)
        {
            return;
        }

        ActionVfx[] vfxs = data.ActionVfxs;

        if (vfxs == null)
        {
            return;
        }

        // FirstOrDefault yields null when no entry matches the action, and then nothing plays.
        ActionVfx vfx = vfxs.Where(v => v.DummyAction == a).FirstOrDefault();
        if (vfx != null && vfx.VfxTimeline)
        {
            VisualEffect.Play(vfx.VfxTimeline, gameObject);
        }
    }

    /// <summary>
    /// Enters Stun from any state; Update has no Stun case, so the stun pose holds until OnStunOff.
    /// </summary>
    void OnStunOn()
    {
        state = State.Stun;
        BuffetAnimData.PlayStunAnim(factionBasicAnimator,BuffetAnims);
    }

    /// <summary>
    /// Resets only while still stunned, so a hit or action that changed the state meanwhile is not
    /// overridden.
    /// </summary>
    void OnStunOff()
    {
        if (state == State.Stun)
        {
            PlayAnim(WelreLia.Animation.Idle);
            state = State.Idle;
        }
    }

    private void PlayAnim(WelreLia.Animation animationId)
    {
        factionBasicAnimator.PlayAnimation(animationId, CrossFadeTime);
    }


    /// <summary>
    /// Picks the Autobot or Decepticon mesh by faction and takes the first BasicAnimator under it;
    /// other factions or a missing mesh leave the animator null.
    /// </summary>
    void GetAnimComponent()
    {
        //First it find the animation component. This is so we can play buff and killed anims.
        FactionMeshComponent meshComponent = GetComponentInChildren<FactionMeshComponent>();
        if (meshComponent)
        {
            GameObject fMesh = null;
            Faction f = FactionProvider.GetFaction(gameObject, true);

            switch (f)
            {
                case Faction.AUTOBOT:
                    fMesh = meshComponent.AutobotMesh;
                    break;

                case Faction.DECEPTICON:
                    fMesh = meshComponent.DecepticonMesh;
                    break;
            }

            if (fMesh)
            {
                factionBasicAnimator = fMesh.GetComponentInChildren<BasicAnimator>();
            }
        }
    }

    /// <summary>
    /// Moves a CharacterController's centre between rest and one height lower, one step per frame;
    /// other collider types are left untouched while the loop still runs.
    /// </summary>
    IEnumerator MoveCollider(float a, float speed)
    {
        float desiredScale = a;
        // Starts at the opposite end of the target: target 0 starts at 1 and target 1 starts at 0.
        float currentScale = 1.0f - Mathf.Clamp(desiredScale, 0.0f, 1.0f);
        float sign = Mathf.Sign(desiredScale - currentScale);

        while (Mathf.Abs(currentScale - desiredScale) > float.Epsilon)
        {
            // Each frame moves by speed times frame time, clamped so the scale lands exactly on 0
            // or 1 and the loop ends.
            currentScale = Mathf.Clamp(currentScale + sign * speed * Time.deltaTime, 0.0f, 1.0f);

            CharacterController cc = collider as CharacterController;
            if (cc != null)
            {
                cc.center = new Vector3
                            (
                            cc.center.x,
                            defaultCollisionCenterY - transform.position.y - (cc.height * currentScale),
                            cc.center.z
                            );
            }
                
            yield return null;
        }
    }

    /// <summary>
    /// Asks FactionProvider on every call, so a change of faction is picked up on the next use.
    /// </summary>
    private FactionData GetFactionData()
    {
        Faction faction = FactionProvider.GetFaction(gameObject, true);
        switch (faction)
        {
            case Faction.AUTOBOT:
                return AutobotFactionData;

            case Faction.DECEPTICON:
                return DecepticonFactionData;
        }

        return null;
    }
}
