/*
 * Renders the DefenceV2 scorebar. TUUIScorebarDefenceV2Manager listens for HUD element add events,
 * creates the prefab matching each LogicHUDElementTrigger's type under itself, and links the new
 * element and the trigger to each other; update events then call that element's DoUpdate. Every
 * element subclass shares a base that follows the trigger's world transform each frame, mirrors it
 * for Decepticon viewers when the trigger asks, and re-runs DoUpdate when the trigger's objective
 * changes. The icon, label, progress bar and state subclasses turn the trigger's data into a
 * sprite, text, slider value, or ownership, danger-flash, glow and shield display. Separately, the
 * manager shows charge, power and red energon objectives in fixed labels, swapped so the
 * Autobot-named labels show the viewer's own faction.
 */
using System;
using System.Collections.Generic;
using Fabric;
using UnityEngine;
using Jboy;
using Logging;
using WelreLia;

using uLobby;
using talneria;
using Assets.Scripts.Game.Events.Systems;

/// <summary>
/// Holds inspector references only; no behaviour is defined on it here.
/// </summary>
public class TUUIScorebarDefenceV2 : MonoBehaviour
{
    public GameObject targetA;
    public GameObject targetB;
    public GameObject targetC;

    public int lane;

    public Color autobotColor;
    public Color decepticonColor;
    public Color neutralColor;
}

/// <summary>
/// Subclasses provide DoUpdate, which runs once in Start, again on each change of the trigger's
/// objective, and whenever the manager receives an update event.
/// </summary>
public abstract class TUUIScorebarDefenceV2HUDElement : MonoBehaviour
{
    /// <summary>
    /// Assigned by the manager right after the element is created; Start runs later, so the first
    /// DoUpdate already sees the trigger.
    /// </summary>
    [HideInInspector]
    public LogicHUDElementTrigger hudElementTrigger = null;

    /// <summary>
    /// Set on the first Update whatever the outcome, so registration is tried only once.
    /// </summary>
    private bool registered = false;

    abstract public void DoUpdate();

    // Use this for initialization
    private void Start()
    {
        DoUpdate();
    }

    // Update is called once per frame
    private void Update()
    {
        if (this.hudElementTrigger)
        {
            // World position and rotation are copied from the trigger so the element stays on top
            // of it.
            Vector3 pos = this.hudElementTrigger.transform.position;
            Vector3 euler = this.hudElementTrigger.transform.rotation.eulerAngles;

            bool isDecepticons = false;
            // Only a present singleton with an owner network user can mark the viewer as
            // Decepticon; otherwise no flip happens.
            if (RegistrySingleton<NetworkUserSingleton>.instance && RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser)
            {
                Faction faction = RegistrySingleton<NetworkUserSingleton>.instance.GetFaction();
                if (faction == Faction.DECEPTICON)
                {
                    isDecepticons = true;
                }
            }
            // Mirroring across x = 0 and turning to yaw 180 shows the element from the Decepticon
            // side, e.g. a trigger at x = 12 is drawn at x = -12.
            if (isDecepticons && ((this.hudElementTrigger.flags & LogicHUDElementTrigger.Flags.FlipForDecepticons) != 0))
            {
                pos.x = -pos.x;
                euler.y = 180;
            }

            this.transform.position = pos;
            // lossyScale is the trigger's world scale, copied here as the local scale.
            this.transform.localScale = this.hudElementTrigger.transform.lossyScale;
            this.transform.rotation = Quaternion.Euler(euler);
        }
        // Runs after the transform copy, by which time the manager has set the trigger.
        this.DoRegister();
    }

    private void DoRegister()
    {
        if (!this.registered)
        {
            this.registered = true;
            // Needs both a trigger and a valid objective uid; otherwise the element updates only
            // from Start and from manager events.
            if (this.hudElementTrigger && WelreLia.UidUtils.IsUidValid(this.hudElementTrigger.valueObjective))
            {
                Objectives.RegisterListener(this.hudElementTrigger.valueObjective, this.OnObjectiveSet, 1);
            }
        }
    }

