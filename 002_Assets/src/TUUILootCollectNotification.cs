/*
 * Configuration and state for the loot notification stack: durations for new and merged entries,
 * the pool of label tweens, line spacing and fade-out movement, the free-label queue, the running
 * entries and the next line index.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class TUUILootCollectNotification : MonoBehaviour
{
    public float NotificationDuration = 3;

    public float NotificationSecondaryDuration = 3;

    public TweenPosition Level1_Position_In;

    public TweenPosition[] Label_OutPositions;

    public TweenAlpha[] Label_Alphas;

    public int NotificationLevels = 3;

    public Vector3 labelSpacing = new Vector3(0, -40, 0);

    public Vector3 labelFadeoutMove = new Vector3(0, 40, 0);

    private Queue<TweenAlpha> freeLabels = new Queue<TweenAlpha>();

    private List<ExpNotificationStruct> runningLabels = new List<ExpNotificationStruct>();

    private int lowestLabelLine;
}
