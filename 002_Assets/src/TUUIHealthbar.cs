/*
 * Each frame reads the local health component and writes health and shield fractions, lagging
 * ghost fractions, rounded text and recharge flags into TUUIDataStore under UIHealthShield. keys
 * for bound widgets to display.
 */
using UnityEngine;

/// <summary>TUUIHealthbar sets the numbers and bars for the local player's health and shields.</summary>

public class TUUIHealthbar : MonoBehaviour
{
    // Fields
    public TextDisplayTypes textDisplayType;
    public UISlider healthRechargeSlider;
    public UISlider shieldRechargeSlider;
    private HealthComponent healthComponent;
    /// <summary>
    /// Prefix for every data store key written here, for example UIHealthShield.HealthFraction.
    /// </summary>
    private string category = "UIHealthShield.";
    /// <summary>
    /// SmoothDamp velocity state, kept for each bar across frames so each ghost eases on its own.
    /// </summary>
    private Vector3 shieldSmoothVelocity = Vector3.zero;
    private Vector3 healthSmoothVelocity = Vector3.zero;

    public enum TextDisplayTypes
    {
        Default,
        Current,
        Percentage,
    }

    // Methods
    private void SetHealthComponent()
    {
        healthComponent = IGameUI.GetHealthComponent();
    }

    /// <summary>
    /// Fraction of the maximum: 75 of 150 gives 0.5. A maximum of 0 gives a non-finite value, since
    /// float division does not throw.
    /// </summary>
    private void SetHealthbarFill(float healthVal, float maxVal)
    {
        float healthFraction = healthVal / maxVal;

        TUUIDataStore.instance.SetValue(category + "HealthFraction", healthFraction);
    }

    /// <summary>
    /// The ghost reads its own last value back from the store. It jumps straight up when the value
    /// rises but eases down after a drop with a 0.5 s smooth time, for example from 0.8 toward 0.5
    /// over several frames, which leaves recent damage visible.
    /// </summary>
    private void SetHealthbarGhost(float healthVal, float maxVal)
    {
        Vector3 healthFractionNow = new Vector3(healthVal / maxVal, 0f, 0f);
        Vector3 healthFractionPrev = new Vector3(TUUIDataStore.instance.GetValue<float>(category + "HealthFractionGhost"), 0f, 0f);

        // Use the current fraction, but smooth the ghost down when it drops below the previous one.
        float healthFraction = healthFractionNow.x;
        if (healthFractionNow.x < healthFractionPrev.x)
        {
            healthFraction = Vector3.SmoothDamp(healthFractionPrev, healthFractionNow, ref healthSmoothVelocity, 0.5f).x;
        }

        TUUIDataStore.instance.SetValue(category + "HealthFractionGhost", healthFraction);
    }

    private void SetShieldbarFill(float shieldVal, float maxVal)
    {
        float shieldFraction = shieldVal / maxVal;

        TUUIDataStore.instance.SetValue(category + "ShieldFraction", shieldFraction);
    }

    /// <summary>
    /// Same ghost behaviour as the health bar, using the shield's own velocity.
    /// </summary>
    private void SetShieldbarGhost(float shieldVal, float maxVal)
    {
        Vector3 shieldFractionNow = new Vector3(shieldVal / maxVal, 0f, 0f);
        Vector3 shieldFractionPrev = new Vector3(TUUIDataStore.instance.GetValue<float>(category + "ShieldFractionGhost"), 0f, 0f);

        // Use the current fraction, but smooth the ghost down when it drops below the previous one.
        float shieldFraction = shieldFractionNow.x;
        if (shieldFractionNow.x < shieldFractionPrev.x)
        {
            shieldFraction = Vector3.SmoothDamp(shieldFractionPrev, shieldFractionNow, ref shieldSmoothVelocity, 0.5f).x;
        }

        TUUIDataStore.instance.SetValue(category + "ShieldFractionGhost", shieldFraction);
    }

    /// <summary>
    /// Format "0" rounds to whole numbers, so 74.6 shows as 75.
    /// </summary>
    private void SetHealthText(float healthVal, float maxVal)
    {
        string health = healthVal.ToString("0");
        string maxHealth = maxVal.ToString("0");

        TUUIDataStore.instance.SetValue(category + "HealthText", health);
        TUUIDataStore.instance.SetValue(category + "MaxHealthText", maxHealth);
    }

    private void SetShieldText(float shieldVal, float maxVal)
    {
        string shields = shieldVal.ToString("0");
        string maxShield = maxVal.ToString("0");

        TUUIDataStore.instance.SetValue(category + "ShieldText", shields);
        TUUIDataStore.instance.SetValue(category + "MaxShieldText", maxShield);
    }

    /// <summary>
    /// Writes the two recharge flags and, once recharging stops, zeroes both recharge sliders so
    /// they don't stay part-filled.
    /// </summary>
    private void SetRecharging()
    {
        bool health = false;
        bool shield = false;

        // Only set to true if recharging and capacity is not reached
        if (healthComponent.recharging)
        {
            if (healthComponent.Health < healthComponent.MaxHealth)
            {
                health = true;
            }
            if (healthComponent.Shields < healthComponent.MaxShields)
            {
                shield = true;
            }
        }

        TUUIDataStore.instance.SetValue(category + "RechargingHealth", health);
        TUUIDataStore.instance.SetValue(category + "RechargingShields", shield);

        // Sliders are written only when above 0, so idle frames leave them untouched.
        if (!healthComponent.recharging)
        {
            if (healthRechargeSlider.value > 0f)
            {
                healthRechargeSlider.value = 0f;
            }
            if (shieldRechargeSlider.value > 0f)
            {
                shieldRechargeSlider.value = 0f;
            }
        }
    }

    private void Update()
    {
        // Unity objects test false when missing, so the component is looked up each frame until
        // found; the frame that finds it writes nothing.
        if (!healthComponent)
        {
            SetHealthComponent();
            return;
        }
        SetRecharging();

        // Storing this read & calc outside the functions so it's not duplicated
        float healthVal = healthComponent.Health;
        float maxHealthVal = healthComponent.MaxHealth;
        float shieldVal = healthComponent.Shields;
        float maxShieldVal = healthComponent.MaxShields;

        SetHealthbarFill(healthVal, maxHealthVal);
        SetHealthbarGhost(healthVal, maxHealthVal);
        SetShieldbarFill(shieldVal, maxShieldVal);
        SetShieldbarGhost(shieldVal, maxShieldVal);

        SetHealthText(healthVal, maxHealthVal);
        SetShieldText(shieldVal, maxShieldVal);
    }
}