    private void OnDisable()
    {
        // Same validity check as DoRegister, so only a uid that could have been registered is
        // removed.
        if (WelreLia.UidUtils.IsUidValid(this.hudElementTrigger.valueObjective))
        {
            Objectives.DeRegisterListener(this.hudElementTrigger.valueObjective, this.OnObjectiveSet);
        }
    }
    /// <summary>
    /// The uid and value are ignored; DoUpdate reads the current value itself.
    /// </summary>
    private void OnObjectiveSet(int uid, int val)
    {
        this.DoUpdate();
    }
}

public class TUUIScorebarDefenceV2HUDElement_Icon : TUUIScorebarDefenceV2HUDElement
{
    override public void DoUpdate()
    {
        // Without a UISprite on this object the icon update does nothing.
        UISprite sprite = this.GetComponent<UISprite>();
        if (sprite)
        {
            sprite.spriteName = this.hudElementTrigger.iconName;
        }
    }
}

public class TUUIScorebarDefenceV2HUDElement_Label : TUUIScorebarDefenceV2HUDElement
{
    override public void DoUpdate()
    {
        // Localised text wins; hardcodedText is used only when the lookup is null or whitespace.
        string text = TextManager.Text(this.hudElementTrigger.textID);
        if (StringExtensions.IsNullOrWhiteSpace(text))
        {
            text = this.hudElementTrigger.hardcodedText;
        }
        if (!StringExtensions.IsNullOrWhiteSpace(text))
        {
            UILabel label = this.GetComponent<UILabel>();
            if (label)
            {
                // The text acts as a format string with the objective value as {0}, e.g. "Wave
                // {0}" with value 3 shows "Wave 3".
                label.text = string.Format(text, Objectives.GetObjective(this.hudElementTrigger.valueObjective));
            }
        }
    }
}

public class TUUIScorebarDefenceV2HUDElement_ProgressBar : TUUIScorebarDefenceV2HUDElement
{
    override public void DoUpdate()
    {
        float val = Objectives.GetObjective(this.hudElementTrigger.valueObjective);
        float maxVal = this.hudElementTrigger.maxValue;
        // Float division, e.g. value 30 with maxValue 120 gives 0.25, or 0.75 when InvertValue is
        // set.
        float ratio = val / maxVal;
        if ((this.hudElementTrigger.flags & LogicHUDElementTrigger.Flags.InvertValue) != 0)
        {
            ratio = 1 - ratio;
        }
        UISlider slider = this.GetComponent<UISlider>();
        if (slider)
        {
            slider.value = ratio;
        }
    }
}

/// <summary>
/// Shows a target's owner colour and health, flashes a danger overlay after a capture point loses
/// its owner, pulses a glow while contested, and mirrors the trigger's shield visibility.
/// </summary>
public class TUUIScorebarDefenceV2HUDElement_State : TUUIScorebarDefenceV2HUDElement
{
    public GameObject overlay;
    public GameObject overlayDanger;
    private UISprite overlaySprite;
    private UISprite overlayDangerSprite;
    private UISlider overlaySlider;

    public GameObject glow;
    private UISprite glowSprite;
    private TweenAlpha glowAlpha;

    public GameObject shieldObject;

    public GameObject[] autobotPlayerAutobotConnectors;
    public GameObject[] autobotPlayerDecepticonConnectors;
    public GameObject[] decepticonPlayerAutobotConnectors;
    public GameObject[] decepticonPlayerDecepticonConnectors;

    public Color autobotColor;
    public Color decepticonColor;
    public Color neutralColor;

    public Color defaultGlowColor;

    // State
    private float flashingCounter = 0;
    /// <summary>
    /// flashingCounter collects frame time between danger-overlay toggles; flashStart is the last
    /// Time.time at which a lost capture was seen.
    /// </summary>
    private float flashStart = 0;

    // Health or health+shield
    private float healthAndShield = 1f;
    /// <summary>
    /// healthAndShield keeps the last health reading, starting at 1, and is reused when no health
    /// component is found; minFlashDuration keeps the danger flash going this many seconds after
    /// the loss condition ends.
    /// </summary>
    private float minFlashDuration = 1f; //sec

    // Use this for initialization
    private void Start()
    {
        this.overlaySprite = this.overlay.GetComponent<UISprite>();
        this.overlaySlider = this.overlay.GetComponent<UISlider>();
        this.overlayDangerSprite = this.overlayDanger.GetComponent<UISprite>();
        this.glowSprite = this.glow.GetComponent<UISprite>();
        this.glowAlpha = this.glow.GetComponent<TweenAlpha>();
    }

