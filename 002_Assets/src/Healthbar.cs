/*
 * Sets the slider on its own object from a clamped current value, and writes that value into a
 * label, with a percent sign if percentage is set. It also moves a separate panel to follow the
 * slider's foreground. The panel's y sits CurrentY below the foreground and rises by up to
 * CurrentYDelta as the bar empties. Its x tracks the fill edge, mirrored when Invert is set.
 */
using UnityEngine;

public class Healthbar : MonoBehaviour
{
	public GameObject value;
	public GameObject currentValuePanel;
	public float valueMaximum;

	[SerializeField]
	private float _valueCurrent;
	public float valueCurrent
	{
		get {return _valueCurrent;}
		set {_valueCurrent = value;}
	}
	public bool Invert = false;
	public bool percentage = false;

	public float CurrentY = 40f;
	public float CurrentYDelta = 10f;

	private void UpdateValues()
	{
		UILabel valueLabel = value.GetComponent<UILabel>();
		valueLabel.text = _valueCurrent.ToString("F0");
		if(percentage)
		{
			valueLabel.text += "%";
		}

		UISlider healthSlider = gameObject.GetComponent<UISlider>();
		float fraction = (100f/valueMaximum) * _valueCurrent / 100.0f;
		healthSlider.value = fraction; 

		Transform currentPanelTransform = currentValuePanel.transform;
		Transform foregroundSprite = healthSlider.foregroundWidget.transform;
		currentPanelTransform.localPosition = foregroundSprite.localPosition - new Vector3(0f, CurrentY - (CurrentYDelta * (1f - fraction)),0f);

		if (!Invert)
		{
			// With a foreground x scale of 200 and a fraction of 0.25, the panel x is 150; with
			// Invert set it would be 50.
			currentPanelTransform.localPosition = new Vector3 ((foregroundSprite.localScale.x) * (1 - fraction), currentPanelTransform.localPosition.y);
		}
		else
		{
			currentPanelTransform.localPosition = new Vector3 ((foregroundSprite.localScale.x) * fraction, currentPanelTransform.localPosition.y);
		}
	}

	private void Start()
	{
		UpdateValues();
	}

	private void Update()
	{
		if (_valueCurrent > valueMaximum)
		{
			_valueCurrent = valueMaximum;
		}
		if (_valueCurrent < 0)
		{
			_valueCurrent = 0;
		}

		UpdateValues();
	}
}
