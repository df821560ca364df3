/*
 * Drives one proximity interaction for the local player. Entering and leaving the trigger
 * registers and unregisters the component with ContextSystem, which then calls Run each frame for
 * the prompt text and input handling. A press sends one InteractRequested RPC, or, for hold-style
 * triggers, RequestInteractStart and RequestInteractStop RPCs plus matching start and stop events.
 * The server answers through the OnRecieve RPCs, which clear the pending flags, show the
 * interacted effects, call Interact and start the cooldown. Subclasses customise behaviour through
 * the virtual InteractStart, InteractStop, Interact, CanInteract and PlayerIsExeptFromCharges
 * hooks.
 */
using Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Game.Events.Systems;

public class ContextTrigger : uLink.MonoBehaviour, IComparable<ContextTrigger>
{
	/// <summary>
	/// Minimum dot product between the camera's forward vector and the direction to the collider
	/// centre; 0.5 is the cosine of 60 degrees, so the centre must lie within 60 degrees of the
	/// view direction.
	/// </summary>
	private const float LOOK_AT_CENTER_ANGLE = 0.5f;

	/// <summary>
	/// Player root object; it is set together with m_colliderInside on enter and cleared on exit.
	/// </summary>
	private GameObject m_playerInside;

	/// <summary>
	/// The exact collider object that entered; Run uses its active state to detect the player
	/// vanishing without an exit event.
	/// </summary>
	private GameObject m_colliderInside;

	/// <summary>
	/// True from sending RequestInteractStart until the key is released or
	/// OnRecieveInteractStartDenied arrives; while set, Run returns no prompt text.
	/// </summary>
	private bool interacting;

	/// <summary>
	/// Set when InteractRequested is sent and cleared by the confirm or denied RPC; RequestInteract
	/// combines it with m_lastInteractTime to suppress duplicate requests.
	/// </summary>
	private bool m_bHasInteractRequest;

	private List<InteractVfxComponent> interactVfxComponents = new List<InteractVfxComponent>();

	public TextID EnergonRequiredText = TextID.UIGameInteractWithCostNoPress;

	public int EnergonRequired;

	public EnergonType energonType;

	public TextID m_interactText;

	public bool m_isInteractOverTime;

	public bool robotOnly = true;

	public bool factionCheck = true;

	public bool usedByOtherFaction;

	public GameObject animationTarget;

	internal MultiUserInteractAnimationComponent interactAnimationComponent;

	public float activeDuration;

	public bool mustLookAtCenter;

	/// <summary>
	/// Time the last InteractRequested was sent, not when it was confirmed; it drives the request
	/// throttle, the activeDuration lockout in CanInteract and the moment the interacted effects
	/// are hidden.
	/// </summary>
	private float m_lastInteractTime = -1f;

	/// <summary>
	/// Cooldown length in seconds; zero or negative disables the cooldown check in CanInteract.
	/// </summary>
	public float m_coolDownTime = -1f;

	/// <summary>
	/// Stays -1 until a confirmed interaction, and CancelCooldown resets it to -1; CanInteract only
	/// counts down while it is positive.
	/// </summary>
	private float m_cooldownStartTime = -1f;

	public TextID CooldownText = TextID.UIGameMedBayCooldown;

	/// <summary>
	/// Read by CompareTo; higher values sort first.
	/// </summary>
	public float priority;

	public GameObject[] m_interactedEffects;

	public float m_interactedEffectDuration = 1f;

	[talneria.ObjectiveId]
	public int m_interactXPReward;

	public virtual bool InteractStart(GameObject a)
	{
		Logger.Info(GameLog.TRIGGERS, "InteractStart");
		return true;
	}

	public virtual bool InteractStop(GameObject a)
	{
		return true;
	}

