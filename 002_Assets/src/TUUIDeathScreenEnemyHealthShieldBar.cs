/*
 * Stores health and shield values given through SetHealthShields and, each frame, turns them into
 * fractions for two sliders. Start caches both UISlider components, so the bar objects must carry
 * one before Update runs.
 */
using UnityEngine;

public class TUUIDeathScreenEnemyHealthShieldBar : MonoBehaviour
{
    public TUUIProxyHUDManager proxyHUDManager;
    public TUUIProxyHUDInstance proxyHUDInstance;
    public UIPanel panelComponent;
    public UIAnchor objectAnchor;

    public TweenAlpha tweenAlphaOn;

    public GameObject healthBar;
    public GameObject shieldBar;

    private UISlider healthBarSliderComponent;
    private UISlider shieldBarSliderComponent;

    private float timeOff = 0f;

    private float Health;
    private float Shields;
    private float maxHealth;
    private float maxShields;

    public void SetHealthShields(float inputHealth, float inputShields, float inputMaxHealth, float inputMaxShields)
    {
        this.Health = inputHealth;
        this.Shields = inputShields;
        this.maxHealth = inputMaxHealth;
        this.maxShields = inputMaxShields;
    }

	void Start()
    {
        healthBarSliderComponent = healthBar.GetComponent<UISlider>();
        shieldBarSliderComponent = shieldBar.GetComponent<UISlider>();
    }

    /// <summary>
    /// Returns 0 when the first argument is below 1. Update passes the stored health there, so a
    /// health of 0.5 shows an empty bar, while health 50 of a max of 200 gives 0.25.
    /// </summary>
    float GetHealthFraction(float distanceToTarget, float minHealthLevel)
    {
        // This object is not a valid target
        if (distanceToTarget < 1.0f)
        {
            return 0.0f;
        }

        float health = Health; 

        return health / maxHealth;
    }

    float GetShieldFraction(float distanceToTarget, float minShieldLevel)
    {
        // This object is not a valid target
        if (distanceToTarget < 1.0f)
        {
            return 0.0f;
        }

        float maxShields = this.maxShields; 

        // A max shield below 1 gives an empty shield bar and keeps the division off zero. Shields
        // 30 of a max of 120 give 0.25.
        if (maxShields < 1f)
        {
            return 0f;
        }
        
        float shields = Shields / maxShields;

        return shields;
    }

    void SetTween(bool tweenOn, float timeOffset)
    {
        int toggle = tweenOn ? 1 : 0;

        // Plays only while the tween is idle and the panel alpha is not already at the target of 1
        // or 0, so a running fade is not restarted.
        if (!tweenAlphaOn.enabled && panelComponent.alpha != toggle)
        {
            tweenAlphaOn.delay = timeOffset;
            tweenAlphaOn.Play(tweenOn);
        }
    }

    void Update()
    {
        // Update the HUD components
        healthBarSliderComponent.value = this.GetHealthFraction(Health, maxHealth);
        shieldBarSliderComponent.value = this.GetShieldFraction(Shields, maxShields);
    }
}
