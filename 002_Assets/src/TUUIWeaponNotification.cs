/*
 * Shows a short animated notice each time the local player's current weapon changes, while the HUD
 * weapon info option is on. Update spends one frame on each missing reference (the local user, the
 * weapon and player control clients, the player interface and the bot data) and returns after
 * each, so setup takes several frames. Once all are present, a weapon change publishes the damage
 * type text and icon, the slot and name, the category icon and color, and an effect hint to the UI
 * data store. It then restarts the alpha and position tweens with the configured duration.
 */
using TextLocalizer = TextLookup;
using UnityEngine;

public class TUUIWeaponNotification : MonoBehaviour
{
    public TweenAlpha alphaTween;
    public TweenPosition positionTween;
    public Color defensiveColor;
    public Color offensiveColor;
    public Color utilityColor;
    public Color defaultColor;
    /// <summary>
    /// Applied to both tweens for each notice.
    /// </summary>
    public float duration = 1.5f;

    private GameObject localUser;
    private PlayerInterface playerInterface;
    private BotData botData;
    private WeaponControlClient weaponControlClient;
    private PlayerControlClient playerControlClient;
    /// <summary>
    /// The weapon shown last; a reference comparison against it decides whether a new notice plays.
    /// </summary>
    private WeaponData lastWeaponData = null;

    private void Update()
    {
        if (!OptionsManager.GetHudWeaponInfo())
        {
            return;
        }
        if (localUser == null)
        {
            localUser = IGameUI.GetLocalUser();
            return;
        }
        if(weaponControlClient == null)
        {
            weaponControlClient = localUser.GetComponentInChildren<WeaponControlClient>();
            return;
        }
        if(playerControlClient == null)
        {
            playerControlClient = localUser.GetComponentInChildren<PlayerControlClient>();
            return;
        }
        if(playerInterface == null)
        {
            playerInterface = localUser.GetComponentInChildren<PlayerInterface>();
            return;
        }
        else if(botData == null)
        {
            botData = playerInterface.GetBotData();
            return;
        }
        else
        {
            // While the shield is active, weapon changes are not tracked, so a change made during
            // it is shown once the shield drops.
            if(playerControlClient.GetShieldActive())
            {
                return;
            }
            WeaponData currentWeaponData = weaponControlClient.m_CurrentWeaponData;
            if (currentWeaponData == lastWeaponData)
            {
                return;
            }
            else
            {
                // A null weapon is stored as the last one without a notice, so the next real
                // weapon shows again, even if it is the same as before.
                if (currentWeaponData == null)
                {
                    lastWeaponData = null;
                    return;
                }

                // Both tweens go back to their start before the new values are published.
                alphaTween.ResetToBeginning();
                positionTween.ResetToBeginning();

                // The damage type comes from the first primary module only.
                var damageType = currentWeaponData.m_PrimaryModuleData[0].m_DamageType;
                TUUIDataStore.instance.SetValue<string>("WeaponNotification.DamageTypeText", GetDamageTypeText(damageType));
                TUUIDataStore.instance.SetValue<string>("WeaponNotification.DamageTypeIcon", GetDamageTypeIcon(damageType));
                // Slot text is one-based with two digits, for example "02." for the second weapon.
                string slot = GetCurrentWeaponSlot(botData.m_WeaponData, currentWeaponData) + ".";
                // The localization key is built from the weapon's asset name: a weapon named X
                // looks up "BotCombatDataXWeaponName", and the result is wrapped in square
                // brackets.
                string name = "[" + TextLocalizer.Localize("BotCombatData" + currentWeaponData.name + "WeaponName") + "]";
                TUUIDataStore.instance.SetValue<string>("WeaponNotification.WeaponNameText", slot + " " + name);
                TUUIDataStore.instance.SetValue<string>("WeaponNotification.WeaponNameIcon", GetAbilityCategoryIcon(currentWeaponData.m_AbilityCategory));
                TUUIDataStore.instance.SetValue<Color>("WeaponNotification.WeaponNameColor", GetCategoryColor(currentWeaponData.m_AbilityCategory));
                TUUIDataStore.instance.SetValue<string>("WeaponNotification.DamageExplainText", GetDamageEffectiveText(damageType));

                alphaTween.duration = duration;
                positionTween.duration = duration;

                alphaTween.Play(true);
                positionTween.Play(true);
                lastWeaponData = currentWeaponData;
            }
        }
    }