	/// <summary>
	/// With no custom text, picks the cost or no-cost prompt by EnergonRequired; custom text is
	/// always given the key name and the cost as arguments.
	/// </summary>
	protected virtual LocalizedString GetDisplayText()
	{
		if (m_interactText == default(TextID))
		{
			if (EnergonRequired > 0)
			{
				return LocalizedString.New(TextID.UIGameInteractWithCost, GetInteractKeyName(), EnergonRequired);
			}
			return LocalizedString.New(TextID.UIGameInteractNoCost, GetInteractKeyName());
		}
		return LocalizedString.New(m_interactText, GetInteractKeyName(), EnergonRequired);
	}

	protected string GetInteractKeyName()
	{
		return InputManager.GetKeyName(InputToAction.InputContext.InGame, InputToAction.BindingKeySlot.action, InputToAction.ActionIndex.ContextInteraction, InputToAction.ActionNameFormat.ShortName);
	}

	public LocalizedString GetCostText()
	{
		if (EnergonRequired > 0)
		{
			return LocalizedString.New(TextID.UIGameObjectInteract, string.Empty, EnergonRequired);
		}
		return null;
	}

	/// <summary>
	/// Only the local player's colliders count; registering with ContextSystem makes it start
	/// calling Run on this trigger.
	/// </summary>
	public virtual void OnTriggerEnter(Collider a)
	{
		if (!ReferenceExtensions.IsLocalPlayer(a.gameObject))
		{
			return;
		}
		m_playerInside = ReferenceExtensions.GetPlayerObject(a.gameObject);
		m_colliderInside = a.gameObject;
		ContextSystem.s_contextSystem.AddTrigger(this);
	}

	/// <summary>
	/// Calls InteractStop before unregistering, so subclasses can end any running interaction while
	/// the player object is still known.
	/// </summary>
	public virtual void OnTriggerExit(Collider a)
	{
		if (ReferenceExtensions.IsLocalPlayer(a.gameObject))
		{
			GameObject playerObject = ReferenceExtensions.GetPlayerObject(a.gameObject);
			m_playerInside = null;
			m_colliderInside = null;
			InteractBaseStop(playerObject);
			ContextSystem.s_contextSystem.RemoveTrigger(this);
		}
	}

	/// <summary>
	/// Called by ContextSystem each frame while registered; returns the prompt to show, or null
	/// when nothing should be shown.
	/// </summary>
	public LocalizedString Run()
	{
		if (m_playerInside != null)
		{
			// A destroyed or deactivated collider raises no OnTriggerExit, so this branch performs
			// the same cleanup itself.
			if (m_colliderInside == null || !m_colliderInside.activeInHierarchy)
			{
				InteractBaseStop(m_playerInside);
				m_playerInside = null;
				ContextSystem.s_contextSystem.RemoveTrigger(this);
				return null;
			}
			if (m_isInteractOverTime)
			{
				if (InputManager.CurrentContext() == InputToAction.InputContext.InGame)
				{
					// Starts a hold only on a frame where the key is down and not also released,
					// the player passes CanInteract and no hold is already running; the server RPC
					// and the local start event go out together.
					if (!interacting && CanInteract(m_playerInside) && InputManager.IsActionPressed(InputToAction.ActionIndex.ContextInteraction, InputToAction.InputContext.InGame) && !InputManager.IsActionReleased(InputToAction.ActionIndex.ContextInteraction, InputToAction.InputContext.InGame))
					{
						interacting = true;
						base.networkView.RPC(this, "RequestInteractStart", uLink.RPCMode.Server);
						InteractStartEvent startEvent = new InteractStartEvent();
						startEvent.contextTriggerComponent = this;
						EventDispatcher.instance.DispatchEvent(startEvent, true);
					}
					// Releasing the key ends the hold locally and on the server without waiting
					// for any reply.
					if (interacting && InputManager.IsActionReleased(InputToAction.ActionIndex.ContextInteraction, InputToAction.InputContext.InGame))
					{
						interacting = false;
						base.networkView.RPC(this, "RequestInteractStop", uLink.RPCMode.Server);
						InteractStopEvent stopEvent = new InteractStopEvent();
						EventDispatcher.instance.DispatchEvent(stopEvent, true);
					}
				}
			}
			else if (InputManager.IsActionPressed(InputToAction.ActionIndex.ContextInteraction, InputToAction.InputContext.InGame) && InputManager.CurrentContext() == InputToAction.InputContext.InGame)
			{
				// Single-press triggers send their request through RequestInteract, which handles
				// the throttling.
				RequestInteract(m_playerInside);
			}
		}
		// Effects are hidden once m_interactedEffectDuration seconds have passed since the last
		// request; with duration 1 and a request at t=10 they stay on until t>11. This runs even
		// with no player inside.
		if (m_interactedEffectDuration + m_lastInteractTime < Time.time)
		{
			GameObject[] interactedEffects = m_interactedEffects;
			foreach (GameObject gameObject in interactedEffects)
			{
				gameObject.SetActive(false);
			}
		}
		// No prompt is returned while a hold is in progress.
		if (interacting)
		{
			return null;
		}
		return GetDisplayText();
	}

