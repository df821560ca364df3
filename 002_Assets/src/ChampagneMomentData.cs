using System;
using UnityEngine;

[Serializable]
public class ChampagneMomentData : AwardData
{
    public enum NotificationType
    {
        Self, //self only - boil and tap
        Everyone, //everyone - cake and skull and crossbones repair to all
        SelfAndPlayerSaved, //cross wrench - repair
        SelfAndPlayerDominated, //fist - alone achievment
        SelfAndPlayerRevenged //crossed swords - sweet revenge
    }

    public enum NotificationLevel
    {
        Low,
        Medium,
        High
    }

    public TextID m_LocalisedNotificationTextID;
    public NotificationType m_NotificationType;
    public NotificationLevel m_NotificationLevel;
    public RewardType m_RewardType;
    public float m_RewardAmount = 1;
}
