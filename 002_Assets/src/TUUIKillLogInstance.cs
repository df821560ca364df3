/*
 * Controls one line of the kill feed. It fills in the dealer and receiver labels and the weapon
 * sprite, colours each label by comparing two factions, and animates the line down and out as its
 * slot number grows. The owning feed raises slot each time a newer line arrives. Update turns the
 * slot into a target height and alpha from two six-entry tables filled in Start. Movement and
 * fading go through the position and alpha tweens, and a fade to zero, from age or from reaching
 * the last slot, ends with the line destroying itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class TUUIKillLogInstance : MonoBehaviour
{
    public GameObject dealerObject;
    public GameObject receiverObject;
    public GameObject weaponObject;

    public TweenAlpha alphaTween;
    public TweenPosition positionTween;

    /// <summary>
    /// Raised by the owning feed; 0 to 5 index the position and alpha tables, and 6 or more fades
    /// the line out.
    /// </summary>
    public int slot;
    /// <summary>
    /// Seconds the line lives after Start before it fades out; see deleteTime.
    /// </summary>
    public int lifeTime;

    public Color allyColor;
    public Color enemyColor;
    public Color neutralColor;
    public Color allyOutlineColor;
    public Color enemyOutlineColor;
    public Color neutralOutlineColor;

    private UILabel dealerLabel;
    private UILabel receiverLabel;
    private UISprite weaponSprite;

    /// <summary>
    /// Matching factions give allyColor, AUTOBOT against DECEPTICON in either order gives
    /// enemyColor, and UNKNOWN or any other faction on either side gives neutralColor.
    /// </summary>
    private Color GetFactionColor(Faction dealerfaction, Faction receiverFaction)
    {
        if (dealerfaction == Faction.AUTOBOT)
        {
            if (receiverFaction == Faction.AUTOBOT)
            {
                return allyColor;
            }
            else if (receiverFaction == Faction.DECEPTICON)
            {
                return enemyColor;
            }
        }
        else if (dealerfaction == Faction.DECEPTICON)
        {
            if (receiverFaction == Faction.AUTOBOT)
            {
                return enemyColor;
            }
            else if (receiverFaction == Faction.DECEPTICON)
            {
                return allyColor;
            }
        }

        return neutralColor;
    }

    /// <summary>
    /// Same logic as GetFactionColor, so the fill and the outline of a label always agree on ally,
    /// enemy or neutral.
    /// </summary>
    private Color GetFactionOutlineColor(Faction dealerfaction, Faction receiverFaction)
    {
        if (dealerfaction == Faction.AUTOBOT)
        {
            if (receiverFaction == Faction.AUTOBOT)
            {
                return allyOutlineColor;
            }
            else if (receiverFaction == Faction.DECEPTICON)
            {
                return enemyOutlineColor;
            }
        }
        else if (dealerfaction == Faction.DECEPTICON)
        {
            if (receiverFaction == Faction.AUTOBOT)
            {
                return enemyOutlineColor;
            }
            else if (receiverFaction == Faction.DECEPTICON)
            {
                return allyOutlineColor;
            }
        }

        return neutralOutlineColor;
    }

    public void SetDealer(string newText)
    {
        // The label is looked up lazily because the feed calls these setters right after
        // instantiating the prefab, before Start has run.
        if (!dealerLabel)
        {
            dealerLabel = dealerObject.GetComponent<UILabel>();
        }

        dealerLabel.text = (newText);
    }

    public void SetDealerFaction(Faction dealerFactionPlayer, Faction dealerFactionReceiver)
    {
        if (!dealerLabel)
        {
            dealerLabel = dealerObject.GetComponent<UILabel>();
        }

        dealerLabel.color = GetFactionColor(dealerFactionPlayer, dealerFactionReceiver);
        dealerLabel.effectColor = GetFactionOutlineColor(dealerFactionPlayer, dealerFactionReceiver);
    }

    public void SetReceiver(string newText)
    {
        if (!receiverLabel)
        {
            receiverLabel = receiverObject.GetComponent<UILabel>();
        }

        receiverLabel.text = (newText);
    }

    public void SetReceiverFaction(Faction receiverFactionPlayer, Faction receiverFactionReceiver)
    {
        if (!receiverLabel)
        {
            receiverLabel = receiverObject.GetComponent<UILabel>();
        }

        receiverLabel.color = GetFactionColor(receiverFactionPlayer, receiverFactionReceiver);
        receiverLabel.effectColor = GetFactionOutlineColor(receiverFactionPlayer, receiverFactionReceiver);
    }

    public void SetWeapon(string spriteName)
    {
        if (!weaponSprite)
        {
            weaponSprite = weaponObject.GetComponent<UISprite>();
        }

        weaponSprite.spriteName = spriteName;
    }

    /// <summary>
    /// Indexed by slot: y steps from -30 down to -180 and alpha from 1.0 down to 0.0, both in six
    /// equal steps.
    /// </summary>
    List<float> slotPositions = new List<float>();
    List<float> slotAlphas = new List<float>();

    private float deleteTime;

    private void Start()
    {
        slotPositions.Add(-30.0f);
        slotPositions.Add(-60.0f);
        slotPositions.Add(-90.0f);
        slotPositions.Add(-120.0f);
        slotPositions.Add(-150.0f);
        slotPositions.Add(-180.0f);

        slotAlphas.Add(1.0f);
        slotAlphas.Add(0.8f);
        slotAlphas.Add(0.6f);
        slotAlphas.Add(0.4f);
        slotAlphas.Add(0.2f);
        slotAlphas.Add(0.0f);

        // Example: lifeTime 5 with Start at 10 s gives deleteTime 15 s.
        deleteTime = Time.time + lifeTime;
    }

    private void Update()
    {
        // Once expired the line only fades; the return skips slot handling so no move starts
        // alongside the fade.
        if (Time.time >= deleteTime)
        {
            SetAlpha(0);
            return;
        }

        // The tween's target is compared rather than its current position, so a move already under
        // way is not requested again.
        float currentYPosition = positionTween.to.y;

        // Example: when slot rises to 2 while the target is -60, -60 > -90 starts a tween from -60
        // to -90; after that the target equals -90 and the test stops firing. Lines only ever move
        // down.
        if (slot == 0 && currentYPosition > slotPositions[0])
        {
            SlotReposition(slotPositions[0]);
        }
        if (slot == 1 && currentYPosition > slotPositions[1])
        {
            SlotReposition(slotPositions[1]);
        }
        if (slot == 2 && currentYPosition > slotPositions[2])
        {
            SlotReposition(slotPositions[2]);
        }
        if (slot == 3 && currentYPosition > slotPositions[3])
        {
            SlotReposition(slotPositions[3]);
        }
        if (slot == 4 && currentYPosition > slotPositions[4])
        {
            SlotReposition(slotPositions[4]);
        }
        if (slot == 5 && currentYPosition > slotPositions[5])
        {
            SlotReposition(slotPositions[5]);
        }
        // Past the six table entries the line simply fades out and is destroyed.
        if (slot >= 6)
        {
            SetAlpha(0);
        }

        float currentAlpha = alphaTween.to;

        // Slot 0 has no check, so a new line keeps its full alpha; slot 5's alpha of 0 leads to
        // destruction through SetAlpha.
        if (slot == 1 && currentAlpha > slotAlphas[1])
        {
            SetAlpha(slotAlphas[1]);
        }
        if (slot == 2 && currentAlpha > slotAlphas[2])
        {
            SetAlpha(slotAlphas[2]);
        }
        if (slot == 3 && currentAlpha > slotAlphas[3])
        {
            SetAlpha(slotAlphas[3]);
        }
        if (slot == 4 && currentAlpha > slotAlphas[4])
        {
            SetAlpha(slotAlphas[4]);
        }
        if (slot == 5 && currentAlpha > slotAlphas[5])
        {
            SetAlpha(slotAlphas[5]);
        }
    }

    private void SetAlpha(float alphaValue)
    {
        // A running fade blocks a new one; Update asks again every frame, so the request is met
        // once the current tween ends.
        if (alphaTween.enabled)
        {
            return;
        }

        if (alphaValue <= 0)
        {
            // Only a fade to zero names AlphaComplete as the finish callback, so only such fades
            // destroy the line.
            alphaTween.callWhenFinished = "AlphaComplete";
        }

        // Starting from the previous target chains fades without a jump, as long as each earlier
        // fade ran to its end.
        alphaTween.from = alphaTween.to;
        alphaTween.to = alphaValue;
        alphaTween.ResetToBeginning();
        alphaTween.enabled = true;
    }

    private void SlotReposition(float pixels)
    {
        // Same guard as SetAlpha: a move in progress is left to finish and Update retries on a
        // later frame.
        if (positionTween.enabled)
        {
            return;
        }

        positionTween.from = new Vector2(0, positionTween.to.y);
        positionTween.to = new Vector2(0, pixels);
        positionTween.ResetToBeginning();
        positionTween.enabled = true;
    }

    private void AlphaComplete()
    {
        Destroy(gameObject);
    }
}
