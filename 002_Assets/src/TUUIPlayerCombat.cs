/*
 * Drives the combat HUD for the local player's bot. Each frame it reads weapon, equipment,
 * consumable, shield, special-charge and nitro state from the player's components. It writes
 * icons, colours, flags, timers and fill amounts into UIDataStore and plays NGUI tweens on the
 * panel widgets. Update first waits for BotSpawned to find the local player and cache its
 * components, then picks robot or vehicle mode each frame and updates only the slots that mode
 * shows. Per-slot state enums remember the last icon state, so the writes and tweens tied to a
 * state change run once per transition rather than every frame. Slot indices are zero-based while
 * data-store keys are one-based, so slot 0 writes under Weapon1 or Equipment1.
 */
using UnityEngine;

public class TUUIPlayerCombat : MonoBehaviour
{
	/// <summary>
	/// Used by UpdateSpecialBar, where the level-2 fill is specialBar2Scale + (level-2 charge
	/// fraction) * specialBar2Modifier, so the modifier sets the span of the fill and
	/// specialBar2Scale its starting offset.
	/// </summary>
	public float specialBar2Modifier;
	public float specialBar2Scale;

	public Color blue;
	public Color offensiveLvl1Color;
	public Color defensiveLvl1Color;
	public Color utilityLvl1Color;
	public Color offensiveColor;
	public Color defensiveColor;
	public Color utilityColor;
	public Color defaultColor;
	public Color inactiveColor;
	public Color electricalDamageFromColor;
	public Color plasmaDamageFromColor;
	public Color physicalDamageFromColor;
	public Color healingFromColor;
	public Color electricalDamageToColor;
	public Color plasmaDamageToColor;
	public Color physicalDamageToColor;
	public Color healingToColor;
    public GameObject robotElements;
    public GameObject vehicleElements;
    public GameObject specialBarRobotElements;
    public GameObject specialBarVehicleElements;

	/// <summary>
	/// The two background tweens are swapped on every mode change: forward for the layout being
	/// shown, reverse for the other.
	/// </summary>
	public TweenAlpha backgroundBotAlpha;
	public TweenAlpha backgroundVehicleAlpha;
    public TweenPosition robotElementsTweenPosition;
    public TweenPosition vehicleElementsTweenPosition;
    public TweenPosition specialBarTweenPosition;
    public TweenPosition weaponChargeTweenPosition;

	public float OverheatArrowMaxRotation;
	public float OverheatArrowStartFlashingRotation;

	/// <summary>
	/// Prefix for every data-store key this component writes; slot names and fields are appended,
	/// giving keys such as UIHud.CombatPanel.Equipment2.Timer.
	/// </summary>
	private string dataStorePathStr = "UIHud.CombatPanel.";

	/// <summary>
	/// Remembered icon states. The Update methods compare against them and repeat a state's writes
	/// and tweens only when the icon enters that state; None is the reset value that forces the
	/// next update to apply whatever state it finds.
	/// </summary>
	enum ConsumableIconState
	{
		None,
		Unavailable,
		Unequipped,
		Available,
		Recharging
	};
	enum EquipmentIconState
	{
		None,
		Unavailable,
		Available,
		Recharging
	};
	enum WeaponIconState
	{
		None,
		Unavailable,
		Available,
		Selected
	};
	enum EnergonShieldState
	{
		None,
		Unavailable,
		InsufficientEnergon,
		Available,
		Active,
		Recharging
	};
	BotData botData;
	GameObject localPlayer;

	PlayerInterface playerInterface;
	PlayerControlClient playerControlClient;
	public WeaponControlClient weaponControlClient;
	ModuleController m_ClientModuleController;
	EnergonStoreComponent energonStoreComponent;
	GroundVehicle groundVehicleComponent;

	/// <summary>
	/// Indexed by zero-based slot: equipment slots 0-2 are the robot slots, 3 is the vehicle slot
	/// and 4 the transformation action, matching EquipmentTweens; weapon slot 3 is the vehicle
	/// weapon.
	/// </summary>
	TUUIPlayerCombat.EquipmentIconState[] equipmentTimerActive = new TUUIPlayerCombat.EquipmentIconState[5];
	TUUIPlayerCombat.WeaponIconState[] weaponTimerActive = new TUUIPlayerCombat.WeaponIconState[4];

	TUUIPlayerCombat.EnergonShieldState energonShieldTimerActive;
	TUUIPlayerCombat.ConsumableIconState consumableTimerActive;

	private string currentGameMode;

	public TweenAlpha eq1TweenAlpha;
	public TweenAlpha eq1KeyTweenAlpha;
	public TweenScale eq1TweenScale;
	public TweenScale eq1BGFillTweenScale;
	public Transform eq1RechargeLineTransform;

	public TweenAlpha eq2TweenAlpha;
	public TweenAlpha eq2KeyTweenAlpha;
	public TweenScale eq2TweenScale;
	public TweenScale eq2BGFillTweenScale;
	public Transform eq2RechargeLineTransform;

	public TweenAlpha eq3TweenAlpha;
	public TweenAlpha eq3KeyTweenAlpha;
	public TweenScale eq3TweenScale;
	public TweenScale eq3BGFillTweenScale;
	public Transform eq3RechargeLineTransform;

	public TweenAlpha eqVehicleTweenAlpha;
	public TweenAlpha eqVehicleKeyTweenAlpha;
	public TweenScale eqVehicleTweenScale;
	public TweenScale eqVehicleBGFillTweenScale;
	public Transform eqVehicleRechargeLineTransform;

	public TweenAlpha eqTransformationActionTweenAlpha;
	public TweenAlpha eqTransformationActionKeyTweenAlpha;
	public TweenScale eqTransformationActionTweenScale;
	public TweenScale eqTransformationActionBGFillTweenScale;
	public Transform eqTransformationActionRechargeLineTransform;

	public TweenAlpha energonShieldTweenAlpha;
	public TweenAlpha energonShieldKeyTweenAlpha;
	public TweenScale energonShieldTweenScale;
	public TweenScale energonShieldBGFillTweenScale;
	public Transform energonShieldRechargeLineTransform;

