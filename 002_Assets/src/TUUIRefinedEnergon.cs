/*
 * Clamps the public currentValue to the range 0 to maxValue each frame and shows it as a rounded
 * label and as a slider fraction.
 */
using UnityEngine;

public class TUUIRefinedEnergon : MonoBehaviour
{
	public float maxValue;
	public float currentValue;
	public GameObject quantityObject;
	UILabel quantityLabel;
	UISlider slider;

	void UpdateValue()
	{
		currentValue = currentValue<0?0:currentValue;
		currentValue = currentValue>maxValue?maxValue:currentValue;
		quantityLabel.text = currentValue.ToString("0");
		
		// This reduces to currentValue / maxValue: with a max of 200 and a current value of 50,
		// the slider gets 0.25. A maxValue of 0 makes the fraction non-finite.
		float itemValue = 100.0f/maxValue * currentValue/100.0f;
		slider.value = itemValue;
	}

	// Use this for initialization
	void Start ()
	{
		slider = GetComponent<UISlider>();
		quantityLabel = quantityObject.GetComponent<UILabel>();
		UpdateValue ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateValue ();
	}
}
