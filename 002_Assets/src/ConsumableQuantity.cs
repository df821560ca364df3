/*
 * Shows a stored quantity as an "x"-prefixed label, clamping it each frame to 0..maxQuantity
 * before the label is rewritten.
 */
using UnityEngine;

public class ConsumableQuantity : MonoBehaviour
{
	public GameObject quantityObject;
	public int maxQuantity;

	[SerializeField]
	private float _currentQuantity;
	public float currentQuantity
	{
		get {return _currentQuantity;}
		set {_currentQuantity = value;}
	}

	private void UpdateValue()
	{
		UILabel quantityLabel = quantityObject.GetComponent<UILabel>();
		// The "0" format rounds the float to a whole number, so 2.6 shows as x3.
		quantityLabel.text = "x" + _currentQuantity.ToString("0");
	}

	private void Start()
	{
		UpdateValue();
	}

	private void Update()
	{
		if (_currentQuantity > maxQuantity)
		{
			_currentQuantity = maxQuantity;
		}
		if (_currentQuantity < 0)
		{
			_currentQuantity = 0;
		}

		UpdateValue();
	}
}