	public TweenAlpha consumableTweenAlpha;
	public TweenAlpha consumableKeyTweenAlpha;
	public TweenScale consumableTweenScale;
	public TweenScale consumableBGFillTweenScale;
	public Transform consumableRechargeLineTransform;

	public TweenAlpha consumableVehicleTweenAlpha;
	public TweenAlpha consumableVehicleKeyTweenAlpha;
	public TweenScale consumableVehicleTweenScale;
	public TweenScale consumableVehicleBGFillTweenScale;
	public Transform consumableVehicleRechargeLineTransform;

	public TweenScale weapon1BGTweenScale;
	public TweenScale weapon1BGFillTweenScale;
	public TweenScale weapon1IconTweenScale;
	public TweenAlpha weapon1TweenAlpha;
	public TweenAlpha weapon1KeyTweenAlpha;
    public TweenPosition weapon1TypeIconTweenPosition;

	public TweenScale weapon2BGTweenScale;
	public TweenScale weapon2BGFillTweenScale;
	public TweenScale weapon2IconTweenScale;
	public TweenAlpha weapon2TweenAlpha;
	public TweenAlpha weapon2KeyTweenAlpha;
    public TweenPosition weapon2TypeIconTweenPosition;

	public TweenScale weapon3BGTweenScale;
	public TweenScale weapon3BGFillTweenScale;
	public TweenScale weapon3IconTweenScale;
	public TweenAlpha weapon3TweenAlpha;
	public TweenAlpha weapon3KeyTweenAlpha;
    public TweenPosition weapon3TypeIconTweenPosition;

	public TweenScale weaponVehicleBGTweenScale;
	public TweenScale weaponVehicleBGFillTweenScale;
	public TweenScale weaponVehicleIconTweenScale;
	public TweenAlpha weaponVehicleTweenAlpha;
	public TweenAlpha weaponVehicleKeyTweenAlpha;
    public TweenPosition weaponVehicleTypeIconTweenPosition;

	/// <summary>
	/// Charge thresholds for UpdateSpecialBar: below 100 neither level is active, 100 up to 300
	/// lights level 1, and 300 or more lights both; the level-2 bar spans the 200 points between
	/// them.
	/// </summary>
	private float level1MaxICR = 100f;
	private float level2MaxICR = 300f;

