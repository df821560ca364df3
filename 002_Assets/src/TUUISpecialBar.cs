/*
 * Drives one level of a special-ability bar from the ICR value that IGameUI reports. Each frame
 * Update first follows the local player's current weapon; when it changes, WeaponChanged writes
 * into TUUIDataStore whether the bar is shown and which sprite names to use, and the fill is
 * skipped for that frame. Otherwise the slider eases toward the share of ICR that belongs to this
 * level. Once that share is exactly 1, the glow and icon replace the fill. Level 1 covers ICR 0 to
 * 100 and level 2 covers 100 to 300.
 */
using UnityEngine;

public class TUUISpecialBar : MonoBehaviour
{
	/// <summary>
	/// Picks which ICR band this instance shows; only 1 and 2 are handled, and any other value
	/// leaves the bar objects untouched.
	/// </summary>
	public int level;

	public GameObject fillObject;

	public GameObject glowObject;

	public GameObject iconObject;

	private UISlider fillSlider;

	private GameObject localPlayer;

	private WeaponControlClient weaponControl;

	private WeaponData activeWeapon;

	/// <summary>
	/// Band limits: level 1 spans 0..level1MaxICR and level 2 spans level1MaxICR..level2MaxICR.
	/// </summary>
	private float level1MaxICR = 100f;

	private float level2MaxICR = 300f;

	/// <summary>
	/// Velocity carried between frames by Vector3.SmoothDamp; only the x component is used, because
	/// the slider value rides on x.
	/// </summary>
	private Vector3 smoothVelocity = Vector3.zero;
    private void Start()
	{
		this.fillSlider = this.fillObject.GetComponent<UISlider>();
	}

	private void WeaponChanged()
	{
		// With no weapon or no special module, the bar is hidden through the data store flag
		// rather than by deactivating this object.
		if (!this.activeWeapon || this.activeWeapon.m_SpecialModuleData == null)
		{
			TUUIDataStore.instance.SetValue<bool>("CombatSpecialBar.Active", false);
		}
		else
		{
			// The damage type of the first primary module picks the sprite family, and any type
			// not listed falls back to Heal; for example, Plasma gives the bar sprite
			// "HUD_Loadout_Special_PlasmaBar".
			ModuleEffect.DamageType damageType = this.activeWeapon.m_PrimaryModuleData[0].m_DamageType;
			string text = string.Empty;
			if (damageType == ModuleEffect.DamageType.Electrical)
			{
				text = "Electric";
			}
			else if (damageType == ModuleEffect.DamageType.Physical)
			{
				text = "Impact";
			}
			else if (damageType == ModuleEffect.DamageType.Plasma)
			{
				text = "Plasma";
			}
			else
			{
				text = "Heal";
			}
			TUUIDataStore.instance.SetValue<bool>("CombatSpecialBar.Active", true);
			TUUIDataStore.instance.SetValue<string>("CombatSpecialBar.Bar", "HUD_Loadout_Special_" + text + "Bar");
			TUUIDataStore.instance.SetValue<string>("CombatSpecialBar.Lvl1", "HUD_Loadout_" + text + "01");
			TUUIDataStore.instance.SetValue<string>("CombatSpecialBar.Lvl2", "HUD_Loadout_" + text + "02");
		}
	}

	private void Update()
	{
		// The player and weapon control are cached once found; until then the fill below still
		// updates from ICR.
		if (!this.localPlayer)
		{
			this.localPlayer = PlayerControlClient.localPlayer;
		}
		if (this.localPlayer)
		{
			if (!this.weaponControl)
			{
				this.weaponControl = this.localPlayer.GetComponentInChildren<WeaponControlClient>();
			}
			if (this.weaponControl && this.weaponControl.m_CurrentWeaponData != this.activeWeapon)
			{
				this.activeWeapon = this.weaponControl.m_CurrentWeaponData;
				this.WeaponChanged();
				// Returning here skips the fill update for the frame in which the weapon changed.
				return;
			}
		}
		float icr = IGameUI.GetICR();
		if (this.level == 1)
		{
			// ICR is clamped to 0..100 and divided by 100; for example, ICR 250 gives 1.0 and ICR
			// 40 gives 0.4.
			float num = (icr > this.level1MaxICR) ? this.level1MaxICR : ((icr < 0f) ? 0f : icr);
			float num2 = num / 100f;
			Vector3 current = new Vector3(this.fillSlider.value, 0f, 0f);
			Vector3 target = new Vector3(num2, 0f, 0f);
			this.fillSlider.value = Vector3.SmoothDamp(current, target, ref this.smoothVelocity, 0.2f).x;
			// The fraction is exactly 1 whenever ICR is at or above the cap, because the clamp
			// then yields exactly 100, even while the slider is still easing up.
			if (num2 == 1f)
			{
				this.glowObject.SetActive(true);
				this.fillObject.SetActive(false);
				this.iconObject.SetActive(true);
			}
			else
			{
				this.glowObject.SetActive(false);
				this.fillObject.SetActive(true);
				this.iconObject.SetActive(false);
			}
		}
		else if (this.level == 2)
		{
			// At or below the level-1 cap this bar snaps to empty with no smoothing.
			if (icr <= this.level1MaxICR)
			{
				this.fillSlider.value = 0f;
				this.glowObject.SetActive(false);
				this.fillObject.SetActive(true);
				this.iconObject.SetActive(false);
			}
			else
			{
				// ICR above 100 is mapped onto the 200-wide band; for example, ICR 250 gives (250
				// - 100) / 200 = 0.75.
				float num3 = icr - this.level1MaxICR;
				float num4 = this.level2MaxICR - this.level1MaxICR;
				float num5 = num3 / num4;
				Vector3 current2 = new Vector3(this.fillSlider.value, 0f, 0f);
				Vector3 target2 = new Vector3(num5, 0f, 0f);
				this.fillSlider.value = Vector3.SmoothDamp(current2, target2, ref this.smoothVelocity, 0.2f).x;
				// The glow needs the fraction to be exactly 1, that is, ICR equal to level2MaxICR.
				if (num5 == 1f)
				{
					this.glowObject.SetActive(true);
					this.fillObject.SetActive(false);
					this.iconObject.SetActive(true);
				}
				else
				{
					this.glowObject.SetActive(false);
					this.fillObject.SetActive(true);
					this.iconObject.SetActive(false);
				}
			}
		}
	}
}
