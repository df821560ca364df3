/*
 * Interaction trigger that polls its own state in Update instead of registering with
 * ContextSystem, and shows its prompt through the game UI's secondary notification.
 * CanInteractBase validates the player and, as a side effect, stores the prompt in ActionText via
 * SetDisplayText. Update then shows or hides the popup from that value. Interactions reach the
 * server as RPCs carrying index 0, and OnRecieveInteract runs the confirmed interaction, shows the
 * effects and starts the cooldown. Subclasses extend it through the virtual InteractStart,
 * InteractStop, Interact and CanInteract hooks.
 */
using Logging;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static TUUINotification;

public class MultipleContextTrigger : uLink.MonoBehaviour
{
	/// <summary>
	/// Cosine of the widest allowed angle between camera forward and the direction to this object;
	/// 0.8 is about 37 degrees.
	/// </summary>
	private const float LOOK_AT_CENTER_TOLERANCE = 0.8f;

	/// <summary>
	/// Prompt produced by the latest CanInteractBase run; null hides the popup.
	/// </summary>
	private LocalizedString ActionText;

	private GameObject playerInside;

	protected bool interacting;

	private List<InteractVfxComponent> interactVfxComponents = new List<InteractVfxComponent>();

	public TextID EnergonRequiredText = TextID.UIGameInteractWithCostNoPress;

	public int EnergonRequired;

	public EnergonType energonType;

	public LocalizedString interactText;

	public bool m_isInteractOverTime;

	public bool robotOnly = true;

	public bool factionCheck = true;

	private float m_lastInteractTime = -1f;

	public bool usedByOtherFaction;

	public GameObject animationTarget;

	internal MultiUserInteractAnimationComponent interactAnimationComponent;

	public float activeDuration;

	public bool mustLookAtCenter;

	public float m_coolDownTime = -1f;

	private float m_cooldownStartTime = -1f;

	public GameObject[] m_interactedEffects;

	public float m_interactedEffectDuration = 1f;

	public virtual bool InteractStart(GameObject a, int i)
	{
		Logger.Info(GameLog.TRIGGERS, "InteractStart");
		return true;
	}

	public virtual bool InteractStop(GameObject a)
	{
		return true;
	}

	private void Awake()
	{
	}

	/// <summary>
	/// Only records the local player; no registration is needed because Update polls playerInside
	/// directly.
	/// </summary>
	public void OnTriggerEnter(Collider a)
	{
		if (!ReferenceExtensions.IsLocalPlayer(a.gameObject))
		{
			return;
		}
		GameObject playerObject = ReferenceExtensions.GetPlayerObject(a.gameObject);
		playerInside = playerObject;
	}

	/// <summary>
	/// Hides the popup and, if a hold is running, tells the server to stop it before calling
	/// InteractStop.
	/// </summary>
	public virtual void OnTriggerExit(Collider a)
	{
		if (!ReferenceExtensions.IsLocalPlayer(a.gameObject))
		{
			return;
		}
		GameObject playerObject = ReferenceExtensions.GetPlayerObject(a.gameObject);
		HidePopup();
		playerInside = null;
		if (interacting)
		{
			interacting = false;
			base.networkView.RPC("RequestInteractStop", uLink.RPCMode.Server);
		}
		InteractBaseStop(playerObject);
	}

	private void Update()
	{
		if (playerInside != null)
		{
			if (m_isInteractOverTime)
			{
				// In hold mode a press while CanInteractBase passes starts the hold; the release
				// check below runs even when the player can no longer interact, so a started hold
				// can still be stopped.
				if (CanInteractBase(playerInside))
				{
					SetDisplayText(interactText);
					if (InputManager.IsActionPressed(InputToAction.ActionIndex.ContextInteraction, InputToAction.InputContext.InGame))
					{
						interacting = true;
						base.networkView.RPC("RequestInteractStart", uLink.RPCMode.Server, 0, false);
					}
				}
				if (interacting && InputManager.IsActionReleased(InputToAction.ActionIndex.ContextInteraction, InputToAction.InputContext.InGame))
				{
					interacting = false;
					base.networkView.RPC("RequestInteractStop", uLink.RPCMode.Server);
				}
			}
			else  if (CanInteractBase(playerInside))
			{
				SetDisplayText(interactText);
				// Single-press triggers fire on key release rather than on press.
				if (InputManager.IsActionReleased(InputToAction.ActionIndex.ContextInteraction, InputToAction.InputContext.InGame))
				{
					InteractBase(playerInside, 0);
				}
			}
			// ActionText was just set by CanInteractBase, so the popup tracks this frame's result.
			if (ActionText != null)
			{
				ShowPopup(ActionText);
			}
			else
			{
				HidePopup();
			}
		}
		// Effects turn off m_interactedEffectDuration seconds after the last confirmed
		// interaction; with the defaults 1 and -1 the sum is 0, so they are hidden from the first
		// frame.
		if (m_interactedEffectDuration + m_lastInteractTime < Time.time)
		{
			GameObject[] interactedEffects = m_interactedEffects;
			foreach (GameObject gameObject in interactedEffects)
			{
				gameObject.SetActive(false);
			}
		}
	}