	public void AddInteractVfx(InteractVfxComponent a)
	{
		interactVfxComponents.Add(a);
	}

	private void AllowInteract()
	{
		foreach (InteractVfxComponent interactVfxComponent in interactVfxComponents)
		{
			interactVfxComponent.enabled = true;
		}
	}

	private void DisallowInteract()
	{
		foreach (InteractVfxComponent interactVfxComponent in interactVfxComponents)
		{
			interactVfxComponent.enabled = false;
		}
	}

	private bool InteractBaseStop(GameObject a)
	{
		return InteractStop(a);
	}

	/// <summary>
	/// Sends at most one InteractRequested RPC per second while a reply is pending; after a second
	/// without a reply a new request goes out anyway. Example: request at t=5.0, press again at
	/// t=5.4 is ignored, at t=6.1 it is resent.
	/// </summary>
	public void RequestInteract(GameObject a)
	{
		Logger.Info(GameLog.TRIGGERS, "Request interact: " + m_bHasInteractRequest);
		if (m_bHasInteractRequest && Time.time - m_lastInteractTime < 1f)
		{
			Logger.Warning(GameLog.TRIGGERS, "Currently waiting for an interact request response, ignoring request...");
		}
		else
		{
			base.networkView.RPC(this, "InteractRequested", uLink.RPCMode.Server);
			m_bHasInteractRequest = true;
			m_lastInteractTime = Time.time;
		}
	}

	private bool InteractBaseStart(GameObject a)
	{
		return InteractStart(a);
	}

	/// <summary>
	/// Unregisters from ContextSystem when a player is inside, so a disabled trigger is no longer
	/// polled.
	/// </summary>
	public void OnDisable()
	{
		if ((bool)m_playerInside)
		{
			ContextSystem.s_contextSystem.RemoveTrigger(this);
		}
	}

	/// <summary>
	/// Returns the only ContextTrigger on the object, or, among several, one whose faction rule
	/// accepts the local user's faction; null when there are none. When several qualify an error is
	/// logged and the later one in component order is returned.
	/// </summary>
	public static ContextTrigger FindMostSuitableTriggerComponent(GameObject a)
	{
		ContextTrigger contextTrigger = null;
		ContextTrigger[] components = a.GetComponents<ContextTrigger>(); 
		if (components != null && components.Length != 0)
		{
			if (components.Length == 1)
			{
				contextTrigger = components[0];
			}
			else
			{
				foreach (ContextTrigger contextTrigger2 in components)
				{
					// flag is true when the trigger's object and the local user share a faction; a
					// trigger qualifies when it skips faction checks or flag differs from
					// usedByOtherFaction, the same rule CanInteract applies.
					bool flag = FactionProvider.GetFaction(contextTrigger2.gameObject, true) == RegistrySingleton<NetworkUserSingleton>.instance.GetFaction(true);
					if (!contextTrigger2.factionCheck || flag != contextTrigger2.usedByOtherFaction)
					{
						if (contextTrigger != null)
						{
							Logger.Error(GameLog.GAME_COMPONENTS, "Found two possible Context Triggers to interact with " + contextTrigger.ToString() + " and " + contextTrigger2.ToString());
							contextTrigger = contextTrigger2;
						}
						else
						{
							contextTrigger = contextTrigger2;
						}
					}
				}
			}
		}
		return contextTrigger;
	}