    /// <summary>
    /// Returns localized text for the four listed damage types and an empty string for any other.
    /// </summary>
    private string GetDamageTypeText(ModuleEffect.DamageType damageType)
    {
        string text = string.Empty;
        switch (damageType)
        {
            case ModuleEffect.DamageType.Electrical:
                text = TextManager.Text(TextID.UIHangarStatsElectrical);
                break;
            case ModuleEffect.DamageType.Plasma:
                text = TextManager.Text(TextID.UIHangarStatsPlasma);
                break;
            case ModuleEffect.DamageType.Physical:
                text = TextManager.Text(TextID.UIHangarStatsPhysical);
                break;
            case ModuleEffect.DamageType.Healing:
                text = TextManager.Text(TextID.UIHangarStatsHealing);
                break;
        }
        return text;
    }

    /// <summary>
    /// Icon names are the damage type names as plain strings; any other type gives an empty name.
    /// </summary>
    private string GetDamageTypeIcon(ModuleEffect.DamageType damageType)
    {
        string text = string.Empty;
        switch (damageType)
        {
            case ModuleEffect.DamageType.Electrical:
                text = "Electrical";
                break;
            case ModuleEffect.DamageType.Plasma:
                text = "Plasma";
                break;
            case ModuleEffect.DamageType.Physical:
                text = "Physical";
                break;
            case ModuleEffect.DamageType.Healing:
                text = "Healing";
                break;
        }
        return text;
    }

    /// <summary>
    /// Counts the weapons in the bot's list up to the one the weapon control client holds now, then
    /// adds one. With three weapons and no match, the result is "04".
    /// </summary>
    private string GetCurrentWeaponSlot(WeaponData[] all, WeaponData target)
    {
        int counter = 0;
        foreach (WeaponData wd in botData.m_WeaponData)
        {
            if (weaponControlClient.m_CurrentWeaponData == wd)
            {
                break;
            }
            ++counter;
        }

        return (counter+1).ToString("00");
    }

    /// <summary>
    /// Any other category gives an empty icon name.
    /// </summary>
    private string GetAbilityCategoryIcon(AbilityCategory cat)
    {
        if(cat == AbilityCategory.Defensive)
        {
            return "Defensive";
        }
        else if (cat == AbilityCategory.Offensive)
        {
            return "Offensive";
        }
        else if (cat == AbilityCategory.Utility)
        {
            return "Utility";
        }

        return string.Empty;
    }

    /// <summary>
    /// Categories outside these three fall back to defaultColor.
    /// </summary>
    private Color GetCategoryColor(AbilityCategory cat)
    {
        if (cat == AbilityCategory.Defensive)
        {
            return defensiveColor;
        }
        else if (cat == AbilityCategory.Offensive)
        {
            return offensiveColor;
        }
        else if (cat == AbilityCategory.Utility)
        {
            return utilityColor;
        }
        return defaultColor;
    }

    /// <summary>
    /// Returns a fixed English hint for each damage type, with no localization lookup; other types
    /// give empty text.
    /// </summary>
    private string GetDamageEffectiveText(ModuleEffect.DamageType damageType)
    {
        string text = string.Empty;
        switch (damageType)
        {
            case ModuleEffect.DamageType.Electrical:
                text = "Shield and Spark";
                break;
            case ModuleEffect.DamageType.Plasma:
                text = "Shield Effective";
                break;
            case ModuleEffect.DamageType.Physical:
                text = "Spark Effective";
                break;
            case ModuleEffect.DamageType.Healing:
                text = "Repair Allies";
                break;
        }
        return text;
    }
}
