/*
 * Keeps a label no wider than maximumWidth. A label that is too wide is set to shrink its text
 * into that width, while a narrower one may resize freely; with CheckOnUpdate the test is repeated
 * whenever the text changes.
 */
using UnityEngine;

public class TUUILabelMaximumWidth : MonoBehaviour
{
    public UILabel labelComponent;
    public int maximumWidth;
    public bool CheckOnUpdate;

    private string m_PrevLabelString;

    void Start()
    {
        if (labelComponent.width > maximumWidth)
        {
            labelComponent.overflowMethod = UILabel.Overflow.ShrinkContent;
            labelComponent.width = maximumWidth;
        }
        else
        {
            labelComponent.overflowMethod = UILabel.Overflow.ResizeFreely;
        }
    }

    void Update()
    {
        if (CheckOnUpdate)
        {
            // Only the shrink branch records the text, so a narrower label keeps taking the else
            // branch every frame while its text differs from the last recorded one.
            if (labelComponent.width > maximumWidth && m_PrevLabelString != labelComponent.text)
            {
                labelComponent.overflowMethod = UILabel.Overflow.ShrinkContent;
                labelComponent.width = maximumWidth;
                m_PrevLabelString = labelComponent.text;
            }
            else if (m_PrevLabelString != labelComponent.text)
            {
                labelComponent.overflowMethod = UILabel.Overflow.ResizeFreely;
            }
        }
    }
}