	/// <summary>
	/// Server rejected a hold start: clears the hold and dispatches a stop event, so listeners that
	/// saw the start event also see a matching stop.
	/// </summary>
	[RPC]
	public void OnRecieveInteractStartDenied()
	{
		Logger.Info(GameLog.TRIGGERS, "OnRecieveInteractStartDenied");
		if (!interacting)
		{
			Logger.Error(GameLog.TRIGGERS, "Unexpected Interact denied received...");
		}
		interacting = false;
		InteractStopEvent stopEvent = new InteractStopEvent();
		EventDispatcher.instance.DispatchEvent(stopEvent, true);
	}

	[RPC]
	public void OnRecieveInteractDenied()
	{
		Logger.Info(GameLog.TRIGGERS, "OnRecieveInteractDenied");
		if (!m_bHasInteractRequest)
		{
			Logger.Error(GameLog.TRIGGERS, "Unexpected Interact denied received...");
		}
		m_bHasInteractRequest = false;
	}

	/// <summary>
	/// Server accepted a single-press request: shows the interacted effects, runs Interact for the
	/// local player and starts the cooldown, either at once or after activeDuration via
	/// StartCooldown.
	/// </summary>
	[RPC]
	public void OnRecieveInteractConfirm()
	{
		if (!m_bHasInteractRequest)
		{
			Logger.Error(GameLog.TRIGGERS, "Unexpected Interact Confirm received...");
		}
		m_bHasInteractRequest = false;
		Logger.Info(GameLog.TRIGGERS, "OnRecieveInteractConfirm");
		GameObject[] interactedEffects = m_interactedEffects;
		foreach (GameObject gameObject in interactedEffects)
		{
			gameObject.SetActive(true);
		}
		Interact(NetPlayerClient.LocalPlayer.gameObject);

		if (activeDuration > 0f)
		{
			StartCoroutine(StartCooldown());
		}
		else
		{
			m_cooldownStartTime = Time.time;
		}
	}

	public virtual void Interact(GameObject a)
	{
		InteractBaseStop(a);
	}

	public virtual void Start()
	{
		if ((bool)animationTarget)
		{
			interactAnimationComponent = animationTarget.GetComponent<MultiUserInteractAnimationComponent>();
		}
	}

	public virtual void InteractReceived()
	{
	}

	public bool CanInteract(GameObject a)
	{
		LocalizedString b;
		return CanInteract(a, out b);
	}