    private void UpdateOverlay()
    {
        // Stays UNKNOWN, which gives neutralColor, when no blueprint, built object or drop pod is
        // found.
        Faction owner = Faction.UNKNOWN;
        if (this.hudElementTrigger.blueprint)
        {
            BlueprintTrigger bpTrigger = this.hudElementTrigger.blueprint.GetComponent<BlueprintTrigger>();
            if (bpTrigger && bpTrigger.m_builtObject)
            {
                owner = FactionProvider.GetFaction(bpTrigger.m_builtObject);
                HealthComponent health = bpTrigger.m_builtObject.GetComponent<HealthComponent>();
                if (health)
                {
                    this.healthAndShield = health.GetNormalisedHealthValue();
                }
            }
            // Checked after the built object, so a capture point with a drop pod overrides the
            // owner and health taken from the BlueprintTrigger.
            LogicCapturePointDefv2 cap2 = this.hudElementTrigger.blueprint.GetComponent<LogicCapturePointDefv2>();
            if (cap2 && cap2.DropPod2)
            {
                owner = FactionProvider.GetFaction(cap2.DropPod2);
                HealthComponent health = cap2.DropPod2.GetComponent<HealthComponent>();
                if (health)
                {
                    this.healthAndShield = health.GetNormalisedHealthValue();
                }
            }
        }
        if (owner == Faction.AUTOBOT)
        {
            this.overlaySprite.color = this.autobotColor;
        }
        else if (owner == Faction.DECEPTICON)
        {
            this.overlaySprite.color = this.decepticonColor;
        }
        else
        {
            this.overlaySprite.color = this.neutralColor;
        }

        // Uses the stored value, so if neither source had a HealthComponent this time the previous
        // reading stays on the slider.
        this.overlaySlider.value = healthAndShield;
    }
    private void UpdateOverlayDanger()
    {
        bool recentCapture = false;
        // previousOwner stays UNKNOWN unless the linked capture point allows HUD flashing; in that
        // case the danger colour is not changed.
        Faction previousOwner = Faction.UNKNOWN;
        Faction owner = Faction.UNKNOWN;
        if (this.hudElementTrigger.blueprint)
        {
            // Find current owner
            BlueprintTrigger bpTrigger = this.hudElementTrigger.blueprint.GetComponent<BlueprintTrigger>();
            if (bpTrigger && bpTrigger.m_builtObject)
            {
                owner = FactionProvider.GetFaction(bpTrigger.m_builtObject);
            }
            LogicCapturePointDefv2 cap2 = this.hudElementTrigger.blueprint.GetComponent<LogicCapturePointDefv2>();
            if (cap2 && cap2.DropPod2)
            {
                owner = FactionProvider.GetFaction(cap2.DropPod2);
            }

            // Find recent capture
            DefenceBuildUITrigger buildTrigger = this.hudElementTrigger.blueprint.GetComponent<DefenceBuildUITrigger>();
            if (buildTrigger)
            {
                GameObject capOwner = buildTrigger.linkedCapturePoint;
                if (capOwner)
                {
                    LogicCapturePoint cap = capOwner.GetComponent<LogicCapturePoint>();
                    if (cap && cap.ShouldFlashHudOnStateChange)
                    {
                        // A known previous owner counts as a recent capture; the flash also needs
                        // the current owner to be UNKNOWN.
                        previousOwner = cap.GetPreviousOwner();
                        if (previousOwner != Faction.UNKNOWN)
                        {
                            recentCapture = true;
                        }
                    }
                }
            }
        }

        // Flash a secondary overlay: Start
        bool flash = false;
        // While the condition holds, flashStart is moved forward on every call, so flashing lasts
        // the whole time and then minFlashDuration longer.
        if (recentCapture && (owner == Faction.UNKNOWN))
        {
            this.flashStart = Time.time;
            flash = true;
        }
        else if (Time.time < (this.flashStart + this.minFlashDuration))
        {
            flash = true;
        }
        
        // Flash a secondary overlay: flash
        if (flash)
        {
            this.flashingCounter += Time.deltaTime;
            // Toggles after each 0.1 s of collected time and keeps the remainder, e.g. frames of
            // 0.06 s toggle at 0.12 s and carry 0.02 s; a 1 s window gives about ten toggles.
            if (this.flashingCounter > 0.1f)
            {
                this.flashingCounter -= .1f;
                this.overlayDanger.SetActive(!this.overlayDanger.activeSelf);
            }

            // Colours the flash by the owner that lost the point; in the trailing window
            // previousOwner may be UNKNOWN, and then the colour stays as it was.
            if (previousOwner == Faction.AUTOBOT)
            {
                this.overlayDangerSprite.color = this.autobotColor;
            }
            else if (previousOwner == Faction.DECEPTICON)
            {
                this.overlayDangerSprite.color = this.decepticonColor;
            }
        }
        else
        {
            // Outside any flash the overlay is hidden, which ends the toggling in the off state.
            this.overlayDanger.SetActive(false);
        }
    }

