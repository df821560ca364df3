/*
 * Drives two sliders and an icon from health and shield numbers written into the public fields.
 * Each frame Update clamps both values into 0..max, turns them into 0..1 fractions for the
 * sliders, and shows the active icon only while the health fraction is above 0. Start must run
 * first, since it caches the slider and sprite components that the frame loop uses.
 */
using UnityEngine;

public class AssaultGeneratorProgressController : MonoBehaviour
{
	public GameObject healthObject;
	public float healthCurrentValue;
	public float healthMaxValue;
	
	public GameObject shieldObject;
	public float shieldCurrentValue;
	public float shieldMaxValue;
	
	public GameObject iconObject;
	public string activeIcon;
	public string inactiveIcon;
	
	private UISlider healthSlider;
	private UISlider shieldSlider;
	private UISprite iconSprite;
	
	private float Clamp(float value, float min, float max)
	{
		return (value <= min) ? min : ((value >= max) ? max : value);
	}
	
	private float ToFraction(float value, float max)
	{
		// Reduces to value / max; for example, 30 of 120 gives 0.25.
		return (100f / max * value / 100f);
	}
	
	private void SetActiveIcon(float value)
	{
		if(value > 0)
		{
			iconSprite.spriteName = activeIcon;
		}
		else
		{
			iconSprite.spriteName = inactiveIcon;
		}
		
		iconSprite.MakePixelPerfect();
	}
	
	private void Start()
	{
		healthSlider = healthObject.GetComponent<UISlider>();
		shieldSlider = shieldObject.GetComponent<UISlider>();
		iconSprite = iconObject.GetComponent<UISprite>();
	}
	
	private void Update()
	{
		healthCurrentValue = Clamp(healthCurrentValue, 0, healthMaxValue);
		shieldCurrentValue = Clamp(shieldCurrentValue, 0, shieldMaxValue);
		
		float healthFraction = ToFraction(healthCurrentValue, healthMaxValue);
		float shieldFraction = ToFraction(shieldCurrentValue, shieldMaxValue);
		healthSlider.value = healthFraction;
		shieldSlider.value = shieldFraction;
		
		SetActiveIcon(healthFraction);
	}
}
