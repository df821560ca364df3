/*
 * Tween that counts an integer from from to to and writes each value into the first UILabel found
 * on the object or its children.
 */
using UnityEngine;

public class TUUITweenIntCounter : UITweener
{
    public int from;
    public int to = 100;

    Transform mTrans;

    UILabel m_Label;

    int m_counter;

    void Awake()
    {
        m_Label = this.GetComponentInChildren<UILabel>();
    }
    public int counter
    {
        get
        {
            return m_counter;
        }
        set
        {
            m_counter = value;
            if (m_Label != null)
                m_Label.text = m_counter.ToString();
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // Lerp clamps factor to 0..1 and FloorToInt rounds down: from 0 to 100 at factor 0.337
        // shows 33.
        counter = UnityEngine.Mathf.FloorToInt(UnityEngine.Mathf.Lerp(from, to, factor));
    }

    static public TUUITweenIntCounter Begin(GameObject go, float duration, int terget_value)
    {
        TUUITweenIntCounter comp = UITweener.Begin<TUUITweenIntCounter>(go, duration);
        // Starting from the current counter lets a new Begin continue from whatever the label
        // shows.
        comp.from = comp.counter;
        comp.to = terget_value;

        // Zero or negative duration jumps straight to the target and disables the tween.
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }

}