    /// <summary>
    /// A contested hill state counts as under attack; the built object's LogicObjectiveTrigger
    /// decides first, then the capture point with a drop pod, and otherwise the result is false.
    /// </summary>
    private bool IsUnderAttack()
    {
        if (this.hudElementTrigger.blueprint)
        {
            BlueprintTrigger bpTrigger = this.hudElementTrigger.blueprint.GetComponent<BlueprintTrigger>();
            if (bpTrigger && bpTrigger.m_builtObject)
            {
                LogicObjectiveTrigger trigger = bpTrigger.m_builtObject.GetComponent<LogicObjectiveTrigger>();
                if (trigger)
                {
                    return trigger.GetHillState() == CapturePointState.Contested;
                }
            }
            LogicCapturePointDefv2 cap2 = this.hudElementTrigger.blueprint.GetComponent<LogicCapturePointDefv2>();
            if (cap2 && cap2.DropPod2)
            {
                return cap2.GetHillState() == CapturePointState.Contested;
            }
        }
        return false;
    }

    private void UpdateGlow()
    {
        if (!this.IsUnderAttack())
        {
            // A running glow gets one final pass that ends in EndGlow; an idle one is left alone.
            if (this.glowAlpha.enabled)
            {
                this.glowAlpha.style = UITweener.Style.Once;
                this.glowAlpha.callWhenFinished = "EndGlow";
                this.glowAlpha.eventReceiver = this.gameObject;
            }
        }
        else if (this.IsUnderAttack() && !this.glowAlpha.enabled)
        {
            // Only an idle tween is restarted, so the pulse is not reset on each update; clearing
            // the callback and receiver cancels a pending EndGlow.
            this.glowAlpha.enabled = true;
            this.glowAlpha.style = UITweener.Style.Loop;
            this.glowAlpha.callWhenFinished = string.Empty;
            this.glowAlpha.eventReceiver = null;
        }
    }
    private void EndGlow()
    {
        // NGUI calls this by name when the final pass ends; the colour reset restores the glow
        // before its next use.
        this.glowSprite.color = this.defaultGlowColor;
        this.glowAlpha.enabled = false;
    }

    private void UpdateShield()
    {
        bool enabled = false;
        // The shield icon is shown only when the trigger has a shield object that is active in the
        // hierarchy.
        if (this.hudElementTrigger.shield && this.hudElementTrigger.shield.activeInHierarchy)
        {
            enabled = true;
        }
        this.shieldObject.SetActive(enabled);
    }

    override public void DoUpdate()
    {
        // The components are cached in Start; any DoUpdate that arrives before they exist does
        // nothing.
        if (this.overlaySprite == null || this.overlaySlider == null)
        {
            return;
        }

        this.UpdateOverlay();
        this.UpdateOverlayDanger();
        this.UpdateGlow();
        this.UpdateShield();
    }
}

public class TUUIScorebarDefenceV2Manager : MonoBehaviour
{
    public UILabel chargeAutobot;   // "X%"
    public UILabel chargeDecepticon;   // "X%"
    [ObjectiveId]
    public int objectiveAutobot;
    [ObjectiveId]
    public int objectiveDecepticon;
    public int maxHealth;

    public UILabel chargeAutobot2;   // "X%"
    public UILabel chargeDecepticon2;   // "X%"
    [ObjectiveId]
    public int objectiveAutobot2;
    [ObjectiveId]
    public int objectiveDecepticon2;
    public int maxHealth2;

    public UILabel PowerAutobot;
    public UILabel PowerDecepticon;
    [ObjectiveId]
    public int powerobjectiveAutobot;
    [ObjectiveId]
    public int powerobjectiveDecepticon;

