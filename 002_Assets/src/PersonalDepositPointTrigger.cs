/*
 * Deposit point that plays faction-coloured beam and ejector effects while players transfer
 * energon. Awake picks the BasicAnimator from the faction's mesh. Start sets the prompt text from
 * the current key binding and re-sets it whenever bindings reload, and OnDestroy unsubscribes. The
 * StartDepositEffect and StopDepositEffect RPCs keep one beam effect per player in
 * beamVisualEffects. The shared ejector effect and the active animation start with the first beam,
 * and the idle animation and the ejector kill follow when the last beam is removed. Both RPCs push
 * nextInteractAllowed forward, and CanInteract enforces that together with the energon and
 * interacting checks.
 */
using System;
using System.Collections.Generic;
using global::UnityEngine;
using InputToAction;
using InputContext = InputToAction.InputContext;
using KeyNameFormat = InputToAction.ActionNameFormat;

public class PersonalDepositPointTrigger : MultipleContextTrigger
{
    private void Awake()
    {
        this.GetAnimComponent();
    }

    public override void Start()
    {
        base.Start();
        // Called once directly so the prompt exists before any reload event fires.
        this.OnKeyBindingsReloaded();
        global::RegistrySingleton<global::InputManager>.instance.KeyBindingsReloaded += this.OnKeyBindingsReloaded;
    }

    private void OnDestroy()
    {
        // Without this, the singleton's event would keep a reference to this destroyed component
        // and keep calling it.
        global::RegistrySingleton<global::InputManager>.instance.KeyBindingsReloaded -= this.OnKeyBindingsReloaded;
    }

    private void OnKeyBindingsReloaded()
    {
        this.interactText = LocalizedString.New(TextID.UIGameDepositEnergonPersonal, new object[] { global::InputManager.GetKeyName(InputContext.InGame, BindingKeySlot.action, global::InputToAction.ActionIndex.ContextInteraction, KeyNameFormat.ShortName) });
    }

    private void GetAnimComponent()
    {
        global::FactionMeshComponent componentInChildren = base.GetComponentInChildren<global::FactionMeshComponent>();
        if (componentInChildren)
        {
            global::UnityEngine.GameObject original = null;
            Faction faction = FactionProvider.GetFaction(base.gameObject, true);
            // Only AUTOBOT and DECEPTICON select a mesh. Any other faction leaves original null,
            // so no animator is found and the RPCs skip their animation calls.
            if (faction != Faction.AUTOBOT)
			{
                if (faction == Faction.DECEPTICON)
				{
                    original = componentInChildren.DecepticonMesh;
                }
            }
            else
			{
                original = componentInChildren.AutobotMesh;
            }
            if ((bool)original)
			{
                this.factionBasicAnimator = original.GetComponent<global::BasicAnimator>();
                // A missing animator is only logged. The Unity null checks in both RPCs then skip
                // the animations.
                if (this.factionBasicAnimator == null)
				{
                    global::Logging.Logger.Error(global::GameLog.TRIGGERS, new object[]
                    {
                "PersonalDepositPoint - BasicAnimator component not found in children",
                base.gameObject
                    });
                }
            }
        }
    }

    private void SetEffectsTarget(global::UnityEngine.GameObject robot, global::VisualEffect visualEffect)
    {
        Transform target = null;
        Faction faction = FactionProvider.GetFaction(robot, true);
		// For factions other than the two named ones, the beam's Target is set to null.
		if (faction != Faction.AUTOBOT)
		{
            if (faction == Faction.DECEPTICON)
			{
                target = decepticonBeamAttachPoint;
            }
        }
        else
		{
            target = autobotBeamAttachPoint;
        }
        visualEffect.Target = target;
    }

