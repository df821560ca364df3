/*
 * Shows two team counters as plain integer labels. Start caches both labels and draws them once;
 * each frame after that, Update clamps each counter into 0..its max and redraws. The upper bound
 * is checked first and the lower bound last, so a negative max still leaves the counter at 0.
 */
using UnityEngine;

public class GameModeGeneralCounter : MonoBehaviour
{
	public GameObject autobotValueObject;
	public int autobotCurrentValue;
	public int autobotMaxValue;

	public GameObject decepticonValueObject;
	public int decepticonCurrentValue;
	public int decepticonMaxValue;

	private UILabel autobotCurrentValueLabel;
	private UILabel decepticonCurrentValueLabel;
	
	private void UpdateValue()
	{
		autobotCurrentValueLabel.text = autobotCurrentValue.ToString();
		decepticonCurrentValueLabel.text = decepticonCurrentValue.ToString();
	}

	private void Start()
	{
		autobotCurrentValueLabel = autobotValueObject.GetComponent<UILabel>();
		decepticonCurrentValueLabel = decepticonValueObject.GetComponent<UILabel>();
		UpdateValue();
	}


	private void Update()
	{
		if (autobotCurrentValue > autobotMaxValue)
		{
			autobotCurrentValue = autobotMaxValue;
		}
		if (autobotCurrentValue < 0)
		{
			autobotCurrentValue = 0;
		}

		if (decepticonCurrentValue > decepticonMaxValue)
		{
			decepticonCurrentValue = decepticonMaxValue;
		}
		if (decepticonCurrentValue < 0)
		{
			decepticonCurrentValue = 0;
		}

		UpdateValue();
	}
}
