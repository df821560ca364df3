using UnityEngine;

public class TUUIDamageVignette : MonoBehaviour
{
    public TweenAlpha[] tweens;
    
    private HealthComponent healthComponent;

    private void Start()
    {
    }

    private void OnDestroy()
    {
    }

    private void HealthThresholdPassed(float t)
    {
        // The first tween's current alpha is the start point for every tween, so all of them fade
        // from the level the vignette already shows.
        float from = tweens[0].value;
        float to = 0.0f;
        
        // Set the opacity for the vignette based on how low the ship's health is
        if (t > 0.98)
        {
            // Turn it off
            to = 0.0f;
        }
        else if (t > 0.74 && t < 0.99)
        {
            // Set to 50% opacity
            to = 0.5f;
        }
        else if (t > 0.49 && t < 0.75)
        {
            // Set to 75% opacity
            to = 0.75f;
        }
        else if (t < 0.5)
        {
            // Set to max
            to = 1.0f;
        }

        // Avoid replaying the tween animations
        if (to == from)
        {
            return;
        }

        // Each fade takes 0.5 seconds from the current alpha. For example, health dropping from
        // 0.8 to 0.6 fades the vignette from 0.5 to 0.75.
        foreach (TweenAlpha tween in tweens)
        {
            tween.from = from;
            tween.to = to;
            tween.duration = 0.5f;
            tween.ResetToBeginning();
            tween.Play(true);
        }
    }

    private void Update()
    {
        // The health component is looked up again on every frame until IGameUI.GetHealthComponent
        // returns one.
        if (!healthComponent)
        {
            healthComponent = IGameUI.GetHealthComponent();
        }

        if (healthComponent)
        {
            // Above 20 shields the vignette is treated as full health, whatever the hull value.
            if (healthComponent.m_Shields > 20.0f)
            {
                // We have shields, therefore don't show the vignette
                HealthThresholdPassed(1.0f);
}
            else
            {
                // Take the current health as a percentage
                float healthFraction = (healthComponent.m_Health / healthComponent.m_MaxHealth);
                
                // Pass the fraction to our trigger function and allow it to calculate how to handle it
                HealthThresholdPassed(healthFraction);
            }
        }
    }
}
