/*
 * Fills a health slider from the assigned target's HealthComponent each frame. Start caches the
 * slider, and Update needs a target set.
 */
using UnityEngine;

public class TUUIEnemyHealthBar : MonoBehaviour
{
    public TUUIProxyHUDManager proxyHUDManager;
    public UIPanel panelComponent;

    public TweenAlpha tweenAlphaOn;

    public GameObject healthBar;

    public HealthComponent targetHealthComponent;
    
    private UISlider healthBarSliderComponent;

    void Start()
    {
        healthBarSliderComponent = healthBar.GetComponent<UISlider>();
    }

    float GetHealthFraction(HealthComponent targetHealthComponent)
    {
        HealthComponent component = targetHealthComponent;

        // This reduces to health / max. For example, 100 / 200 * 50 / 100 is 0.25.
        return 100 / component.MaxHealth * component.Health / 100;
    }

    void Update()
    {
        // Update the HUD components
        healthBarSliderComponent.value = GetHealthFraction(targetHealthComponent);
    }
}
