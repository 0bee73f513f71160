/*
 * A serializable, tiered achievement: parallel arrays give each tier a name, a required count and
 * a reward merger level, and receivedRewardCount selects the current tier. Progress comes in
 * through IncreaseCount or SetCount, is saved to player prefs on every change, and raises
 * OnAchieved when the current tier's threshold is crossed. ReceiveReward advances a tier and
 * raises OnRewardClaimed plus the static PostRewardClaimed. Initialise must run before any count
 * change, because every event passes the one shared achievementArg.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

[Serializable]
public class Achievement
{
    public enum AchievementType
    {
        ReachLevel = default,
        TapIdleBox,
        BuyBag,
        OpenBox,
        Merge,
        ReachBagLevel,
        GetBag,
    }

    //***************************************************

    event EventHandler<AchievementArg> OnCountIncreased;
    event EventHandler<AchievementArg> OnAchieved;
    event EventHandler<AchievementArg> OnRewardClaimed;

    public AchievementType Type { get { return type; } }
    [SerializeField] AchievementType type;

    public string Id { get { return id; } }
    [SerializeField] string id = "";

    /// <summary>
    /// Tier names are indexed by receivedRewardCount; once every tier is claimed, the last name
    /// stays shown.
    /// </summary>
    public string Name
    {
        get
        {
            if (AllRewardClaimed)
                return name[name.Length-1];
            else
                return name[receivedRewardCount];
        }
    }
    [SerializeField] string[] name = new string[0];

    /// <summary>
    /// description is a format string whose {0} receives the current tier's requirement, e.g.
    /// "Merge {0} times" with requirements [10, 50] and one reward claimed gives "Merge 50 times".
    /// </summary>
    public string Description
    {
        get
        {
            if (AllRewardClaimed)
                return "COMPLETED";
            else
                return string.Format(description, RequiredCount);
        }
    }
    [SerializeField] string description = "";

    /// <summary>
    /// -1 marks that receivedRewardCount has run past the requirement array, and AllRewardClaimed
    /// tests for exactly that value.
    /// </summary>
    public int RequiredCount
    {
        get
        {
            if (receivedRewardCount < requiredCount.Length)
                return requiredCount[receivedRewardCount];
            else
                return -1;
        }
    }
    [SerializeField] int[] requiredCount = new int[0];


    public bool AllRewardClaimed { get { return RequiredCount == -1; } }
    public int AchievedCount { get { return achievedCount; } }
    int achievedCount;
    public int ReceivedRewardCount { get { return receivedRewardCount; } }
    int receivedRewardCount;

    public bool RewardIsPending
    {
        get
        {
            if (AllRewardClaimed)
                return false;
            else
                return achievedCount >= RequiredCount;
        }
    }

    #region UI Reward

    //return last if all rewarded
    public int LastRewardMergerLevel { get { return rewardMergersLevel[rewardMergersLevel.Length - 1]; } }
    public int CurrentRewardMergerLevel { get { return rewardMergersLevel[receivedRewardCount]; } }
    [SerializeField] int[] rewardMergersLevel = new int[0];



    #endregion


    static EventHandler PostRewardClaimed;
    AchievementArg achievementArg;

    /// <summary>
    /// True only for the increment that crosses the threshold: with a requirement of 10, going from
    /// 8 to 11 by 3 gives 8 &lt; 10 and 11 &gt;= 10, while the next step from 11 to 12 gives false.
    /// </summary>
    public bool IsAchievedDuringThisIncrement(int increment)
    {
        return (achievedCount - increment) < RequiredCount && achievedCount >= RequiredCount;
    }

    /// <summary>
    /// Restores progress and the claimed-tier count from player prefs by id, so each achievement
    /// needs its own id.
    /// </summary>
    public void Load()
    {
        achievedCount = MyPlayerPrefs.GetAchievementCount(id);
        receivedRewardCount = MyPlayerPrefs.GetAchievementReceivedRewardCount(id);
    }

    public void Initialise()
    {
        achievementArg = new AchievementArg();
        achievementArg.achievementId = id;
    }

    public void IncreaseCount(int amount)
    {
        achievedCount += amount;
        OnCountIncreased?.Invoke(this, achievementArg);
        MyPlayerPrefs.SaveAchievementCount(id, achievedCount);

        if (IsAchievedDuringThisIncrement(amount))
        {
            OnAchieved?.Invoke(this, achievementArg);
        }
    }
    public void SetCount(int amount)
    {
        // Counts only move up: a lower or equal amount is ignored, so repeated reports of the same
        // level save nothing and raise nothing.
        if(amount > achievedCount)
        {
            int previousAchievedCount = achievedCount;
            achievedCount = amount;
            OnCountIncreased?.Invoke(this, achievementArg);
            MyPlayerPrefs.SaveAchievementCount(id, achievedCount);

            //Check OnAchieved
            if (previousAchievedCount < RequiredCount && achievedCount >= RequiredCount)
            {
                OnAchieved?.Invoke(this, achievementArg);
            }
        }
    }

    public void ReceiveReward()
    {
        if(achievedCount >= RequiredCount)
        {
            // The reward level is read before receivedRewardCount advances, since
            // CurrentRewardMergerLevel indexes by that count.
            achievementArg.rewardMergerLevel = CurrentRewardMergerLevel;
            receivedRewardCount++;
            // If the count already meets the next tier, OnAchieved fires again before
            // OnRewardClaimed; with 60 merges and requirements [10, 50], claiming the first tier
            // leaves the second claimable at once.
            if (!AllRewardClaimed && achievedCount >= RequiredCount)
            {
                OnAchieved?.Invoke(this, achievementArg);
            }
            MyPlayerPrefs.SaveAchievementReceivedRewardCount(id, receivedRewardCount);
            //invoke events
            OnRewardClaimed?.Invoke(this, achievementArg);
            PostRewardClaimed?.Invoke(this, EventArgs.Empty);
        }
    }

    //*************************************************

    public void Subscribe_OnAchieved(EventHandler<AchievementArg> Handler)
    {
        OnAchieved += Handler;
    }
    public void Unsubscribe_OnAchieved(EventHandler<AchievementArg> Handler)
    {
        OnAchieved -= Handler;
    }

    public void Subscribe_OnCountIncreased(EventHandler<AchievementArg> Handler)
    {
        OnCountIncreased += Handler;
    }
    public void Unsubscribe_OnCountIncreased(EventHandler<AchievementArg> Handler)
    {
        OnCountIncreased -= Handler;
    }

    public void Subscribe_OnRewardClaimed(EventHandler<AchievementArg> Handler)
    {
        OnRewardClaimed += Handler;
    }
    public void Unsubscribe_OnRewardClaimed(EventHandler<AchievementArg> Handler)
    {
        OnRewardClaimed -= Handler;
    }

    //static
    public static void Subscribe_PostRewardClaimed(EventHandler Handler)
    {
        PostRewardClaimed += Handler;
    }
    public static void Unsubscribe_PostRewardClaimed(EventHandler Handler)
    {
        PostRewardClaimed -= Handler;
    }
}