    [global::UnityEngine.RPC]
    private void StartDepositEffect(global::uLink.NetworkViewID playerView)
    {
        global::uLink.NetworkView playerNetworkView = global::uLink.NetworkView.Find(playerView);
        global::UnityEngine.GameObject gameObject = playerNetworkView != null ? playerNetworkView.gameObject : null;
        // A player that cannot be found is logged, but the beam is still requested and the ejector
        // can still start. The player is added to the map only when both player and effect exist.
        if (gameObject == null)
        {
            global::Logging.Logger.Error(global::GameLog.TRIGGERS, new object[] { "Player not found", base.gameObject });
        }
        global::VisualEffect visualEffect = global::VisualEffect.Play(this.beamPrefab, gameObject, null, 0U, 1f, null);
        if (visualEffect == null)
        {
            global::Logging.Logger.Error(global::GameLog.TRIGGERS, new object[] { "Visual effect " + this.beamPrefab + " not found", base.gameObject });
        }
        // The ejector starts only when no beams are tracked, that is, for the first depositor. A
        // Decepticon depositor picks the Decepticon prefab; any other faction uses the Autobot
        // one.
        if (this.beamVisualEffects.Count == 0)
        {
            global::UnityEngine.GameObject original = this.autobotEjectorPrefab;
            if (global::FactionProvider.GetFaction(gameObject, true) == global::Faction.DECEPTICON)
            {
                original = this.decepticonEjectorPrefab;
            }
            this.visualEffectEjector = global::VisualEffect.Play(original, base.gameObject, null, 0U, 1f, null);
        }
        // A player already in the map keeps its existing entry.
        if (gameObject != null && visualEffect != null && !this.beamVisualEffects.ContainsKey(gameObject))
        {
            this.beamVisualEffects.Add(gameObject, visualEffect);
            this.SetEffectsTarget(gameObject, visualEffect);
        }
        if (this.factionBasicAnimator)
        {
            this.factionBasicAnimator.PlayAnimation(WelreLia.Animation.Active, 0.25f);
        }
        // Only the interval of the first transfer rate is read, so transferRates needs at least
        // one element or this line throws IndexOutOfRangeException. For example, at time 10 with
        // interval 0.5, interaction is allowed again from 10.5.
        this.nextInteractAllowed = global::UnityEngine.Time.time + this.transferRates[0].interval;
    }

    [global::UnityEngine.RPC]
    private void StopDepositEffect(global::uLink.NetworkViewID playerView)
    {
        global::uLink.NetworkView playerNetworkView = global::uLink.NetworkView.Find(playerView);
        global::UnityEngine.GameObject gameObject = playerNetworkView != null ? playerNetworkView.gameObject : null;
        if (gameObject == null)
        {
            global::Logging.Logger.Error(global::GameLog.TRIGGERS, new object[] { "Player not found", base.gameObject });
        }
        if (gameObject != null && this.beamVisualEffects.ContainsKey(gameObject))
        {
            // The effect is told to finish and destroy itself before its entry is dropped.
            this.beamVisualEffects[gameObject].ContinueAndKill();
            this.beamVisualEffects.Remove(gameObject);
        }
        // The last beam just ended, or none was tracked, so the station returns to idle and the
        // shared ejector is finished.
        if (this.beamVisualEffects.Count == 0)
        {
            if (this.factionBasicAnimator)
            {
                this.factionBasicAnimator.PlayAnimation(WelreLia.Animation.Idle, 0.25f);
            }
            if (this.visualEffectEjector != null)
            {
                this.visualEffectEjector.ContinueAndKill();
            }
        }
        this.nextInteractAllowed = global::UnityEngine.Time.time + this.transferRates[0].interval;
    }

    public override bool CanInteract(global::UnityEngine.GameObject activator)
    {
        global::EnergonStoreComponent component = activator.GetComponent<global::EnergonStoreComponent>();
        // An activator without an EnergonStoreComponent passes this check. One with zero or
        // negative energon gets the no-energon prompt.
        if (component != null && component.GetCurrentEnergon() <= 0)
        {
            base.SetDisplayText(LocalizedString.New(TextID.GenericHUDNoEnergonToDeposit, new object[0]));
            return false;
        }
        // During the cooldown set by the RPCs, interaction is refused and the current text is left
        // unchanged.
        if (global::UnityEngine.Time.time < this.nextInteractAllowed)
        {
            return false;
        }
        // While an interaction is in progress, the popup and the text are cleared instead of
        // offering another deposit.
        if (interacting)
        {
            base.HidePopup();
            base.SetDisplayText(null);
            return false;
        }
        return true;
    }

    public global::UnityEngine.Transform autobotBeamAttachPoint;

    public global::UnityEngine.Transform decepticonBeamAttachPoint;

    public global::UnityEngine.GameObject beamPrefab;

    public global::UnityEngine.GameObject autobotEjectorPrefab;

    public global::UnityEngine.GameObject decepticonEjectorPrefab;

    /// <summary>
    /// Each rate holds a threshold, an amount and an interval. Only the interval of element 0 is
    /// read in this class.
    /// </summary>
    public PersonalDepositPointTrigger.TransferRate[] transferRates;

    private float nextInteractAllowed;

    private global::VisualEffect visualEffectEjector;

    /// <summary>
    /// Keyed by the depositing player's GameObject, so each player has at most one tracked beam.
    /// </summary>
    private Dictionary<global::UnityEngine.GameObject, global::VisualEffect> beamVisualEffects = new Dictionary<global::UnityEngine.GameObject, global::VisualEffect>();

    private BasicAnimator factionBasicAnimator;

    /// <summary>
    /// Serializable so Unity can show and store the rates in the inspector.
    /// </summary>
    [Serializable]
    public class TransferRate
    {
        public int threashold;

        public int amount;

        public float interval;
    }
}