    public UILabel RedEnergon;
    [ObjectiveId]
    public int redenergonobjective;

    [HideInInspector]
    public UILabel autobotScoreLabelComponent;
    [HideInInspector]
    public UILabel decepticonScoreLabelComponent;
    [HideInInspector]
    public UILabel autobotScoreLabelComponent2;
    [HideInInspector]
    public UILabel decepticonScoreLabelComponent2;

    [HideInInspector]
    public GameObject counterPanel;

    private UILabel counterLabel;

    /// <summary>
    /// Maps a HUD element type to the prefab created for it; the first matching entry in
    /// prefabTypes is used.
    /// </summary>
    [Serializable]
    public class PrefabType
    {
        public LogicHUDElementTrigger.Type type;
        public GameObject prefab;
    }

    public List<PrefabType> prefabTypes;

    // Use this for initialization
    private void Start()
    {
        // Removed in OnDestroy with the same handlers.
        EventDispatcher.instance.AddEventListener<UIHUDElementAddEvent>(this, this.OnHUDElementNew);
        EventDispatcher.instance.AddEventListener<UIHUDElementUpdateEvent>(this, this.OnHUDElementUpdate);
        if (this.counterPanel != null)
        {
            this.counterLabel = this.counterPanel.GetComponentInChildren<UILabel>();
        }
    }

