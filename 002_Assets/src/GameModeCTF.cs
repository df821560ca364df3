/*
 * Shows each team's current score and its maximum in separate labels, with the current value
 * followed by " /" so the pair reads like a fraction. Each frame Update clamps both current values
 * into 0..their max and then rewrites all four labels. UpdateValues looks the label components up
 * again on every call, so it needs no cached state and also works from Start.
 */
using UnityEngine;

public class GameModeCTF : MonoBehaviour
{
	public GameObject autobotCurrentValueObject;
	public GameObject autobotMaxValueObject;
	public int autobotMaxValue;
	
	public GameObject decepticonCurrentValueObject;
	public GameObject decepticonMaxValueObject;
	public int decepticonMaxValue;

	[SerializeField]
	private float _autobotCurrentValue;
	public float autobotCurrentValue
	{
		get {return _autobotCurrentValue;}
		set {_autobotCurrentValue = value;}
	}

	[SerializeField]
	private float _decepticonCurrentValue;
	public float decepticonCurrentValue
	{
		get {return _decepticonCurrentValue;}
		set {_decepticonCurrentValue = value;}
	}

	private UILabel autobotCurrentValueLabel;
	private UILabel autobotMaxValueLabel;
	private UILabel decepticonCurrentValueLabel;
	private UILabel decepticonMaxValueLabel;
	
	private void UpdateValues()
	{
		autobotCurrentValueLabel = autobotCurrentValueObject.GetComponent<UILabel>();
		autobotMaxValueLabel = autobotMaxValueObject.GetComponent<UILabel>();
		
		decepticonCurrentValueLabel = decepticonCurrentValueObject.GetComponent<UILabel>();
		decepticonMaxValueLabel = decepticonMaxValueObject.GetComponent<UILabel>();

		// The "0" format rounds the float current value to a whole number; a value of 7 against a
		// max of 10 shows "7 /" next to "10".
		autobotCurrentValueLabel.text = _autobotCurrentValue.ToString("0") + " /";
		autobotMaxValueLabel.text = autobotMaxValue.ToString();
		
		decepticonCurrentValueLabel.text = _decepticonCurrentValue.ToString("0") + " /";
		decepticonMaxValueLabel.text = decepticonMaxValue.ToString();
	}


	private void Start()
	{
		UpdateValues();
	}
	
	private void Update()
	{
		if (_autobotCurrentValue < 0)
		{
			autobotCurrentValue = 0;
		}
		if (autobotCurrentValue > autobotMaxValue)
		{
			autobotCurrentValue = autobotMaxValue;
		}

		if (_decepticonCurrentValue < 0)
		{
			decepticonCurrentValue = 0;
		}
		if (decepticonCurrentValue > decepticonMaxValue)
		{
			decepticonCurrentValue = decepticonMaxValue;
		}

		UpdateValues();
	}
}
