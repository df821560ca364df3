/*
 * Ties a character or NPC object to its floating HUD instance. Start caches the health and name
 * providers and a height offset. For objects not tagged "Player" it also dispatches a
 * ProxyHUDInitialisedEvent. RegisterUI stores the instance that every Send method and
 * UpdateBuildNotification write to. Update waits until the local player and its ModuleController
 * are found. For player objects it then drops the old HUD and dispatches the event again whenever
 * the faction changes. The Send methods pass combat, status and notification events to the
 * instance's subcomponents, and drop them when there is no instance or component or, for hit
 * messages, when the instance is out of long range.
 */
using UnityEngine;
using Assets.Scripts.Game.Events.HUD.NPC;

public class ProxyHUDComponent : MonoBehaviour
{
	public bool isOwner;

	public bool isPlayer;

	public bool showNameplate;

	public bool showAdvancedNPCNameplate;

	public float advancedNPCNameplateOverideDistance;

	public bool showHealthShieldBar;

	public bool showHealthBar;

	public bool showHitmarks;

	public bool showNeedHealIndicator;

	public bool showExpNotification;

	public bool showDeathMarker;

	public bool showGroupLeaderTargetMarking;

	public bool showLootCollectedNotification;

	public bool showBuildNotification;

	public bool showTargetThreat = true;

	/// <summary>
	/// SendHitmark reads this for the owner's health ratio; GetComponents fills it from this object
	/// only when it is unassigned.
	/// </summary>
	public HealthComponent healthComponent;

	public DisplayNameProviderClient playerDisplayNameProvider;

	public NPCDisplayName npcDisplayNameProvider;

	private CapsuleCollider capsuleCollider;

	private CharacterController characterController;

	public Faction proxyFaction;

	/// <summary>
	/// This is the world-space height above the transform where the HUD sits, as used by
	/// GetCurrentScreenPos.
	/// </summary>
	private float heightOffset;

	private TUUIProxyHUDInstance proxyHUDInstance;

	/// <summary>
	/// Set whenever the initialise event is dispatched; OnDisable clears it, so re-enabling leads
	/// Update to dispatch it again.
	/// </summary>
	private bool initialiseEventFired;

	public float defaultHeightOffset;

	private GameObject localPlayer;

	private ModuleController moduleControl;

	private NetworkUserProxyState networkUserProxyState;

	private NetworkUserClientState networkUserClientState;

	public bool isCloaked;

	/// <summary>
	/// Nothing in this class reads or writes this field; it is only exposed for assignment.
	/// </summary>
	public NetworkProxyHUDComponent networkProxyHUDComponent;

	public TUUIProxyHUDInstance GetProxyHudInstance()
	{
		return this.proxyHUDInstance;
	}

	/// <summary>
	/// Fills only references that are still unassigned, so values set in the inspector are kept.
	/// Players search parent objects for the display name provider, while NPCs take the
	/// NPCDisplayName on this object.
	/// </summary>
	public void GetComponents()
	{
		if (!this.healthComponent)
		{
			this.healthComponent = base.GetComponent<HealthComponent>();
		}
		if (this.isPlayer)
		{
			if (!this.playerDisplayNameProvider)
			{
				this.playerDisplayNameProvider = GameObjectExtensions.GetComponentInParents<DisplayNameProviderClient>(base.gameObject, true);
			}
		}
		else if (!this.npcDisplayNameProvider)
		{
			this.npcDisplayNameProvider = base.gameObject.GetComponent<NPCDisplayName>();
		}
	}

	private void FireInitialiseEvent()
	{
		ProxyHUDInitialisedEvent proxyHUDInitialise = new ProxyHUDInitialisedEvent();
		proxyHUDInitialise.proxyHUDComponent = this;
		proxyHUDInitialise.ownerObject = base.gameObject;
		EventDispatcher.instance.DispatchEvent(proxyHUDInitialise, true);
		this.initialiseEventFired = true;
	}

	private void Start()
	{
		this.GetComponents();
		this.characterController = base.GetComponentInChildren<CharacterController>();
		if (this.characterController)
		{
			this.heightOffset = this.characterController.height;
		}
		// A controller height of 1.2 with a defaultHeightOffset of 2 gives 2. With no controller
		// the offset stays 0, so it also becomes the default.
		if (this.heightOffset < this.defaultHeightOffset)
		{
			this.heightOffset = this.defaultHeightOffset;
		}
		// Objects tagged Player skip the event here; Update sends it once the local player, module
		// controller and faction are known.
		if (!(base.gameObject.tag == "Player"))
		{
			this.FireInitialiseEvent();
		}
	}

