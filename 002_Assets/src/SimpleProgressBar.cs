/*
 * Drives a slider and a value label from valueCurrent and valueMaximum. Update clamps the value
 * into 0 to valueMaximum and then refreshes both every frame, while the optional maximum label is
 * written only once in Start.
 */
using UnityEngine;

public class SimpleProgressBar : MonoBehaviour
{
    public GameObject valueMaximumObject;
    public GameObject valueCurrentObject;
    public float valueMaximum;


    public bool asPercentage;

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
        UILabel valueCurrentLabel = valueCurrentObject.GetComponent<UILabel>();

        if (asPercentage)
        {
            // With valueMaximum 200 and a current value of 50 this shows 25% and sets the slider
            // to 0.25; without asPercentage the label reads 50.
            float displayPercentage = (100f / valueMaximum) * _valueCurrent;
            valueCurrentLabel.text = displayPercentage.ToString("F0") + "%";
        }
        else
        {
            valueCurrentLabel.text = valueCurrent.ToString("F0");
        }

        UISlider lowerFillBar = gameObject.GetComponent<UISlider>();
        float percentage = ((100f / valueMaximum) * _valueCurrent) / 100f;

        lowerFillBar.value = percentage;
    }

    void Start()
    {
        if(valueMaximumObject != null)
        {
            UILabel valueMaximumLabel = valueMaximumObject.GetComponent<UILabel>();
            valueMaximumLabel.text = valueMaximum.ToString("F0");
        }
        // Start does not clamp, so the first render shows the stored value as it is.
        UpdateValues();
    
    }

    void Update()
    {
        if(_valueCurrent > valueMaximum)
        {
            _valueCurrent = valueMaximum;

        }

        if(_valueCurrent < 0)
        {
            _valueCurrent = 0;
        }

        UpdateValues();

    }
} // End of Script