	void Start()
	{
		// PanelActive is written true when the game mode is not an inner base and false inside
		// one.
		bool inBase = !GameModeManager.Get().GameMode.IsInnerBase;
		UIDataStore.instance.SetValue<bool>(dataStorePathStr + "PanelActive", inBase);
        // Seeds every icon with the default colour and marks every weapon inactive before
        // BotSpawned and the per-frame updates fill in real values.
        UIDataStore.instance.SetValue<Color>(dataStorePathStr + "Weapon1.IconColor", defaultColor);
        UIDataStore.instance.SetValue<Color>(dataStorePathStr + "Weapon2.IconColor", defaultColor);
        UIDataStore.instance.SetValue<Color>(dataStorePathStr + "Weapon3.IconColor", defaultColor);
        UIDataStore.instance.SetValue<Color>(dataStorePathStr + "Weapon4.IconColor", defaultColor);
        UIDataStore.instance.SetValue<Color>(dataStorePathStr + "Equipment1.IconColor", defaultColor);
        UIDataStore.instance.SetValue<Color>(dataStorePathStr + "Equipment2.IconColor", defaultColor);
        UIDataStore.instance.SetValue<Color>(dataStorePathStr + "Equipment3.IconColor", defaultColor);
        UIDataStore.instance.SetValue<Color>(dataStorePathStr + "Equipment4.IconColor", defaultColor);
		UIDataStore.instance.SetValue<Color>(dataStorePathStr + "Consumable.IconColor", defaultColor);
        UIDataStore.instance.SetValue<Color>(dataStorePathStr + "VehicleConsumable.IconColor", defaultColor);
        UIDataStore.instance.SetValue<Color>(dataStorePathStr + "EnergonShield.IconColor", defaultColor);
        UIDataStore.instance.SetValue<Color>(dataStorePathStr + "VehicleTransformationAction.IconColor", defaultColor);
		UIDataStore.instance.SetValue<bool>(dataStorePathStr + "Weapon1.WeaponActive", false);
		UIDataStore.instance.SetValue<bool>(dataStorePathStr + "Weapon2.WeaponActive", false);
		UIDataStore.instance.SetValue<bool>(dataStorePathStr + "Weapon3.WeaponActive", false);
		UIDataStore.instance.SetValue<bool>(dataStorePathStr + "VehicleWeapon.WeaponActive", false);

		// Only the bot background is played here, so the HUD starts in robot layout until
		// BotSpawned or Update sees a vehicle.
		backgroundBotAlpha.Play(true);
	}
	/// <summary>
	/// Set when the charge first reaches level 2 and cleared whenever it drops below, so the
	/// one-time write of both level flags as false happens once per entry into level 2.
	/// </summary>
	private bool resetICR = false;
	/// <summary>
	/// Maps an ability category to its full colour; any category other than the three named falls
	/// back to defaultColor. Used for key colours and for the level-2 special bar.
	/// </summary>
	private Color GetCategoryColor(AbilityCategory category)
	{
		if (category == AbilityCategory.Defensive) return defensiveColor;
		if (category == AbilityCategory.Offensive) return offensiveColor;
		if (category == AbilityCategory.Utility) return utilityColor;
		return defaultColor;
	}
	private void SetEquipment(int slotnum)
	{
		// Slots beyond the bot's equipment array, or empty entries, are skipped, leaving that
		// slot's icon and key colour as they were in the data store.
		string dataStorePathIndexStr = dataStorePathStr + "Equipment" + (slotnum + 1);
		if (botData != null && botData.m_EquipmentData != null && slotnum < botData.m_EquipmentData.Length && botData.m_EquipmentData[slotnum] != null)
		{
            AbilityCategory equipmentCategory = botData.m_EquipmentData[slotnum].m_AbilityCategory;
			Color color = GetCategoryColor(equipmentCategory);
			string icon = botData.m_EquipmentData[slotnum].icon;
			UIDataStore.instance.SetValue<string>(dataStorePathIndexStr + ".Icon", icon);
			UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".KeyColor", color);
			UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".WeaponActiveColor", color);
		}
	}

	/// <summary>
	/// Writes the weapon's kill-log icon and category colour, then resets the slot to inactive with
	/// state None so the next UpdateWeapon reapplies its state. It indexes m_WeaponData directly,
	/// so BotSpawned's four calls expect the bot to have four weapon entries.
	/// </summary>
	private void SetWeapon(int slotnum)
	{
		string dataStorePathIndexStr = dataStorePathStr + "Weapon" + (slotnum + 1);
		AbilityCategory weaponCategory = botData.m_WeaponData[slotnum].m_AbilityCategory;
		Color color = GetCategoryColor(weaponCategory);
		string icon = botData.m_WeaponData[slotnum].m_KillLogIcon;
		UIDataStore.instance.SetValue<string>(dataStorePathIndexStr + ".Icon", icon);
		UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".KeyColor", color);
		UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".WeaponActiveColor", color);
		UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".WeaponActive", false);
		weaponTimerActive[slotnum] = WeaponIconState.None;
	}

	/// <summary>
	/// Only the category output of GetConsumableState is used here, to colour the consumable key;
	/// the other outputs are read each frame in UpdateConsumable.
	/// </summary>
	private void SetConsumable()
	{
		string dataStorePathIndexStr = dataStorePathStr + "Consumable";
		bool equipped;
		float readyTimer;
		float cooldownTimer;
		bool ready;
		int quantity;
		AbilityCategory consumableCatagory;
		int consumableSubtype;
		IGameUI.GetConsumableState(out equipped, out readyTimer, out cooldownTimer, out ready, out quantity, out consumableCatagory, out consumableSubtype);

		Color consumableColor = GetCategoryColor(consumableCatagory);
		UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".KeyColor", consumableColor);
	}

	/// <summary>
	/// The shield key always takes the defensive category colour.
	/// </summary>
	private void SetEnergonShield()
	{
		string dataStorePathIndexStr = dataStorePathStr + "EnergonShield";
		Color shieldColor = GetCategoryColor(AbilityCategory.Defensive);
		UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".KeyColor", shieldColor);
	}

	/// <summary>
	/// Called from Update while no local player is cached. It returns early, leaving localPlayer
	/// null, when there is no local player yet or its bot data is missing, so Update retries on the
	/// next frame. On success it caches the components the per-frame updates read, resets the
	/// shield and consumable states, pushes static slot data and lays out the HUD for the current
	/// mode.
	/// </summary>
	private void BotSpawned()
	{
		localPlayer = PlayerControlClient.localPlayer;

		if (!localPlayer) return;

		playerInterface = localPlayer.GetComponent<PlayerInterface>();
		botData = playerInterface.GetBotData();

		// Clearing localPlayer makes Update call BotSpawned again instead of running the updates
		// against missing bot data.
		if (botData == null)
		{
			localPlayer = null;
			return;
		}

		playerControlClient = localPlayer.GetComponent<PlayerControlClient>();
		weaponControlClient = localPlayer.GetComponent<WeaponControlClient>();
		energonStoreComponent = localPlayer.GetComponent<EnergonStoreComponent>();
		m_ClientModuleController = localPlayer.GetComponentInChildren<ModuleController>();

		// Resetting to None forces the next shield and consumable updates to apply their state
		// afresh for the new bot.
		energonShieldTimerActive = EnergonShieldState.None;
		consumableTimerActive = ConsumableIconState.None;

		SetWeapon(0);
		SetWeapon(1);
		SetWeapon(2);
		SetWeapon(3);

		SetEquipment(0);
		SetEquipment(1);
		SetEquipment(2);
		SetEquipment(3);
		SetEquipment(4);

		SetConsumable();
		SetEnergonShield();

        // Chooses the starting layout: vehicle mode hides the robot special bar and swaps the
        // backgrounds. Update later uses specialBarRobotElements.activeSelf to detect mode
        // changes, so this keeps that marker in step with the layout.
        if (playerControlClient.IsPhysicsVehicle())
		{
            RunVehicleHudTweens(true);
            specialBarRobotElements.SetActive(false);
			backgroundBotAlpha.Play(false);
			backgroundVehicleAlpha.Play(true);
		}
		else
		{
            RunVehicleHudTweens(false);
            specialBarRobotElements.SetActive(true);
			backgroundBotAlpha.Play(true);
			backgroundVehicleAlpha.Play(false);
		}
	}

	/// <summary>
	/// Plays all four tweens of one equipment slot in the given direction. Callers pass true when
	/// the icon greys out (unavailable or recharging) and false when it becomes available; slots
	/// outside 0-4 do nothing.
	/// </summary>
	private void EquipmentTweens(int slot, bool dir)
	{
		if (slot == 0)
		{
			eq1TweenAlpha.Play(dir);
			eq1KeyTweenAlpha.Play(dir);
			eq1TweenScale.Play(dir);
			eq1BGFillTweenScale.Play(dir);
			return;
		}
		if (slot == 1)
		{
			eq2TweenAlpha.Play(dir);
			eq2KeyTweenAlpha.Play(dir);
			eq2TweenScale.Play(dir);
			eq2BGFillTweenScale.Play(dir);
			return;
		}
		if (slot == 2)
		{
			eq3TweenAlpha.Play(dir);
			eq3KeyTweenAlpha.Play(dir);
			eq3TweenScale.Play(dir);
			eq3BGFillTweenScale.Play(dir);
			return;
		}
        if (slot == 3)
        {
            eqVehicleTweenAlpha.Play(dir);
            eqVehicleKeyTweenAlpha.Play(dir);
            eqVehicleTweenScale.Play(dir);
            eqVehicleBGFillTweenScale.Play(dir);
            return;
        }
        if (slot == 4)
        {
            eqTransformationActionTweenAlpha.Play(dir);
            eqTransformationActionKeyTweenAlpha.Play(dir);
            eqTransformationActionTweenScale.Play(dir);
            eqTransformationActionBGFillTweenScale.Play(dir);
            return;
        }
	}

	/// <summary>
	/// Places a slot's recharge line at x 0.5 and y equal to -value in local space; callers compute
	/// value from the cooldown fraction. Slots outside 0-4 are ignored.
	/// </summary>
	private void EquipmentSetRechargingLine(int slot, float value)
	{
		Vector3 pos = new Vector3(0.5f, -value, 0);

		if (slot == 0)
		{
			eq1RechargeLineTransform.localPosition = pos;
			return;
		}
		if (slot == 1)
		{
			eq2RechargeLineTransform.localPosition = pos;
			return;
		}
		if (slot == 2)
		{
			eq3RechargeLineTransform.localPosition = pos;
			return;
		}
        if (slot == 3)
        {
            eqVehicleRechargeLineTransform.localPosition = pos;
            return;
        }
        if (slot == 4)
        {
            eqTransformationActionRechargeLineTransform.localPosition = pos;
            return;
        }
	}

	/// <summary>
	/// Moves one equipment icon between Unavailable, Recharging and Available. Checks run in order:
	/// the bot-specific range condition, then the general blocking conditions, then the cooldown;
	/// the first that applies decides the state.
	/// </summary>
	private void UpdateEquipment(int slot)
	{
		if (!playerControlClient) return;

		string dataStorePathIndexStr = dataStorePathStr + "Equipment" + (slot + 1);

		// Applies only to the bot whose numeric name equals this literal, and only to slot 1. The
		// slot is unavailable while the module controller reports no spawned entity with the
		// slot's conditional tags within the conditional value.
		if (botData.m_NumericName == "A045" && slot == 1 && !m_ClientModuleController.WithinRangeOfSpawnedEntityWithTag(botData.m_EquipmentData[slot].m_ConditionalData.m_Tags, botData.m_EquipmentData[slot].m_ConditionalData.m_Value))
		{
			if (equipmentTimerActive[slot] != EquipmentIconState.Unavailable)
			{
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".ShowUnavailableIcon", true);
				UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".IconColor", inactiveColor);

				EquipmentTweens(slot, true);
				
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".TimerEnabled", false);
				UIDataStore.instance.SetValue<float>(dataStorePathIndexStr + ".OverlayFrame", 0f);
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".WeaponActive", false);

				equipmentTimerActive[slot] = EquipmentIconState.Unavailable;
			}

			return;
		}

		// Any of these conditions blocks the slot, but equipment disable is ignored for items
		// marked immune to disable effects. The early return skips the overlay write at the end,
		// so OverlayFrame keeps the 0 written on entry.
		if (playerControlClient.GetInSpawnArea() ||
			(playerControlClient.GetEquipmentDisabled() && !botData.m_EquipmentData[slot].immuneToDisableEffects) ||
			playerControlClient.IsInInnerBase() ||
			playerControlClient.EquipmentRestrictedByTier() ||
			playerControlClient.WaitingToStartGame())
		{
			if (equipmentTimerActive[slot] != EquipmentIconState.Unavailable)
			{
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".ShowUnavailableIcon", true);
				UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".IconColor", inactiveColor);

				EquipmentTweens(slot, true);

				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".TimerEnabled", false);
				UIDataStore.instance.SetValue<float>(dataStorePathIndexStr + ".OverlayFrame", 0f);
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".WeaponActive", false);

				equipmentTimerActive[slot] = EquipmentIconState.Unavailable;
			}

			return;
		}

		float timerCounter = 0f;
		float cooldownTime = 0f;
		float cooldownPercentage = 0f;

		// The timer holds the time at which the cooldown ends, compared against Time.time, rather
		// than a remaining duration.
		float equipmentCooldownActiveTime = playerControlClient.GetEquipmentCooldownTimer(slot);

		if (Time.time < equipmentCooldownActiveTime)
		{
			// Example: the cooldown ends at 20 s, it is now 14 s and the duration is 10 s, giving
			// timerCounter 6 and cooldownPercentage 0.6.
			timerCounter = equipmentCooldownActiveTime - Time.time;
			cooldownTime = botData.m_EquipmentData[slot].cooldownDuration;
			cooldownPercentage = timerCounter / cooldownTime;

			// The value runs from 27 at fraction 0 to -38 at fraction 1, and
			// EquipmentSetRechargingLine negates it. For 0.6 it is 25 - 39 + 2 = -12, placing the
			// line at y 12.
			float rechargeLinePos = 25f - cooldownPercentage * 65f + 2f;

			// The "00" format rounds to whole seconds with at least two digits, so 6 shows as 06
			// and 5.6 also shows as 06.
			UIDataStore.instance.SetValue<string>(dataStorePathIndexStr + ".Timer", timerCounter.ToString("00"));
			EquipmentSetRechargingLine(slot, rechargeLinePos);

			// The timer text and line update every frame while recharging; only the colour, tweens
			// and flags wait for the state change.
			if (equipmentTimerActive[slot] != EquipmentIconState.Recharging)
			{
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".ShowUnavailableIcon", false);
				UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".IconColor", inactiveColor);

				EquipmentTweens(slot, true);

				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".TimerEnabled", true);
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".WeaponActive", true);

				equipmentTimerActive[slot] = EquipmentIconState.Recharging;
			}

		}
		else if (equipmentTimerActive[slot] != EquipmentIconState.Available)
		{
			UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".ShowUnavailableIcon", false);
			UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".IconColor", defaultColor);

			EquipmentTweens(slot, false);

			UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".TimerEnabled", false);
			UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".WeaponActive", false);

			equipmentTimerActive[slot] = EquipmentIconState.Available;
		}

		// Reached from both cooldown branches, so the overlay tracks the remaining fraction each
		// frame while recharging and is 0 otherwise.
		UIDataStore.instance.SetValue<float>(dataStorePathIndexStr + ".OverlayFrame", cooldownPercentage);
	}

	/// <summary>
	/// Returns an icon name from the damage type of the weapon's first primary module. Any type
	/// other than electrical, physical or plasma maps to the healing icon, and a missing weapon
	/// gives an empty name.
	/// </summary>
	private string GetWeaponTypeIcon(WeaponData weaponData)
	{
		if (!weaponData) return string.Empty;

		ModuleEffect.DamageType damageType = weaponData.m_PrimaryModuleData[0].m_DamageType;

		string iconPath = string.Empty;

		if (damageType == ModuleEffect.DamageType.Electrical)
		{
			iconPath = "HUD_Electric";
		}
		else if (damageType == ModuleEffect.DamageType.Physical)
		{
			iconPath = "HUD_Physical";
		}
		else if (damageType == ModuleEffect.DamageType.Plasma)
		{
			iconPath = "HUD_Plasma";
		}
		else
		{
			iconPath = "HUD_Healing";
		}

		return iconPath;
	}

	/// <summary>
	/// Returns the index of the weapon client's current weapon within the bot's weapon array,
	/// comparing references, or -1 when none matches; with -1 no slot counts as selected in
	/// UpdateWeapon.
	/// </summary>
	private int GetCurrentWeaponSlot()
	{
		int slot = 0;

		foreach (WeaponData w in botData.m_WeaponData)
		{
			if (weaponControlClient.m_CurrentWeaponData == w)
			{
				return slot;
			}
			++slot;
		}

		return -1;
	}

	/// <summary>
	/// Same pattern as EquipmentTweens for the four weapon slots, adding the icon scale and
	/// type-icon position tweens. True plays when a weapon is selected or unavailable, false when
	/// it returns to plain available.
	/// </summary>
	private void WeaponTweens(int slot, bool dir)
	{
		if (slot == 0)
		{
			weapon1TweenAlpha.Play(dir);
			weapon1KeyTweenAlpha.Play(dir);
			weapon1BGTweenScale.Play(dir);
			weapon1BGFillTweenScale.Play(dir);
			weapon1IconTweenScale.Play(dir);
            weapon1TypeIconTweenPosition.Play(dir);
			return;
		}
		if (slot == 1)
		{
			weapon2TweenAlpha.Play(dir);
			weapon2KeyTweenAlpha.Play(dir);
			weapon2BGTweenScale.Play(dir);
			weapon2BGFillTweenScale.Play(dir);
			weapon2IconTweenScale.Play(dir);
            weapon2TypeIconTweenPosition.Play(dir);
			return;
		}
		if (slot == 2)
		{
			weapon3TweenAlpha.Play(dir);
			weapon3KeyTweenAlpha.Play(dir);
			weapon3BGTweenScale.Play(dir);
			weapon3BGFillTweenScale.Play(dir);
			weapon3IconTweenScale.Play(dir);
            weapon3TypeIconTweenPosition.Play(dir);
			return;
		}
		if (slot == 3)
		{
			weaponVehicleTweenAlpha.Play(dir);
			weaponVehicleKeyTweenAlpha.Play(dir);
			weaponVehicleBGTweenScale.Play(dir);
			weaponVehicleBGFillTweenScale.Play(dir);
			weaponVehicleIconTweenScale.Play(dir);
            weaponVehicleTypeIconTweenPosition.Play(dir);
			return;
		}
	}

	//Update Weapon System
	private void UpdateWeapon(int slot, int currentSlot)
	{
		// Unlike the equipment path, the overlay is reset to 0 and the weapon's type icon is
		// rewritten on every frame that gets past this check, before the state checks run.
		if (!playerControlClient) return;

		string dataStorePathIndexStr = dataStorePathStr + "Weapon" + (slot + 1);

		UIDataStore.instance.SetValue<float>(dataStorePathIndexStr + ".OverlayFrame", 0f);
		UIDataStore.instance.SetValue<string>(dataStorePathIndexStr + ".WeaponTypeIcon", GetWeaponTypeIcon(botData.m_WeaponData[slot]));

		// A disabled weapon, the inner base, or active nitro on a found ground vehicle makes the
		// weapon unavailable. groundVehicleComponent is assigned only by UpdateNitroBar, so the
		// nitro check applies once that method has run in vehicle mode.
		if (weaponControlClient.IsWeaponDisabled(botData.m_WeaponData[slot]) || playerControlClient.IsInInnerBase() || (groundVehicleComponent && groundVehicleComponent.m_NitroActive))
		{
			if (weaponTimerActive[slot] != WeaponIconState.Unavailable)
			{
				WeaponTweens(slot, true);

				UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".IconColor", inactiveColor);
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".WeaponActive", false);
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".ShowUnavailableIcon", true);

				weaponTimerActive[slot] = WeaponIconState.Unavailable;
			}

			return;
		}

		// The selected weapon keeps its tweens forward and its default colour, while other weapons
		// play them in reverse and grey out, so the selected slot stands apart.
		if (slot == currentSlot)
		{
			if (weaponTimerActive[slot] != WeaponIconState.Selected)
			{
				WeaponTweens(slot, true);

				UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".IconColor", defaultColor);
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".WeaponActive", true);
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".ShowUnavailableIcon", false);

				weaponTimerActive[slot] = WeaponIconState.Selected;
			}
		}
		else
		{
			if (weaponTimerActive[slot] != WeaponIconState.Available)
			{
				WeaponTweens(slot, false);

				UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".IconColor", inactiveColor);
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".WeaponActive", false);
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".ShowUnavailableIcon", false);

				weaponTimerActive[slot] = WeaponIconState.Available;
			}
		}
	}

	/// <summary>
	/// Drives the robot and vehicle consumable widgets together, so both stay in the same state
	/// whichever layout is visible.
	/// </summary>
	private void ConsumableTweens(bool dir)
	{
		consumableTweenAlpha.Play(dir);
		consumableKeyTweenAlpha.Play(dir);
		consumableTweenScale.Play(dir);
		consumableBGFillTweenScale.Play(dir);

		consumableVehicleTweenAlpha.Play(dir);
		consumableVehicleKeyTweenAlpha.Play(dir);
		consumableVehicleTweenScale.Play(dir);
		consumableVehicleBGFillTweenScale.Play(dir);
	}

	/// <summary>
	/// Both consumable recharge lines share one position.
	/// </summary>
	private void ConsumableSetRechargingLine(float value)
	{
		Vector3 pos = new Vector3(0.5f, -value, 0);
		consumableRechargeLineTransform.localPosition = pos;
		consumableVehicleRechargeLineTransform.localPosition = pos;
	}

	//Update Consumable
	private void UpdateConsumable()
	{
		// Reads the consumable state through IGameUI each frame and picks Unequipped, Unavailable,
		// Available or Recharging. The writes and tweens run only on entering a state, except the
		// recharging overlay, line and timer, which refresh every frame.
		if (!playerControlClient) return;

		string dataStorePathIndexStr = dataStorePathStr + "Consumable";

		bool equipped;
		float readyTimer;
		float cooldownTimer;
		bool ready;
		int quantity;
		AbilityCategory consumableCatagory;
		int consumableSubtype;

		IGameUI.GetConsumableState(out equipped, out readyTimer, out cooldownTimer, out ready, out quantity, out consumableCatagory, out consumableSubtype);

		// Without a consumable, the counter and overlay are cleared and the icon greys out, but no
		// unavailable marker is shown.
		if (!equipped)
		{
			if (consumableTimerActive != ConsumableIconState.Unequipped)
			{
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".ShowUnavailableIcon", false);
				UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".IconColor", inactiveColor);
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".TimerEnabled", false);
				UIDataStore.instance.SetValue<string>(dataStorePathIndexStr + ".ConsumableCounter", string.Empty);
				UIDataStore.instance.SetValue<float>(dataStorePathIndexStr + ".OverlayFrame", 0f);

				ConsumableTweens(true);

				consumableTimerActive = ConsumableIconState.Unequipped;
			}

			return;
		}

		// A positive subtype names a database item. When that item is usable while disabled and
		// equipment is disabled, the method returns and the icon keeps its previous state instead
		// of greying out below.
		if (consumableSubtype > 0)
		{
			ConsumableData usedConsumable = GameItemDatabase.GetItem<ConsumableData>(consumableSubtype);
			if (usedConsumable.GetUsableWhenDisabled() && playerControlClient.GetEquipmentDisabled()) return;
		}

		if (playerControlClient.GetEquipmentDisabled() ||
			playerControlClient.IsInInnerBase() ||
			playerControlClient.EquipmentRestrictedByTier())
		{
			if (consumableTimerActive != ConsumableIconState.Unavailable)
			{
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".ShowUnavailableIcon", true);
				UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".IconColor", inactiveColor);

				ConsumableTweens(true);

				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".TimerEnabled", false);

				consumableTimerActive = ConsumableIconState.Unavailable;
			}
		}
		else if (!ready && quantity > 0)
		{
			// Taken when ready is false and at least one consumable remains; the counter shows the
			// quantity, for example x3. The counter is written only on entering this state, so a
			// change of quantity alone does not rewrite it.
			if (consumableTimerActive != ConsumableIconState.Available)
			{
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".ShowUnavailableIcon", false);
				UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".IconColor", defaultColor);
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".TimerEnabled", false);

				ConsumableTweens(false);

				consumableTimerActive = ConsumableIconState.Available;

				UIDataStore.instance.SetValue<float>(dataStorePathIndexStr + ".OverlayFrame", 0f);
				UIDataStore.instance.SetValue<string>(dataStorePathIndexStr + ".ConsumableCounter", "x" + quantity.ToString());
			}
		}
		else
		{
			// Every other equipped case, including ready being true or quantity reaching 0, lands
			// here and shows the timer.
			if (consumableTimerActive != ConsumableIconState.Recharging)
			{
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".ShowUnavailableIcon", false);
				UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".IconColor", inactiveColor);
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".TimerEnabled", true);
				UIDataStore.instance.SetValue<string>(dataStorePathIndexStr + ".ConsumableCounter", string.Empty);

				ConsumableTweens(true);

				consumableTimerActive = ConsumableIconState.Recharging;
			}

			// Example: cooldownTimer 3 of readyTimer 12 gives 0.25. The line value is 31 - 18.5 +
			// 2 = 14.5, placing the line at y -14.5, and the timer reads 03.
			float readyPercentage = cooldownTimer / readyTimer;
			UIDataStore.instance.SetValue<float>(dataStorePathIndexStr + ".OverlayFrame", readyPercentage);
			float rechargeLinePos = 31f - readyPercentage * 74f + 2f;
			ConsumableSetRechargingLine(rechargeLinePos);

			UIDataStore.instance.SetValue<string>(dataStorePathIndexStr + ".Timer", cooldownTimer.ToString("00"));
		}
	}

	/// <summary>
	/// Plays the four shield widget tweens in one direction: true for greyed or active states,
	/// false only when idle.
	/// </summary>
	private void EnergonShieldTweens(bool dir)
	{
		energonShieldTweenAlpha.Play(dir);
		energonShieldKeyTweenAlpha.Play(dir);
		energonShieldTweenScale.Play(dir);
		energonShieldBGFillTweenScale.Play(dir);
	}

	private void EnergonShieldSetRechargingLine(float value)
	{
		Vector3 pos = new Vector3(0.5f, -value, 0);
		energonShieldRechargeLineTransform.localPosition = pos;
	}

	//Update Energon Shield
	private void UpdateEnergonShield()
	{
		// Shield checks run in order. Blocking conditions make it Unavailable, too little energon
		// makes it InsufficientEnergon, and otherwise the current shield state from
		// PlayerControlClient decides colour, flags and tweens.
		if (!playerControlClient) return;

		string dataStorePathIndexStr = dataStorePathStr + "EnergonShield";

		ShieldData shieldData = playerControlClient.GetShieldData();
		float energonForSecond = shieldData.EnergonCostForOneSecond();
		// Available energon counts both the main store and the trickle bucket. The shield counts
		// as usable only when this covers one second of shield cost; for example, 3 against a cost
		// of 5 is insufficient.
		float playerEnergon = energonStoreComponent.m_CharacterData.EnergonMainStore + energonStoreComponent.m_CharacterData.TrickleBucket;

		if (playerControlClient.GetWeaponChangeBlocked() ||
			playerControlClient.GetEquipmentDisabled() ||
			playerControlClient.GetEnergonShieldDisabled() ||
			playerControlClient.IsInInnerBase() ||
			playerControlClient.EquipmentRestrictedByTier())
		{
			if (energonShieldTimerActive != EnergonShieldState.Unavailable)
			{
				UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".IconColor", inactiveColor);
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".TimerEnabled", false);
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".ShowUnavailableIcon", true);
				UIDataStore.instance.SetValue<float>(dataStorePathIndexStr + ".OverlayFrame", 0f);

				EnergonShieldTweens(true);

				energonShieldTimerActive = EnergonShieldState.Unavailable;
			}

			return;
		}

		if (playerEnergon < energonForSecond)
		{
			if (energonShieldTimerActive != EnergonShieldState.InsufficientEnergon)
			{
				UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".IconColor", inactiveColor);
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".TimerEnabled", false);
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".ShowUnavailableIcon", false);

				EnergonShieldTweens(true);

				energonShieldTimerActive = EnergonShieldState.InsufficientEnergon;
			}

			// The overlay is cleared every frame while energon is short, not just on entry.
			UIDataStore.instance.SetValue<float>(dataStorePathIndexStr + ".OverlayFrame", 0f);
		}
		else
		{
			// Resetting to None each frame means that a later return to Unavailable or
			// InsufficientEnergon runs their one-time writes again. Meanwhile each case in the
			// switch below rewrites its values and replays its tweens every frame.
			energonShieldTimerActive = EnergonShieldState.None;
			UIDataStore.instance.SetValue<float>(dataStorePathIndexStr + ".OverlayFrame", playerControlClient.GetShieldFactor());

			// With shield factor f, the line value is 34 - 75f and is negated for the position: f
			// 0 puts the line at y -34 and f 1 at y 41.
			float rechargeLinePos = 32f - playerControlClient.GetShieldFactor() * 75f + 2f;
			EnergonShieldSetRechargingLine(rechargeLinePos);

			switch (playerControlClient.CurrentShieldState())
			{
				case PlayerControlClient.ShieldState.Active:
					UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".IconColor", defaultColor);
					UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".TimerEnabled", false);
					UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".ShowUnavailableIcon", false);

					EnergonShieldTweens(true);

					break;
				case PlayerControlClient.ShieldState.Cooling:
					UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".IconColor", inactiveColor);
					UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".TimerEnabled", true);
					UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".ShowUnavailableIcon", false);

					EnergonShieldTweens(true);

                    // Remaining time is the recharge duration scaled by the shield factor; for
                    // example, 10 s at 0.4 shows 04.
                    float shieldTime = shieldData.m_RechargeDuration *
					playerControlClient.GetShieldFactor();

					UIDataStore.instance.SetValue<string>(dataStorePathIndexStr + ".Timer", shieldTime.ToString("00"));

					break;
				case PlayerControlClient.ShieldState.Idle:
					UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".IconColor", defaultColor);
					UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".TimerEnabled", false);
					UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".ShowUnavailableIcon", false);

					EnergonShieldTweens(false);

					break;
				case PlayerControlClient.ShieldState.Reloading:
					UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".IconColor", inactiveColor);
					UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".TimerEnabled", false);
					UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".ShowUnavailableIcon", true);

					EnergonShieldTweens(true);

					break;
			}
		}
	}

	//Update Weapon Charge System
	private void UpdateWeaponBar()
	{
		// Looks up the weapon client again if it is missing, logging an error and stopping when
		// the local player has none. It then picks the vehicle weapon control's current weapon
		// when in a physics vehicle that has one, and otherwise falls back to the player's current
		// weapon.
		if (!weaponControlClient)
		{
			weaponControlClient = localPlayer.GetComponent<WeaponControlClient>();
			if (!weaponControlClient)
			{
				Debug.LogError("Can't find WeaponControlClient component from local player");
				return;
			}
		}
		WeaponData weaponData = null;
		if (playerControlClient.IsPhysicsVehicle() && groundVehicleComponent.m_WeaponControl && groundVehicleComponent.m_WeaponControl.m_CurrentWeaponData)
		{
			weaponData = groundVehicleComponent.m_WeaponControl.m_CurrentWeaponData;
		}
		if (!weaponData)
		{
			weaponData = weaponControlClient.m_CurrentWeaponData;
		}
	}

	/// <summary>
	/// Returns the level-1 colour for a category, or defaultColor for any other category; it pairs
	/// with GetCategoryColor, which colours level 2.
	/// </summary>
	private Color GetSpecialLevel1Color(AbilityCategory category)
	{
		Color color = defaultColor;

		if (category == AbilityCategory.Defensive)
		{
			color = defensiveLvl1Color;
		}
		else if (category == AbilityCategory.Offensive)
		{
			color = offensiveLvl1Color;
		}
		else if (category == AbilityCategory.Utility)
		{
			color = utilityLvl1Color;
		}

		return color;
	}

	private void UpdateSpecialBar()
	{
		// Returns without writing while there is no current weapon, so the bar keeps its previous
		// colours and fills. Both bar colours follow the current weapon's category.
		if (!weaponControlClient || !weaponControlClient.m_CurrentWeaponData) return;

		string dataStorePathIndexStr = dataStorePathStr + "SpecialBar";
		UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".SpecialBarLvl1Color", GetSpecialLevel1Color(weaponControlClient.m_CurrentWeaponData.m_AbilityCategory));
		UIDataStore.instance.SetValue<Color>(dataStorePathIndexStr + ".SpecialBarLvl2Color", GetCategoryColor(weaponControlClient.m_CurrentWeaponData.m_AbilityCategory));

		float ICR = IGameUI.GetICR();

		// Level flags from the charge: 50 clears both, 150 sets level 1 only, and 300 or more sets
		// both.
		if (ICR < level1MaxICR)
		{
			UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".SpecialBarLevel1Active", false);
			UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".SpecialBarLevel2Active", false);
			resetICR = false;
		}
		else if (ICR < level2MaxICR && ICR >= level1MaxICR)
		{
			UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".SpecialBarLevel1Active", true);
			UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".SpecialBarLevel2Active", false);
			resetICR = false;
		}
		else if (ICR >= level2MaxICR)
		{
			// On the first frame at level 2, both flags are written false just before being
			// written true.
			if (!resetICR)
			{
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".SpecialBarLevel1Active", false);
				UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".SpecialBarLevel2Active", false);
				resetICR = true;
			}

			UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".SpecialBarLevel1Active", true);
			UIDataStore.instance.SetValue<bool>(dataStorePathIndexStr + ".SpecialBarLevel2Active", true);
		}

		// The level-1 fill clamps the charge to 0-100 and scales it so that a full bar is 0.23:
		// charge 50 gives 0.115, and any charge of 100 or more gives 0.23.
		float bar1ICR = ICR > level1MaxICR ? level1MaxICR : ICR < 0 ? 0 : ICR;
		float bar1Scale = (bar1ICR / 100f) * 0.23f;
		float bar2ICR = 0;
		// The level-2 fill uses only the charge above 100, clamped to the 200-point span. Charge
		// 150 leaves 50, a fraction of 0.25, for a fill of specialBar2Scale + 0.25 *
		// specialBar2Modifier; charge 400 gives the full modifier.
		if (ICR > level1MaxICR)
		{
			ICR -= level1MaxICR;
			float difference = level2MaxICR - level1MaxICR;
			bar2ICR = ICR > difference ? difference : ICR < 0 ? 0 : ICR;
		}
		float bar2Scale = (bar2ICR / (level2MaxICR - level1MaxICR)) * specialBar2Modifier;

		UIDataStore.instance.SetValue<float>(dataStorePathIndexStr + ".SpecialBarLvl1Fill", bar1Scale);
		UIDataStore.instance.SetValue<float>(dataStorePathIndexStr + ".SpecialBarLvl2Fill", specialBar2Scale + bar2Scale);
	}

	//Update Nitro System
	private void UpdateNitroBar()
	{
		// The first call in vehicle mode only looks up the ground vehicle in the player's children
		// and returns, so the fill is written from the next frame on. The component it finds also
		// feeds the nitro check in UpdateWeapon and the weapon choice in UpdateWeaponBar.
		if (!groundVehicleComponent)
		{
			groundVehicleComponent = localPlayer.GetComponentInChildren<GroundVehicle>();
			return;
		}

		string dataStorePathIndexStr = dataStorePathStr + "SpecialBar";
		// Maps the unused nitro fraction onto 0.36-1.0: none used gives 1.0, half used gives 0.68,
		// and all used gives 0.36.
		UIDataStore.instance.SetValue<float>(dataStorePathIndexStr + ".NitroFill", 0.36f + (1f - groundVehicleComponent.GetNitroPercentUsed()) * 0.64f);
	}

    /// <summary>
    /// Going to vehicle, the robot elements tween at once and the vehicle elements after 0.25 s.
    /// Returning to robot swaps the delays, so in both directions the set belonging to the mode
    /// being left moves first.
    /// </summary>
    private void RunVehicleHudTweens(bool toVehicle)
    {
        if (toVehicle)
        {
            robotElementsTweenPosition.delay = 0;
            robotElementsTweenPosition.Play(true);
            vehicleElementsTweenPosition.delay = 0.25f;
            vehicleElementsTweenPosition.Play(false);
            weaponChargeTweenPosition.Play(true);
            specialBarTweenPosition.Play(true);
        }
        else
        {
            robotElementsTweenPosition.delay = 0.25f;
            robotElementsTweenPosition.Play(false);
            vehicleElementsTweenPosition.delay = 0;
            vehicleElementsTweenPosition.Play(true);
            weaponChargeTweenPosition.Play(false);
            specialBarTweenPosition.Play(false);
        }
    }

	/// <summary>
	/// Index of the current weapon from GetCurrentWeaponSlot, refreshed each frame; it is -1 when
	/// the current weapon is not one of the bot's.
	/// </summary>
	public int m_CurrentWeaponSlot = 0;

	void Update()
	{
		// Until BotSpawned succeeds, each frame is spent retrying it and no panel update runs.
		if (!localPlayer)
		{
			BotSpawned();
			return;
		}

		// Nothing updates while the player control component is disabled, so the HUD stays as last
		// written.
		if (!playerControlClient.enabled) return;

		m_CurrentWeaponSlot = GetCurrentWeaponSlot();

		// specialBarRobotElements.activeSelf records which layout is showing, so the switch tweens
		// and background swap run only on the frame the mode changes.
		if (playerControlClient.IsPhysicsVehicle())
		{
			if (specialBarRobotElements.activeSelf)
			{
                RunVehicleHudTweens(true);
                specialBarRobotElements.SetActive(false);
				backgroundBotAlpha.Play(false);
				backgroundVehicleAlpha.Play(true);
			}

			if (!specialBarVehicleElements.activeSelf)
			{
				specialBarVehicleElements.SetActive(true);
			}

			// Vehicle mode updates only the vehicle slots, weapon 3 and equipment 3 and 4, plus
			// nitro. Robot mode updates weapon and equipment slots 0-2, the shield and the special
			// bar.
			UpdateWeapon(3, m_CurrentWeaponSlot);

			UpdateEquipment(3);
			UpdateEquipment(4);

			UpdateNitroBar();
		}
		else
		{
			if (!specialBarRobotElements.activeSelf)
			{
                RunVehicleHudTweens(false);
                specialBarRobotElements.SetActive(true);
				backgroundBotAlpha.Play(true);
				backgroundVehicleAlpha.Play(false);
			}

			if (specialBarVehicleElements.activeSelf)
			{
				specialBarVehicleElements.SetActive(false);
			}

			UpdateWeapon(0, m_CurrentWeaponSlot);
			UpdateWeapon(1, m_CurrentWeaponSlot);
			UpdateWeapon(2, m_CurrentWeaponSlot);

			UpdateEquipment(0);
			UpdateEquipment(1);
			UpdateEquipment(2);

			UpdateEnergonShield();

			UpdateSpecialBar();
		}

		// The consumable and the weapon bar update in both modes; UpdateConsumable drives the
		// robot and vehicle consumable widgets together.
		UpdateConsumable();

		//Update Weapon Bar
		UpdateWeaponBar();
	}
}