	private void Update()
	{
		// Each missing dependency costs one frame, because the method caches it and returns. The
		// checks below therefore run only after every lookup has succeeded.
		if (!this.localPlayer)
		{
			this.localPlayer = PlayerControlClient.localPlayer;
			return;
		}
		if (!this.moduleControl)
		{
			this.moduleControl = this.localPlayer.GetComponentInChildren<ModuleController>();
			return;
		}
		if (this.isPlayer)
		{
			Faction faction;
			// A non-owned player reads its faction from the proxy state, and the owner reads it
			// from the client state, each found in a parent object.
			if (!this.isOwner)
			{
				if (!this.networkUserProxyState)
				{
					this.networkUserProxyState = GameObjectExtensions.GetComponentInParents<NetworkUserProxyState>(base.gameObject, true);
					return;
				}
				faction = this.networkUserProxyState.Character.faction;
			}
			else
			{
				if (!this.networkUserClientState)
				{
					this.networkUserClientState = GameObjectExtensions.GetComponentInParents<NetworkUserClientState>(base.gameObject, true);
					return;
				}
				faction = this.networkUserClientState.Character.faction;
			}
			// Before the first dispatch, proxyFaction isn't updated here. A later frame compares
			// it with the real faction and dispatches again if the two differ.
			if (this.initialiseEventFired)
			{
				if (this.proxyFaction == faction)
				{
					return;
				}
				this.proxyFaction = faction;
			}
		}
		else if (this.initialiseEventFired)
		{
			return;
		}
		// The current HUD is removed before the event goes out again, so the old instance is
		// detached from its manager first.
		this.RemoveProxyHUD();
		this.FireInitialiseEvent();
	}

	private void OnDisable()
	{
		this.RemoveProxyHUD();
		// Resetting the flag lets Update dispatch a fresh initialise event when the object is
		// enabled again.
		this.initialiseEventFired = false;
	}

	private void RemoveProxyHUD()
	{
		if (this.proxyHUDInstance != null)
		{
			TUUIProxyHUDManager proxyHudManager = this.proxyHUDInstance.GetProxyHudManager();
			if (proxyHudManager)
			{
				proxyHudManager.RemoveProxyHUDInstance(this.proxyHUDInstance);
			}
		}
	}

	public void RegisterUI(TUUIProxyHUDInstance ui)
	{
		this.proxyHUDInstance = ui;
	}

	public float GetHeightOffset()
	{
		return this.heightOffset;
	}

	public void SendHitmark(ModuleEffect.DamageType damageType, float healthDamage, float shieldDamage, bool isCritical, float hitmarkAngle, bool affectingCharacter, bool offHandWeapon = false)
	{
		// Nothing shows when total damage is zero or less. Each positive part under 1 is raised to
		// 1, so 0.3 health and 0 shield display as 1 and 0.
		if (healthDamage + shieldDamage <= 0f)
		{
			return;
		}
		if (healthDamage > 0f && healthDamage < 1f)
		{
			healthDamage = 1f;
		}
		if (shieldDamage > 0f && shieldDamage < 1f)
		{
			shieldDamage = 1f;
		}
		if (this.proxyHUDInstance && this.proxyHUDInstance.GetHitmarksComponent())
		{
			// Hits on a HUD that isn't in long range are dropped without being displayed.
			if (!this.proxyHUDInstance.GetInLongRange())
			{
				return;
			}
			bool flag = false;
			// For the owner's HUD the damage type becomes All, and the flag passed on is true
			// below 75% health; for example 60 of 100 gives 0.6 and sets it.
			if (this.isOwner)
			{
				damageType = ModuleEffect.DamageType.All;
				float num = this.healthComponent.Health / this.healthComponent.MaxHealth;
				if ((double)num < 0.75)
				{
					flag = true;
				}
			}
			this.proxyHUDInstance.GetHitmarksComponent().HitReceived(damageType, healthDamage, shieldDamage, isCritical, flag, hitmarkAngle, affectingCharacter, offHandWeapon);
		}
	}

	public void SendExpNotification(string source, int value, bool multiplier)
	{
		// Unlike the hit messages, experience notifications skip the long-range check and are
		// queued whenever the component exists.
		if (this.proxyHUDInstance && this.proxyHUDInstance.GetExpNotificationComponent())
		{
			this.proxyHUDInstance.GetExpNotificationComponent().AddNotificationToQueue(source, value, multiplier);
		}
	}

