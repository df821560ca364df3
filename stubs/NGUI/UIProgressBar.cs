// Stand-in for the NGUI toolkit: UIProgressBar and the UISlider and UIScrollBar built on it. The
// value (0..1) is kept and each change fires onChange with
// UIProgressBar.current set while it runs.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    /// <summary>The bar whose change is being reported.</summary>
    public static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();
    public UIWidget foregroundWidget;

    [SerializeField] private float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            float val = Mathf.Clamp01(value);
            if (mValue == val) return;
            mValue = val;
            UIProgressBar previous = current;
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = previous;
            }
        }
    }
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
}
