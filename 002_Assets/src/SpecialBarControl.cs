/*
 * Shows three chained bar segments, each filled from its current value over its maximum. Update
 * clamps segment 1 into 0 to its maximum, forces segment 2 to zero until segment 1 is full, and
 * treats segment 3 the same way against segment 2. UpdateValues then sets each slider and shows a
 * segment's highlight bar only while that segment is exactly full.
 */
using UnityEngine;

public class SpecialBarControl : MonoBehaviour {

    // bars
    public GameObject seg1FillBar;
    public GameObject seg2FillBar;
    public GameObject seg3FillBar;

    /// <summary>
    /// Highlight bars, each expected to carry a TweenAlpha, made active while their segment is
    /// full.
    /// </summary>
    public GameObject seg1VizBar;
    public GameObject seg2VizBar;
    public GameObject seg3VizBar;

    // max Vals
    public float seg1Max;
    public float seg2Max;
    public float seg3Max;

    //curr vals
    [SerializeField]
    private float _seg1Current;
    public float seg1Current 
    {
        get { return _seg1Current; }
        set { _seg1Current = value; }
    }

    [SerializeField]
    private float _seg2Current;
    public float seg2Current
    {
        get { return _seg2Current; }
        set { _seg2Current = value; }
    }

    [SerializeField]
    private  float _seg3Current;
    public float seg3Current
    {
        get { return _seg3Current; }
        set { _seg3Current = value; }
    }

    private void UpdateValues()
    {
        
        // get the sliders
        UISlider seg1SliderBar = seg1FillBar.GetComponent<UISlider>();
        UISlider seg2SliderBar = seg2FillBar.GetComponent<UISlider>();
        UISlider seg3SliderBar = seg3FillBar.GetComponent<UISlider>();

        // seg1
        float percentage1 = (100f / seg1Max * _seg1Current) / 100f;
        // The fill fraction is current over maximum: seg1Max 50 and a current value of 25 give
        // 0.5.
        seg1SliderBar.value = percentage1;

        if (percentage1 == 1)
        {
            // The activeInHierarchy check restarts the fade only on the frame the segment becomes
            // full, not on every frame it stays full.
            if (!seg1VizBar.activeInHierarchy)
            {
                TweenAlpha tweenAlphaScript = seg1VizBar.GetComponent<TweenAlpha>();
                seg1VizBar.SetActive(true);
                // Resetting before playing makes each new fill start the fade from its first
                // value.
                tweenAlphaScript.ResetToBeginning();
                tweenAlphaScript.Play(true);
            }

        }
        else
        {
            // Hiding the bar on every frame the segment is not full re-arms the activeInHierarchy
            // test, so the next fill replays the fade.
            seg1VizBar.SetActive(false);
        }


        // seg2
        float percentage2 = (100f / seg2Max * _seg2Current) / 100f;
        seg2SliderBar.value = percentage2;

        if(percentage2 == 1)
        {
            if(!seg2VizBar.activeInHierarchy)
            {
                TweenAlpha tweenAlphaScript = seg2VizBar.GetComponent<TweenAlpha>();
                seg2VizBar.SetActive(true);
                tweenAlphaScript.ResetToBeginning();
                tweenAlphaScript.Play(true);
            }

        }
        else
        {
            seg2VizBar.SetActive(false);
        }

        // seg 3
        float percentage3 = (100f / seg3Max * _seg3Current) / 100f;
        seg3SliderBar.value = percentage3;

        if (percentage3 == 1)
        {
            if (!seg3VizBar.activeInHierarchy)
            {
                TweenAlpha tweenAlphaScript = seg3VizBar.GetComponent<TweenAlpha>();
                seg3VizBar.SetActive(true);
                tweenAlphaScript.ResetToBeginning();
                tweenAlphaScript.Play(true);
            }

        }
        else
        {
            seg3VizBar.SetActive(false);
        }
        
    }

	// Use this for initialization
	void Start () {
         UpdateValues();
	}
	
	// Update is called once per frame
	void Update () {
        
        // This runs before the segment 2 test below, so a segment 1 value above its maximum still
        // counts as full once clamped.
        if (_seg1Current > seg1Max)
        {
            _seg1Current = seg1Max;

        }

        if (_seg1Current < 0)
        {
            _seg1Current = 0;
        }

        // Segment 2's value is discarded on every frame segment 1 is below its maximum, so any
        // value set for it earlier is lost.
        if (_seg1Current < seg1Max)
        {
            _seg2Current = 0;
        }
        else
        {
            if (_seg2Current > seg2Max)
            {
                _seg2Current = seg2Max;

            }

            if (_seg2Current < 0)
            {
                _seg2Current = 0;
            }
        }

        // Segment 3 is forced to zero until segment 2 is full, so segment 3 opens once segment 2
        // reaches its own maximum.
        if (_seg2Current < seg2Max) // if the current value of seg 2 is less than seg 2 max value then seg 3 will be nulled
        {
            _seg3Current = 0;
        }
        else
        {
            if (_seg3Current > seg3Max)
            {
                _seg3Current = seg3Max;

            }

            if (_seg3Current < 0)
            {
                _seg3Current = 0;
            }
        }

        UpdateValues();
	}
} // End of Script
