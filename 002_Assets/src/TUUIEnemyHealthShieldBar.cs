/*
 * Each frame, while a target HealthComponent is set, writes its health and shield fractions to two
 * sliders assigned in the inspector.
 */
using UnityEngine;

public class TUUIEnemyHealthShieldBar : MonoBehaviour
{
    public TUUIProxyHUDManager proxyHUDManager;
    public TUUIProxyHUDInstance proxyHUDInstance;
    public UIPanel panelComponent;
    public UIAnchor objectAnchor;

    public TweenAlpha tweenAlphaOn;

    public HealthComponent targetHealthComponent;
    
    public UISlider healthBarSliderComponent;
    public UISlider shieldBarSliderComponent;

    private float timeOff = 0f;

    float GetHealthFraction(HealthComponent healthComponent)
    {
        return healthComponent.Health / healthComponent.MaxHealth;
    }

    float GetShieldFraction(HealthComponent healthComponent)
    {
        // Targets whose max shield is below 1 show an empty shield bar, which also keeps the
        // division off zero.
        if (healthComponent.MaxShields < 1f)
        {
            return 0f;
        }

        return healthComponent.Shields / healthComponent.MaxShields;
    }

    void SetTween(bool tweenOn, float timeOffset)
    {
        int toggle = tweenOn ? 1 : 0;

        // Plays only when the tween is idle and the panel alpha is not already 1 or 0 as asked.
        if (!tweenAlphaOn.enabled && panelComponent.alpha != toggle)
        {
            tweenAlphaOn.delay = timeOffset;
            tweenAlphaOn.Play(tweenOn);
        }
    }

    void Update()
    {
        // Unity's bool test also fails for a destroyed target, which leaves the sliders at their
        // last values.
        if (targetHealthComponent)
        {
            // Update the HUD components
            healthBarSliderComponent.value = GetHealthFraction(targetHealthComponent);
            shieldBarSliderComponent.value = GetShieldFraction(targetHealthComponent);
        }
    }
}
