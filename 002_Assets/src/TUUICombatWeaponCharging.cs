/*
 * Drives three combat HUD widgets from the local player's weapon state each frame. Ammo weapons
 * get a reloading indicator, charge weapons get a charge bar, and overheat weapons get an overheat
 * bar. Update first caches the local player, its WeaponControlClient and the current WeaponData,
 * then runs the three per-type updaters in turn. Each widget fades in and out through its
 * TweenAlpha, and fades can be delayed by time stamps where zero means nothing is pending. The
 * charge and overheat bars share one SmoothDamp velocity and place a marker along the bar from the
 * smoothed fill.
 */
using UnityEngine;

public class TUUICombatWeaponCharging : MonoBehaviour {

	public GameObject chargeBar;
	public UISprite chargeFillBar;
	public UISprite chargeFillMarker;
    public TweenAlpha chargeAlpha;
    public UIPanel chargePanel;

	public GameObject overheatBar;
	public UISprite overheatFillBar;
	public UISprite overheatFillMarker;
    public TweenAlpha overheatAlpha;
    public UIPanel overheatPanel;

    public GameObject reloading;
    public TweenAlpha reloadingAlpha;
    public UIPanel reloadingPanel;

    /// <summary>
    /// Time stamps compared against Time.time: a fade plays once Time.time reaches the stored
    /// value. Zero marks no pending fade, but the charge and reload helpers treat a zero stamp as
    /// already due.
    /// </summary>
    private float overheatSetInactive = 0f;
    private float chargeSetInactive = 0f;
    private float reloadSetInactive = 0f;
    private float reloadSetActive = 0f;
    /// <summary>
    /// Full bar widths read once in Start; the marker positions are computed from them.
    /// </summary>
    private float chargeTotalWidth;
    private float overheatTotalWidth;

    /// <summary>
    /// SmoothDamp velocity state, used by both SetChargeFill and SetOverheatFill.
    /// </summary>
    private Vector3 velocity = Vector3.zero;

    private GameObject localPlayer;
    private WeaponControlClient weaponControl;
    private WeaponData activeWeapon;

    // Use this for initialization
    void Start () {
        // The width is the fill sprite transform's x scale at startup; later scale changes are not
        // picked up.
        overheatTotalWidth = overheatFillBar.transform.localScale.x;
        chargeTotalWidth = chargeFillBar.transform.localScale.x;
	}

    private void ReloadingSetInactive()
    {
        // Waits until the scheduled time; with a zero stamp Time.time is never below it, so the
        // fade plays straight away.
        if (Time.time < reloadSetInactive)
        {
            return;
        }
        reloadingAlpha.Play(false);
        reloadSetInactive = 0f;

    }

    private void ReloadingSetActive()
    {
        if (Time.time < reloadSetActive)
        {
            return;
        }
        reloadingAlpha.Play(true);
        reloadSetActive = 0f;
    }

    private void UpdateAmmoFireType()
    {
        if (!activeWeapon || activeWeapon.m_FireType != WeaponData.FireType.Ammo)
        {
            // Stamping the current time makes the fade-out due at once when no weapon data is
            // cached or the weapon isn't an ammo weapon.
            reloadSetInactive = Time.time;
            ReloadingSetInactive();
            return;
        }

        if (weaponControl.CurrentAmmoState != WeaponControlClient.AmmoState.Reloading)
        {
            // Only a fully shown indicator with no pending hide gets a stamp; the stamp is now, so
            // it fades on this same call.
            if (reloadingAlpha.value == 1f && reloadSetInactive == 0f) {
                reloadSetInactive = Time.time;
            } 
            ReloadingSetInactive();
            return;
        }

        // Reloads shorter than two seconds never show the indicator.
        if (activeWeapon.m_ReloadTime < 2f)
        {
            return;
        }

        if (reloadingAlpha.value == 0f)
        {
            if (reloadSetActive == 0f)
            {
                // Showing is delayed half a second, and the stamp is set only once, so later
                // frames keep the same target: a reload starting at 10.0 shows at 10.5.
                reloadSetActive = Time.time + 0.5f;
            }
            ReloadingSetActive();
            return;
        }
    }


	
    private void ChargeSetInactive()
    {
        if (Time.time < chargeSetInactive)
        {
            return;
        }

        chargeAlpha.Play(false);
        chargeSetInactive = 0;
    }

    private void ChargeSetActive()
    {
        chargeAlpha.Play(true);
    }

    private void SetChargeFill(float a)
    {
        // SmoothDamp works on vectors here, so the fill values ride in the x component and only x
        // is read back.
        Vector3 SourcePos = new Vector3(chargeFillBar.fillAmount, 0f);
        Vector3 DestPos = new Vector3(a, 0f);

        chargeFillBar.fillAmount = Vector3.SmoothDamp(SourcePos, DestPos, ref velocity, 0.1f).x;
        float totalwidth = (chargeTotalWidth / 2f);
        // Centres the marker on the bar: with width 200, fill 0.5 gives 100 - 100 = 0 and fill 1
        // gives 100, which the next line clamps to 94 to stay 6 units inside each end.
        float xpos = (chargeTotalWidth * chargeFillBar.fillAmount) - totalwidth;
        xpos = xpos > (totalwidth - 6) ? (totalwidth - 6) : xpos < -(totalwidth - 6) ? -(totalwidth - 6) : xpos;
        float ypos = chargeFillMarker.transform.localPosition.y;
        chargeFillMarker.transform.localPosition = new Vector2(xpos, ypos);
    }

