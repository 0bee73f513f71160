/*
 * Event payloads: an achievement's id with the claimed tier's reward level, and a pending-reward
 * count.
 */
using System;
using UnityEngine;

public class AchievementArg : EventArgs
{
    public string achievementId;

    //for recieve reward
    public int rewardMergerLevel;
}

public class PendingRewardChangedArg : EventArgs
{
    public int pendingCount;
}
