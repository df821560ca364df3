/*
 * Data for a tutorial section: its first and last sequence items, plus a relic count tied to a
 * tracked reward id.
 */
using System;
using UnityEngine;

public class TutorialSectionItem : TutorialActionComponent
{
    [Serializable]
    public class RelicReward
    {
        public WelreLia.TrackedReward trackedRewardId;
        public int relics;
    }

    public RelicReward reward;

    public TutorialSequenceItem firstItem;
    public TutorialSequenceItem lastItem;
}
