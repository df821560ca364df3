/*
 * Shows the player's weapon charge as a fill bar and enables a colour tween near full charge.
 */
using UnityEngine;

public class TUUIChargeBar : TUUIWeaponChargeBarBase
{
    public UISprite m_FillBar;
    public TweenColor m_TweenColor;

    protected override void Update()
    {
        base.Update();
        WeaponControlClient weaponControlClient = this.m_PlayerCombatComponent.weaponControlClient;
        // Because of the 0.545 scale, the tween turns on above a factor of about 0.917, even when
        // not charging.
        float num = weaponControlClient.ChargeOverheatFactor * 0.545f;
        if (weaponControlClient.CurrentChargeState != WeaponControlClient.ChargeState.Charging)
        {
            this.m_FillBar.fillAmount = 0f;
        }
        else
        {
            this.m_FillBar.fillAmount = num;
        }
        if (num > 0.5f)
        {
            this.m_TweenColor.enabled = true;
        }
        else
        {
            this.m_TweenColor.enabled = false;
        }
    }
}
