/*
 * Shows up to three status labels in fixed slots, each with its own fade and slide-in and
 * slide-out tweens, while labelActive records which slots are taken.
 */
using UnityEngine;

public class TUUIHitmarkNegativeStatus : MonoBehaviour
{
    public TweenAlpha[] alphaTween = new TweenAlpha[3];
    public TweenPosition[] positionTweenOn = new TweenPosition[3];
    public TweenPosition[] positionTweenOff = new TweenPosition[3];

    public UILabel[] labels = new UILabel[3];
    bool[] labelActive = new bool[3];

    void Start()
    {
        for (int i = 0; i < 3; i++)
        {
            labelActive[i] = false;
        }
    }

    /// <summary>
    /// Uses the highest free slot first, 2 then 1 then 0; when all three are taken the string is
    /// dropped.
    /// </summary>
    public void AddHitmark(string hitmarkString)
    {
        bool added = false;
        for (int i = 2; i >= 0; i--)
        {
            if (!labelActive[i] && !added)
            {
                labels[i].text = hitmarkString;
                alphaTween[i].Play(true);
                positionTweenOn[i].Play(true);
                labelActive[i] = true;
                added = true;
            }
        }
    }

    /// <summary>
    /// Frees every slot whose text matches exactly and plays it out; the text itself is cleared
    /// only when the off tween calls RemoveHitmark.
    /// </summary>
    public void StartRemoveHitmark(string hitmarkString)
    {
        for (int i = 0; i < 3; i++)
        {
            if (labels[i].text == hitmarkString)
            {
                labelActive[i] = false;
                alphaTween[i].Play(false);
                positionTweenOff[i].Play(true);
                positionTweenOff[i].eventReceiver = this.gameObject;
                positionTweenOff[i].callWhenFinished = "RemoveHitmark";
            }
        }
    }

    /// <summary>
    /// Blanks every inactive slot, so one finished tween also clears any other freed slot.
    /// </summary>
    void RemoveHitmark()
    {
        for (int i = 0; i < 3; i++)
        {
            if (!labelActive[i])
            {
                labels[i].text = string.Empty;
            }
        }
    }
}