	public void ShowPopup(LocalizedString q)
	{
		IGameUI.SecondaryNotification(q, true, 0, Faction.UNKNOWN, null, PriorityLevel.Low);
	}
	public void HidePopup()
	{
		IGameUI.HideSecondaryNotification();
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
	/// Only sends the index to the server; the interaction itself happens when OnRecieveInteract
	/// arrives.
	/// </summary>
	private void InteractBase(GameObject a, int i)
	{
		Logger.Info(GameLog.TRIGGERS, "Request interact");
		uLink.NetworkView.Get(this).RPC<int>("InteractRequested", uLink.RPCMode.Server, i);
	}

	private bool InteractBaseStart(GameObject a, int i)
	{
		return InteractStart(a, i);
	}

	/// <summary>
	/// Records the interaction time on confirmation, so the activeDuration lockout and effect
	/// timing count from the server's reply. The cooldown coroutine starts when either
	/// activeDuration or m_coolDownTime is positive, and sets the start time after activeDuration.
	/// </summary>
	[RPC]
	public void OnRecieveInteract()
	{
		GameObject[] interactedEffects = m_interactedEffects;
		foreach (GameObject gameObject in interactedEffects)
		{
			gameObject.SetActive(true);
		}
		m_lastInteractTime = Time.time;
		Interact(NetPlayerClient.LocalPlayer.gameObject);
		if (activeDuration > 0f || m_coolDownTime > 0f)
		{
			StartCoroutine(StartCooldown());
		}
	}

	public virtual void Start()
	{
		if ((bool)animationTarget)
		{
			interactAnimationComponent = animationTarget.GetComponent<MultiUserInteractAnimationComponent>();
		}
	}

	public virtual bool Interact(GameObject a)
	{
		Logger.Info(GameLog.TRIGGERS, "Interact");
		return true;
	}

	public virtual void InteractReceived()
	{
	}

	public virtual bool CanInteract(GameObject p)
	{
		return true;
	}

	/// <summary>
	/// Each failed check sets a prompt explaining it, or clears it, and returns false; checks stop
	/// at the first failure. The player component is looked up on p first, then on its parents.
	/// </summary>
	private bool CanInteractBase(GameObject p)
	{
		NetPlayerClient component;

		component = p.GetComponent<NetPlayerClient>();
		if (component == null)
		{
			component = GameObjectExtensions.GetComponentInParents<NetPlayerClient>(p, true);
		}
		if (robotOnly && !component.IsRobot())
		{
			SetDisplayText(null);
			return false;
		}
		if (!CanInteractWithAttachedObject(base.gameObject, p))
		{
			return false;
		}
		if (Time.time < m_lastInteractTime + activeDuration)
		{
			SetDisplayText(TextID.UIGameInteractionAlreadyActive);
			return false;
		}
		IEnergonStore energonStoreInterface = EnergonStoreComponent.GetEnergonStoreInterface(p, energonType);
		if (energonStoreInterface == null)
		{
			Logger.Warning(GameLog.TRIGGERS, "Trying to interact with an object that doesn't have a 'EnergonStoreComponent' but this object requires energon: " + p);
			SetDisplayText(null);
			return false;
		}
		// Example: m_coolDownTime 10, cooldown started at t=50, now t=53.2 gives 6.8 seconds left,
		// shown as 6.
		if (m_coolDownTime > 0f && m_cooldownStartTime > 0f)
		{
			float num = m_coolDownTime - (Time.time - m_cooldownStartTime);
			if (num > 0f)
			{
				SetDisplayText(LocalizedString.New(TextID.UIGameGenericCooldown, (int)num));
				return false;
			}
		}
		if (!energonStoreInterface.CanSpend(EnergonRequired))
		{
			SetDisplayText(LocalizedString.New(EnergonRequiredText, EnergonRequired, energonStoreInterface.GetCurrentEnergon()));
			return false;
		}
		// Clears any earlier message before the subclass hook, so an override of CanInteract can
		// set its own text.
		SetDisplayText(null);
		if (!CanInteract(p))
		{
			return false;
		}
		if (Camera.main == null)
		{
			SetDisplayText(null);
			return false;
		}
		Transform transform = Camera.main.transform;
		// Direction is measured from the camera to this object's transform position.
		if (mustLookAtCenter)
		{
			if (Vector3.Dot(transform.transform.forward, (base.transform.position - transform.position).normalized) < LOOK_AT_CENTER_TOLERANCE)
			{
				SetDisplayText(null);
				return false;
			}
			return true;
		}
		return true;
	}

	/// <summary>
	/// Same rules as the attached-object check in ContextTrigger, but failures are reported through
	/// SetDisplayText instead of an out parameter.
	/// </summary>
	public bool CanInteractWithAttachedObject(GameObject a, GameObject b)
	{
		HealthComponent healthComponent = a.GetComponent<HealthComponent>();
		if ((bool)healthComponent && !healthComponent.IsAlive)
		{
			SetDisplayText(TextID.UIGameDeviceDestroyed);
			return false;
		}
		GeneratorPoweredDeviceComponent generatorPoweredDeviceComponent = a.GetComponent<GeneratorPoweredDeviceComponent>();
		if ((bool)generatorPoweredDeviceComponent && !generatorPoweredDeviceComponent.CanUse())
		{
			SetDisplayText(TextID.UIGamePoweringGeneratorDestroyed);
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
					SetDisplayText(null);
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Delays setting the cooldown start by activeDuration, so the cooldown counts from the end of
	/// the active period.
	/// </summary>
	private IEnumerator StartCooldown()
	{
		yield return new WaitForSeconds(activeDuration);
		m_cooldownStartTime = Time.time;
	}

	public void SetDisplayText(LocalizedString q)
	{
		ActionText = q;
	}

	public void SetDisplayText(TextID t)
	{
		ActionText = LocalizedString.New(t);
	}
}