	public void SendHeal(float healAmount, bool isCritical, float hitmarkAngle, bool offHandWeapon = false)
	{
		if (healAmount <= 0f)
		{
			return;
		}
		// Any positive heal below 1 shows as 1; zero or negative heals show nothing.
		if (healAmount < 1f)
		{
			healAmount = 1f;
		}
		if (this.proxyHUDInstance && this.proxyHUDInstance.GetHitmarksComponent())
		{
			if (!this.proxyHUDInstance.GetInLongRange())
			{
				return;
			}
			this.proxyHUDInstance.GetHitmarksComponent().HealReceived(healAmount, isCritical, hitmarkAngle, offHandWeapon);
		}
	}

	/// <summary>
	/// SendMiss and the methods that follow share one guard: with no HUD, no hitmarks component, or
	/// an out-of-range instance, the message is dropped.
	/// </summary>
	public void SendMiss(bool offHandWeapon = false)
	{
		if (this.proxyHUDInstance && this.proxyHUDInstance.GetHitmarksComponent())
		{
			if (!this.proxyHUDInstance.GetInLongRange())
			{
				return;
			}
			this.proxyHUDInstance.GetHitmarksComponent().MissReceived(offHandWeapon);
		}
	}

	public void SendEvade(bool offHandWeapon = false)
	{
		if (this.proxyHUDInstance && this.proxyHUDInstance.GetHitmarksComponent())
		{
			if (!this.proxyHUDInstance.GetInLongRange())
			{
				return;
			}
			this.proxyHUDInstance.GetHitmarksComponent().EvadeReceived(offHandWeapon);
		}
	}

	public void SendAbsorb(bool offHandWeapon = false)
	{
		if (this.proxyHUDInstance && this.proxyHUDInstance.GetHitmarksComponent())
		{
			if (!this.proxyHUDInstance.GetInLongRange())
			{
				return;
			}
			this.proxyHUDInstance.GetHitmarksComponent().AbsorbReceived(offHandWeapon);
		}
	}

	public void SendImmuneToDamage(bool offHandWeapon = false)
	{
		if (this.proxyHUDInstance && this.proxyHUDInstance.GetHitmarksComponent())
		{
			if (!this.proxyHUDInstance.GetInLongRange())
			{
				return;
			}
			// true marks immunity to damage, while SendImmuneToHeal passes false to the same call.
			this.proxyHUDInstance.GetHitmarksComponent().ImmuneReceived(true, offHandWeapon);
		}
	}

	public void SendImmuneToHeal(bool offHandWeapon = false)
	{
		if (this.proxyHUDInstance && this.proxyHUDInstance.GetHitmarksComponent())
		{
			if (!this.proxyHUDInstance.GetInLongRange())
			{
				return;
			}
			this.proxyHUDInstance.GetHitmarksComponent().ImmuneReceived(false, offHandWeapon);
		}
	}

	public void SendRedirect(ModuleEffect.DamageType damageType, float healthDamage, float shieldDamage, bool offHandWeapon = false)
	{
		if (this.proxyHUDInstance && this.proxyHUDInstance.GetHitmarksComponent())
		{
			if (!this.proxyHUDInstance.GetInLongRange())
			{
				return;
			}
			// Unlike SendHitmark, redirect amounts go through unrounded and zero amounts aren't
			// filtered out.
			this.proxyHUDInstance.GetHitmarksComponent().RedirectReceived(damageType, healthDamage, shieldDamage, offHandWeapon);
		}
	}

	public void SendResisted(bool offHandWeapon = false)
	{
		if (this.proxyHUDInstance && this.proxyHUDInstance.GetHitmarksComponent())
		{
			if (!this.proxyHUDInstance.GetInLongRange())
			{
				return;
			}
			this.proxyHUDInstance.GetHitmarksComponent().ResistedReceived(offHandWeapon);
		}
	}

