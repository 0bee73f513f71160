/*
 * Loads achievements through the JSON database base, groups them by type and listens to each one,
 * keeping a list of ids whose reward waits to be claimed. Merges and newly unlocked merger levels
 * feed counts into every achievement of the matching type. Each change to the pending list is
 * broadcast with its length through a static event.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Events;

public class AchievementDatabase : JsonDatabase<Achievement>
{
    /// <summary>
    /// Capacity 7 matches the seven AchievementType values; each list keeps its achievements in
    /// data order.
    /// </summary>
    Dictionary<Achievement.AchievementType, List<Achievement>> achievementByType = new Dictionary<Achievement.AchievementType, List<Achievement>>(7);
    /// <summary>
    /// During a claim, the next tier's OnAchieved adds the id before OnRewardClaimed removes one
    /// copy, so an immediately claimable next tier keeps the id listed.
    /// </summary>
    List<string> achievementIdsWithPendingReward = new List<string>();
    /// <summary>
    /// Static so indicators can subscribe without a database reference; the one pendingCountArg is
    /// reused for every broadcast.
    /// </summary>
    static EventHandler<PendingRewardChangedArg> OnPendingRewardChanged;
    PendingRewardChangedArg pendingCountArg = new PendingRewardChangedArg();

    protected override void Awake()
    {
        base.Awake();
        ShelfSlotBehavior.Subscribe_OnMerged(ShelfSlot_OnMerged_Handler);
        CheckOnNewMergerAppear.Subscribe_OnNewMergerUnlocked(OnNewMergerUnlocked_Handler);
    }

    protected override void InitialiseAdditionalData(Achievement data)
    {
        if (achievementByType.ContainsKey(data.Type))
        {
            achievementByType[data.Type].Add(data);
        }
        else
        {
            List<Achievement> achievements = new List<Achievement>(1) { data };
            achievementByType.Add(data.Type, achievements);
        }

        // Initialise creates the shared event argument, so it has to precede any count change.
        data.Initialise();
        data.Subscribe_OnAchieved(OnAchieved_Handler);
        data.Subscribe_OnCountIncreased(OnCountIncreased_Handler);
        data.Subscribe_OnRewardClaimed(OnRewardClaimed_Handler);
    }

    protected override void CheckDataError(Achievement data)
    {
        
    }

    public override void LoadSaveData()
    {
        foreach (Achievement data in datas)
        {
            data.Load();

            // Pending means the current tier's count is met but not yet claimed.
            if(data.RewardIsPending)
            {
                achievementIdsWithPendingReward.Add(data.Id);
            }
        }

        Invoke_OnPendingRewardChanged();
    }

    void Invoke_OnPendingRewardChanged()
    {
        pendingCountArg.pendingCount = achievementIdsWithPendingReward.Count;
        OnPendingRewardChanged?.Invoke(this, pendingCountArg);
    }

    //***********************************
    //hanlder

    void OnAchieved_Handler(object sender, AchievementArg args)
    {
        // The Firebase log is skipped when no S_Firebase instance exists, but the pending list is
        // still updated.
        if(S_Firebase.Instance !=null)
        S_Firebase.Instance.LogAchievementUnlocked(args.achievementId);
        achievementIdsWithPendingReward.Add(args.achievementId);
        Invoke_OnPendingRewardChanged();
    }

    void OnCountIncreased_Handler(object sender, AchievementArg args)
    {
        
    }

    void OnRewardClaimed_Handler(object sender, AchievementArg args)
    {
        MyDebug.Log("[AchievementDatabase.cs] Achievement reward claimed : " + args.achievementId);
        achievementIdsWithPendingReward.Remove(args.achievementId);
        Invoke_OnPendingRewardChanged();
    }

    void ShelfSlot_OnMerged_Handler(object sender, OnMergedArgs args)
    {
        
        // Every merge counts one toward Merge; a merge whose result has level 39 also counts one
        // toward GetBag.
        if (args.resultMerger.level == 39)
        {
            IncreaseAchievementCount(Achievement.AchievementType.GetBag, 1);
        }
        IncreaseAchievementCount(Achievement.AchievementType.Merge, 1);
    }

    void OnNewMergerUnlocked_Handler(object sender, OnNewMergerUnlockedArgs args)
    {
        // The new merger's level becomes the ReachBagLevel count, and SetCount ignores it unless
        // it is higher.
        SetAchievementCount(Achievement.AchievementType.ReachBagLevel, args.newMerger.level);
    }

    //************************************
    //static
    
    public static void Subscribe_OnPendingRewardChanged(EventHandler<PendingRewardChangedArg> Handler)
    {
        OnPendingRewardChanged += Handler;
    }
    public static void Unsubscribe_OnPendingRewardChanged(EventHandler<PendingRewardChangedArg> Handler)
    {
        OnPendingRewardChanged -= Handler;
    }

    //********************************
    // access from other scripts

    public void IncreaseAchievementCount(Achievement.AchievementType type, int amount)
    {
        // The type must have at least one achievement in the data, since the dictionary indexer
        // throws for a missing key.
        int corresponedAchievementTypeCount = achievementByType[type].Count;

        for(int i = 0; i < corresponedAchievementTypeCount; i++)
        {
            achievementByType[type][i].IncreaseCount(amount);
        }
    }

    public void SetAchievementCount(Achievement.AchievementType type, int amount)
    {
        int count = achievementByType[type].Count;

        for (int i = 0; i < count; i++)
        {
            achievementByType[type][i].SetCount(amount);
        }
    }
}