	/// <summary>
	/// Checks run in a fixed order and stop at the first failure; b carries a message only for the
	/// cooldown and energon failures, and is null otherwise.
	/// </summary>
	public virtual bool CanInteract(GameObject a, out LocalizedString b)
	{
		CombatEffect component = a.GetComponent<CombatEffect>();
		if (component.KnockedDown() || component.Stunned())
		{
			b = null;
			return false;
		}
		if (robotOnly && !a.GetComponent<NetPlayerClient>().IsRobot())
		{
			b = null;
			return false;
		}
		if (!CanInteractWithAttachedObject(base.gameObject, a, out b))
		{
			return false;
		}
		// Blocks re-use for activeDuration seconds after the last request; with the default start
		// time of -1 and zero duration this passes.
		if (Time.time < m_lastInteractTime + activeDuration)
		{
			b = null;
			return false;
		}
		IEnergonStore energonStoreInterface = EnergonStoreComponent.GetEnergonStoreInterface(a, energonType);
		if (energonStoreInterface == null)
		{
			Logger.Warning(GameLog.TRIGGERS, "Trying to interact with an object that doesn't have a 'EnergonStoreComponent' but this object requires energon: " + a);
			b = null;
			return false;
		}
		// Example: m_coolDownTime 30, cooldown started at t=100, now t=112.5 gives 17.5 seconds
		// left, shown as 17.
		if (m_coolDownTime > 0f && m_cooldownStartTime > 0f)
		{
			float num = m_coolDownTime - (Time.time - m_cooldownStartTime);
			if (num > 0f)
			{
				b = LocalizedString.New(CooldownText, (int)num);
				return false;
			}
		}
		// With usedByOtherFaction false the player must share the object's faction; with it true
		// the player must not. Objects of faction UNKNOWN skip this.
		if (factionCheck)
		{
			Faction faction = FactionProvider.GetFaction(base.gameObject, true);
			if (faction != Faction.UNKNOWN)
			{
				bool flag = FactionProvider.GetFaction(a, true) == faction;
				if (flag == usedByOtherFaction)
				{
					b = null;
					return false;
				}
			}
		}
		// PlayerIsExeptFromCharges lets subclasses waive the energon cost.
		if (!energonStoreInterface.CanSpend(EnergonRequired) && !PlayerIsExeptFromCharges(a))
		{
			b = LocalizedString.New(EnergonRequiredText, EnergonRequired, energonStoreInterface.GetCurrentEnergon());
			return false;
		}
		if (Camera.main == null)
		{
			b = null;
			return false;
		}
		Transform transform = Camera.main.transform;
		// The angle is measured from a point five units behind the camera towards the centre of
		// this object's collider bounds.
		Vector3 rhs = transform.position + transform.forward * -5f;
		if (mustLookAtCenter)
		{
			if (!(Vector3.Dot(transform.transform.forward, (base.collider.bounds.center - rhs).normalized) >= LOOK_AT_CENTER_ANGLE))
			{
				b = null;
				return false;
			}
		}
		b = null;
		return true;
	}

	/// <summary>
	/// Fails with a fixed message when a has a HealthComponent that is not alive or a
	/// generator-powered component that cannot be used, then applies the same faction rule as
	/// CanInteract between a and b.
	/// </summary>
	public bool CanInteractWithAttachedObject(GameObject a, GameObject b, out LocalizedString c)
	{
		HealthComponent healthComponent = a.GetComponent<HealthComponent>();
		if ((bool)healthComponent && !healthComponent.IsAlive)
		{
			c = LocalizedString.New("That has been destroyed");
			return false;
		}
		GeneratorPoweredDeviceComponent generatorPoweredDeviceComponent = a.GetComponent<GeneratorPoweredDeviceComponent>();
		if ((bool)generatorPoweredDeviceComponent && !generatorPoweredDeviceComponent.CanUse())
		{
			c = LocalizedString.New("The generator powering this is destroyed");
			return false;
		}
		if (factionCheck)
		{
			Faction faction = FactionProvider.GetFaction(a, true);
			if (faction != Faction.UNKNOWN)
			{
				bool flag = FactionProvider.GetFaction(b, true) == faction;
				if (flag == usedByOtherFaction)
				{
					c = null;
					return false;
				}
			}
		}
		c = null;
		return true;
	}

	public virtual bool PlayerIsExeptFromCharges(GameObject p)
	{
		return false;
	}

	/// <summary>
	/// Waits activeDuration seconds, so the cooldown countdown begins only after the active period
	/// ends.
	/// </summary>
	private IEnumerator StartCooldown()
	{
		yield return new WaitForSeconds(activeDuration);
		m_cooldownStartTime = Time.time;
	}

	/// <summary>
	/// With -1 stored, CanInteract skips the cooldown check until the next confirmed interaction.
	/// </summary>
	public void CancelCooldown()
	{
		m_cooldownStartTime = -1f;
	}

	/// <summary>
	/// Sorts in descending order of priority: a trigger with priority 2 returns -1 against one with
	/// priority 1, so sorting puts it first.
	/// </summary>
	public int CompareTo(ContextTrigger a)
	{
		if (priority < a.priority)
		{
			return 1;
		}
		if (priority > a.priority)
		{
			return -1;
		}
		return 0;
	}

	public virtual float GetInteractDuration()
	{
		return -1f;
	}
}