    void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<UIHUDElementAddEvent>(this.OnHUDElementNew);
        EventDispatcher.instance.RemoveEventListener<UIHUDElementUpdateEvent>(this.OnHUDElementUpdate);
    }

    void OnHUDElementNew(UIHUDElementAddEvent evt)
    {
        GameObject pfb = null;
        foreach (PrefabType pfbType in this.prefabTypes)
        {
            if (pfbType.type == evt.hudElementTrigger.type)
            {
                pfb = pfbType.prefab;
                break;
            }
        }

        if (pfb)
        {
            // NGUITools.AddChild creates the prefab under this object; the trigger link is set
            // here, before the element's Start runs.
            GameObject elementGameObject = NGUITools.AddChild(this.gameObject, pfb);

            if (elementGameObject)
            {
                TUUIScorebarDefenceV2HUDElement element = elementGameObject.GetComponent<TUUIScorebarDefenceV2HUDElement>();
                if (element)
                {
                    // The two-way link lets the trigger reach its element and lets the element
                    // read the trigger's data.
                    element.hudElementTrigger = evt.hudElementTrigger;
                    evt.hudElementTrigger.hudElement = element;
                }
            }
        }
    }

    void OnHUDElementUpdate(UIHUDElementUpdateEvent evt)
    {
        // The event carries the element itself, so no lookup by type is needed.
        evt.hudElement.DoUpdate();
    }

    private void Update()
    {
        // Searching for counter panel
        if (this.counterLabel == null)
        {
            // Keeps retrying until a counter label is found; nothing else is done per frame.
            if (this.counterPanel != null)
            {
                this.counterLabel = this.counterPanel.GetComponentInChildren<UILabel>();
            }
            return;
        }
    }
    private void OnEnable()
    {
        // Every valid objective id gets the same handler; UpdateShieldText then routes each value
        // by its uid.
        if (UidUtils.IsUidValid(this.objectiveAutobot))
        {
            Objectives.RegisterListener(this.objectiveAutobot, this.OnObjective, 1);
        }
        if (UidUtils.IsUidValid(this.objectiveDecepticon))
        {
            Objectives.RegisterListener(this.objectiveDecepticon, this.OnObjective, 1);
        }
        if (UidUtils.IsUidValid(this.objectiveAutobot2))
        {
            Objectives.RegisterListener(this.objectiveAutobot2, this.OnObjective, 1);
        }
        if (UidUtils.IsUidValid(this.objectiveDecepticon2))
        {
            Objectives.RegisterListener(this.objectiveDecepticon2, this.OnObjective, 1);
        }
        if (UidUtils.IsUidValid(this.powerobjectiveAutobot))
        {
            Objectives.RegisterListener(this.powerobjectiveAutobot, this.OnObjective, 1);
        }
        if (UidUtils.IsUidValid(this.powerobjectiveDecepticon))
        {
            Objectives.RegisterListener(this.powerobjectiveDecepticon, this.OnObjective, 1);
        }
        if (UidUtils.IsUidValid(this.redenergonobjective))
        {
            Objectives.RegisterListener(this.redenergonobjective, this.OnObjective, 1);
        }
        // A forced refresh with value 0 writes 0 into every label, giving "0%", "0 / 3" and "0"
        // until the first objective event arrives.
        this.UpdateShieldText(0, 0, true);
    }

    private void OnDisable()
    {
        if (UidUtils.IsUidValid(this.objectiveAutobot))
        {
            Objectives.DeRegisterListener(this.objectiveAutobot, this.OnObjective);
        }
        if (UidUtils.IsUidValid(this.objectiveDecepticon))
        {
            Objectives.DeRegisterListener(this.objectiveDecepticon, this.OnObjective);
        }
        if (UidUtils.IsUidValid(this.objectiveAutobot2))
        {
            Objectives.DeRegisterListener(this.objectiveAutobot2, this.OnObjective);
        }
        if (UidUtils.IsUidValid(this.objectiveDecepticon2))
        {
            Objectives.DeRegisterListener(this.objectiveDecepticon2, this.OnObjective);
        }
        if (UidUtils.IsUidValid(this.powerobjectiveAutobot))
        {
            Objectives.DeRegisterListener(this.powerobjectiveAutobot, this.OnObjective);
        }
        if (UidUtils.IsUidValid(this.powerobjectiveDecepticon))
        {
            Objectives.DeRegisterListener(this.powerobjectiveDecepticon, this.OnObjective);
        }
        if (UidUtils.IsUidValid(this.redenergonobjective))
        {
            Objectives.DeRegisterListener(this.redenergonobjective, this.OnObjective);
        }
    }
    /// <summary>
    /// Called for each changed objective; only labels whose objective matches uid change.
    /// </summary>
    private void OnObjective(int uid, int val)
    {
        this.UpdateShieldText(uid, val);
    }
    private void UpdateShieldText(int uid, int val, bool forceUpdate = false)
    {
        bool isDecepticonPlayer = false;
        if (RegistrySingleton<NetworkUserSingleton>.instance && RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser)
        {
            Faction faction = RegistrySingleton<NetworkUserSingleton>.instance.GetFaction();
            if (faction == Faction.DECEPTICON)
            {
                isDecepticonPlayer = true;
            }
        }
        // By default the Autobot objectives go to the Autobot-named labels; red energon has no
        // faction and is never swapped.
        int left = this.objectiveAutobot;
        int right = this.objectiveDecepticon;
        int left2 = this.objectiveAutobot2;
        int right2 = this.objectiveDecepticon2;
        int powerleft = this.powerobjectiveAutobot;
        int powerright = this.powerobjectiveDecepticon;
        int energonobjective = this.redenergonobjective;
        // For a Decepticon viewer the sides swap, e.g. objectiveDecepticon reaching 40 sets
        // chargeAutobot to "40%", so those labels always show the viewer's faction.
        if (isDecepticonPlayer)
        {
            left = this.objectiveDecepticon;
            right = this.objectiveAutobot;
            left2 = this.objectiveDecepticon2;
            right2 = this.objectiveAutobot2;
            powerleft = this.powerobjectiveDecepticon;
            powerright = this.powerobjectiveAutobot;
        }
        // If one uid is set for several slots, each of those labels gets the same value.
        if (left == uid || forceUpdate)
        {
            this.chargeAutobot.text = string.Format("{0}%", val);
        }
        if (right == uid || forceUpdate)
        {
            this.chargeDecepticon.text = string.Format("{0}%", val);
        }
        if (left2 == uid || forceUpdate)
        {
            this.chargeAutobot2.text = string.Format("{0}%", val);
        }
        if (right2 == uid || forceUpdate)
        {
            this.chargeDecepticon2.text = string.Format("{0}%", val);
        }
        if (powerleft == uid || forceUpdate)
        {
            this.PowerAutobot.text = string.Format("{0} / 3", val);
        }
        if (powerright == uid || forceUpdate)
        {
            this.PowerDecepticon.text = string.Format("{0} / 3", val);
        }
        if (energonobjective == uid || forceUpdate)
        {
            this.RedEnergon.text = string.Format("{0}", val);
        }
    }
}