	/// <summary>
	/// Every case except None shows the status text above this HUD. Only when target is the local
	/// player does it also raise a critical notification and, in most cases, start or stop a sound.
	/// Applying uses the duration from the ModuleController that Update cached, and removing sends
	/// duration 0 with the flag set to true.
	/// </summary>
	public void SendCustomHitmark(ModuleEffectGroup.ModuleHitmark hitmarkType, bool apply, GameObject target)
	{
		if (this.proxyHUDInstance && this.proxyHUDInstance.GetHitmarksComponent())
		{
			switch (hitmarkType)
			{
			case ModuleEffectGroup.ModuleHitmark.None:
				return;
			case ModuleEffectGroup.ModuleHitmark.Stunned:
				this.proxyHUDInstance.GetHitmarksComponent().CustomReceived(TextManager.Text(TextID.UIGameCriticalStunned), apply);
				// GameObject equality compares object identity, so a status on any other character
				// only shows as a hitmark.
				if (this.localPlayer == target)
				{
					if (apply)
					{
						float customHitmarkDuration = this.moduleControl.GetCustomHitmarkDuration(ModuleEffectGroup.ModuleHitmark.Stunned);
						LogicToUIPassthrough.CriticalNotification(TextManager.Text(TextID.UIGameCriticalStunned), TUUICriticalNotifications.notificationPriority.stunned, customHitmarkDuration, false, null);
						AudioManager.PostEvent("StatusEffects/Debuffs/Stunned", Fabric.ActionType.PlaySound, base.gameObject);
					}
					else
					{
						LogicToUIPassthrough.CriticalNotification(TextManager.Text(TextID.UIGameCriticalStunned), TUUICriticalNotifications.notificationPriority.stunned, 0f, true, null);
						AudioManager.PostEvent("StatusEffects/Debuffs/Stunned", Fabric.ActionType.StopSound, base.gameObject);
					}
				}
				return;
			case ModuleEffectGroup.ModuleHitmark.KnockedDown:
				this.proxyHUDInstance.GetHitmarksComponent().CustomReceived(TextManager.Text(TextID.UIGameCriticalKnockedDown), apply);
				if (this.localPlayer == target)
				{
					if (apply)
					{
						float customHitmarkDuration2 = this.moduleControl.GetCustomHitmarkDuration(ModuleEffectGroup.ModuleHitmark.KnockedDown);
						// KnockedDown uses the equipmentDisabled priority and plays no sound.
						LogicToUIPassthrough.CriticalNotification(TextManager.Text(TextID.UIGameCriticalKnockedDown), TUUICriticalNotifications.notificationPriority.equipmentDisabled, customHitmarkDuration2, false, null);
					}
					else
					{
						LogicToUIPassthrough.CriticalNotification(TextManager.Text(TextID.UIGameCriticalKnockedDown), TUUICriticalNotifications.notificationPriority.equipmentDisabled, 0f, true, null);
					}
				}
				return;
			case ModuleEffectGroup.ModuleHitmark.WeaponJammed:
				this.proxyHUDInstance.GetHitmarksComponent().CustomReceived(TextManager.Text(TextID.UIGameCriticalWeaponJammed), apply);
				if (this.localPlayer == target)
				{
					if (apply)
					{
						float customHitmarkDuration3 = this.moduleControl.GetCustomHitmarkDuration(ModuleEffectGroup.ModuleHitmark.WeaponJammed);
						LogicToUIPassthrough.CriticalNotification(TextManager.Text(TextID.UIGameCriticalWeaponJammed), TUUICriticalNotifications.notificationPriority.weaponDisabled, customHitmarkDuration3, false, null);
						AudioManager.PostEvent("StatusEffects/Debuffs/WeaponDisabled_Activate", Fabric.ActionType.PlaySound, base.gameObject);
					}
					else
					{
						LogicToUIPassthrough.CriticalNotification(TextManager.Text(TextID.UIGameCriticalWeaponJammed), TUUICriticalNotifications.notificationPriority.weaponDisabled, 0f, true, null);
						AudioManager.PostEvent("StatusEffects/Debuffs/WeaponDisabled_Activate", Fabric.ActionType.StopSound, base.gameObject);
					}
				}
				return;
			case ModuleEffectGroup.ModuleHitmark.EquipmentBlocked:
				// EquipmentBlocked shows the stunned-equipment-disabled text with the
				// equipmentDisabled priority.
				this.proxyHUDInstance.GetHitmarksComponent().CustomReceived(TextManager.Text(TextID.UIGameCriticalStunnedEquipmentDisabled), apply);
				if (this.localPlayer == target)
				{
					if (apply)
					{
						float customHitmarkDuration4 = this.moduleControl.GetCustomHitmarkDuration(ModuleEffectGroup.ModuleHitmark.EquipmentBlocked);
						LogicToUIPassthrough.CriticalNotification(TextManager.Text(TextID.UIGameCriticalStunnedEquipmentDisabled), TUUICriticalNotifications.notificationPriority.equipmentDisabled, customHitmarkDuration4, false, null);
						AudioManager.PostEvent("StatusEffects/Debuffs/EquipmentDisabled_Activate", Fabric.ActionType.PlaySound, base.gameObject);
					}
					else
					{
						LogicToUIPassthrough.CriticalNotification(TextManager.Text(TextID.UIGameCriticalStunnedEquipmentDisabled), TUUICriticalNotifications.notificationPriority.equipmentDisabled, 0f, true, null);
						AudioManager.PostEvent("StatusEffects/Debuffs/EquipmentDisabled_Activate", Fabric.ActionType.StopSound, base.gameObject);
					}
				}
				return;
			case ModuleEffectGroup.ModuleHitmark.Immobolized:
				this.proxyHUDInstance.GetHitmarksComponent().CustomReceived(TextManager.Text(TextID.UIGameCriticalImmobilized), apply);
				if (this.localPlayer == target)
				{
					if (apply)
					{
						float customHitmarkDuration5 = this.moduleControl.GetCustomHitmarkDuration(ModuleEffectGroup.ModuleHitmark.Immobolized);
						// Immobolized uses the weaponDisabled priority, like WeaponJammed.
						LogicToUIPassthrough.CriticalNotification(TextManager.Text(TextID.UIGameCriticalImmobilized), TUUICriticalNotifications.notificationPriority.weaponDisabled, customHitmarkDuration5, false, null);
						AudioManager.PostEvent("StatusEffects/Debuffs/Immobilised", Fabric.ActionType.PlaySound, base.gameObject);
					}
					else
					{
						LogicToUIPassthrough.CriticalNotification(TextManager.Text(TextID.UIGameCriticalImmobilized), TUUICriticalNotifications.notificationPriority.weaponDisabled, 0f, true, null);
						AudioManager.PostEvent("StatusEffects/Debuffs/Immobilised", Fabric.ActionType.StopSound, base.gameObject);
					}
				}
				return;
			case ModuleEffectGroup.ModuleHitmark.Slowed:
				// Slowed raises no critical notification for the local player and only plays or
				// stops its sound.
				this.proxyHUDInstance.GetHitmarksComponent().CustomReceived(TextManager.Text(TextID.UIGameCombatStatusSlowed), apply);
				if (this.localPlayer == target)
				{
					if (apply)
					{
						AudioManager.PostEvent("StatusEffects/Debuffs/Slow", Fabric.ActionType.PlaySound, base.gameObject);
					}
					else
					{
						AudioManager.PostEvent("StatusEffects/Debuffs/Slow", Fabric.ActionType.StopSound, base.gameObject);
					}
				}
				return;
			default:
				// Any other value shows "Default: " followed by its enum name, for example
				// "Default: X" for a member named X.
				this.proxyHUDInstance.GetHitmarksComponent().CustomReceived("Default: " + hitmarkType.ToString(), apply);
				return;
			}
		}
	}

