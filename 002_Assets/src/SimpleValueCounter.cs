using UnityEngine;

public class SimpleValueCounter : MonoBehaviour {

    public GameObject value;

    public float valueMaximum;

    [SerializeField]
    private float _valueCurrent;
    public float valueCurrent
    {
        get { return _valueCurrent; }
        set { _valueCurrent = value; }
    }

    private void UpdateValues()
    {
        //display current value
        UILabel valueLabel = value.GetComponent<UILabel>();
        valueLabel.text = _valueCurrent.ToString("F0");
    }

	// Use this for initialization
	void Start () {
        UpdateValues();

	}
	
	// Update is called once per frame
	void Update () {
        // Clamps the value to the range 0 to valueMaximum before it is shown as a whole number.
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
} // End of Script