    private void UpdateChargeFireType()
    {
        if (!activeWeapon || activeWeapon.m_FireType != WeaponData.FireType.Charge)
        {
                chargeSetInactive = Time.time;
            ChargeSetInactive();
            return;
        }

        if (weaponControl.CurrentChargeState == WeaponControlClient.ChargeState.Idle)
        {
            if (chargeAlpha.value == 1f && chargeSetInactive == 0f)
            {
                // Hides one second after charging goes idle, e.g. idle at 12.0 fades at 13.0; a
                // stamp already pending is not pushed back.
                chargeSetInactive = Time.time + 1f;
            }
            ChargeSetInactive();
            return;
        }

        if (chargeAlpha.value == 0f)
        {
            ChargeSetActive();
        }
        // Any pending fade-out is cancelled while charging.
        chargeSetInactive = 0f;
        SetChargeFill(weaponControl.ChargeOverheatFactor);
    }

    private void OverheatSetInactive()
    {
        // Unlike the other helpers, a zero stamp here means nothing to do. A tween that is still
        // running is also left to finish before fading out.
        if (overheatSetInactive == 0f || Time.time < overheatSetInactive)
        {
            return;
        }

        if (overheatAlpha.enabled)
        {
            return;
        }

        overheatAlpha.Play(false);
        overheatSetInactive = 0;
    }

    private void OverheatSetActive()
    {
        if (overheatAlpha.enabled)
        {
            return;
        }
        overheatAlpha.Play(true);
    }

    private void SetOverheatFill(float a)
    {
        // Skips the smoothing step once the bar sits exactly on the target.
        if (overheatFillBar.fillAmount == a)
        {
            return;
        }
        Vector3 SourcePos = new Vector3(overheatFillBar.fillAmount, 0f);
        Vector3 DestPos = new Vector3(a, 0f);

        overheatFillBar.fillAmount = Vector3.SmoothDamp(SourcePos, DestPos, ref velocity, 0.1f).x;
        float totalwidth = (overheatTotalWidth / 2f);
        float xpos = (overheatTotalWidth * overheatFillBar.fillAmount) - totalwidth;
        // Same centring as the charge marker but with an 8 unit margin: width 200 and fill 0 give
        // -100, clamped to -92.
        xpos = xpos > (totalwidth - 8) ? (totalwidth - 8) : xpos < -(totalwidth - 8) ? -(totalwidth - 8) : xpos;
        float ypos = overheatFillMarker.transform.localPosition.y;
        overheatFillMarker.transform.localPosition = new Vector2(xpos, ypos);
    }

    private void UpdateOverheatFireType()
    {
        // The overheat fill tracks ChargeOverheatFactor every frame whenever a weapon controller
        // exists, even for other fire types.
        if (weaponControl)
        {
            SetOverheatFill(weaponControl.ChargeOverheatFactor);
        }

        if (!activeWeapon || activeWeapon.m_FireType != WeaponData.FireType.Overheat)
        {
                overheatSetInactive = Time.time;
            OverheatSetInactive();
            return;
        }

        if (weaponControl.CurrentOverheatState == WeaponControlClient.OverheatState.Idle)
        {
            // Only a bar that is still at least partly visible gets a one-second delayed fade.
            if (overheatAlpha.value > 0.0f)
            {
                if (overheatSetInactive == 0f)
                {
                    overheatSetInactive = Time.time + 1f;
                }
                OverheatSetInactive();

            }
            return;
        }

        if (overheatAlpha.value < 1f)
        {
            OverheatSetActive();
        }
        // Clearing the stamp keeps OverheatSetInactive from firing while the weapon is heating.
        overheatSetInactive = 0f;	
    }



	// Update is called once per frame
	void Update () {
        //cache the localplayer object
        if (!localPlayer)
        {
            localPlayer = PlayerControlClient.localPlayer;
        }

        //if local player exists
        if (localPlayer)
        {
            //cache the weaponcontroller
            if (!weaponControl)
            {
                // Looked up once the local player exists and kept cached afterwards.
                weaponControl = localPlayer.GetComponentInChildren<WeaponControlClient>();
            }

            //if the active weapon isnt in sync with the weaponconrolclient
            if (weaponControl && weaponControl.m_CurrentWeaponData != activeWeapon)
            {
                activeWeapon = weaponControl.m_CurrentWeaponData;
            }
        }

        // All three run every frame; each one hides its widget when the held weapon has another
        // fire type.
        UpdateAmmoFireType();
        UpdateChargeFireType();
        UpdateOverheatFireType();
	}
}