	public void SendLootCollectedNotification(string name, int quantity, bool successful)
	{
		if (this.proxyHUDInstance && this.proxyHUDInstance.GetLootCollectedNotificationComponent())
		{
			this.proxyHUDInstance.GetLootCollectedNotificationComponent().AddNotificationToQueue(name, quantity, successful);
		}
	}

	private void OnDisplayName(DisplayNameProviderClient displayName)
	{
		// Does nothing until both the HUD instance and its nameplate exist, then swaps the
		// nameplate's name provider.
		if (this.proxyHUDInstance != null && this.proxyHUDInstance.GetNameplateComponent() != null)
		{
			this.proxyHUDInstance.GetNameplateComponent().displayNameProvider = displayName;
		}
	}

	public Vector3 GetCurrentScreenPos()
	{
		// Lifts the position by the height offset and returns Camera.main viewport coordinates. In
		// those, x and y run from 0 to 1 across the view and z is the distance in world units, so
		// the screen centre gives (0.5, 0.5, d).
		Vector3 position = new Vector3(base.transform.position.x, base.transform.position.y + this.GetHeightOffset(), base.transform.position.z);
		return Camera.main.WorldToViewportPoint(position);
	}

	public void UpdateBuildNotification(bool condition, string text)
	{
		if (!this.proxyHUDInstance)
		{
			return;
		}
		UILabel buildNotificationComponent = this.proxyHUDInstance.GetBuildNotificationComponent();
		if (!buildNotificationComponent)
		{
			return;
		}
		// The enabled flag is written only when it changes. The text is updated only while
		// condition is true, so a hidden label keeps its last text.
		if (!condition)
		{
			if (buildNotificationComponent.enabled)
			{
				buildNotificationComponent.enabled = false;
			}
			return;
		}
		if (!buildNotificationComponent.enabled)
		{
			buildNotificationComponent.enabled = true;
		}
		buildNotificationComponent.text = text;
	}
}
