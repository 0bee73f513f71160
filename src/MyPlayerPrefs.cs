/*
 * Wraps Unity PlayerPrefs in typed static accessors for saved game state: money, money per second,
 * level and experience, merger slots, shop purchases, achievements, buffs, upgrades, tutorials and
 * settings. Each value lives under a fixed string key held in a private field. Some keys are
 * exposed so callers can pass them back into the generic getters and savers. Booleans are stored
 * as 1 or 0 and read as true for any nonzero int. Times are stored as DateTime.ToString() text and
 * read with DateTime.TryParse, so a placeholder string makes the parse fail and signals an unset
 * state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MyPlayerPrefs
{
    // PLAYER GENERAL STUFF
    private static string shopKey = "SHOP";
    
    // MERGERS
    private static string[] slotKey = new[] {"SLOT_0", "SLOT_1", "SLOT_2", "SLOT_3", "SLOT_4", "SLOT_5",
        "SLOT_6", "SLOT_7", "SLOT_8", "SLOT_9", "SLOT_10", "SLOT_11", "SLOT_12", "SLOT_13", "SLOT_14", "SLOT_15",
        "SLOT_16", "SLOT_17", "SLOT_18", "SLOT_19", "SLOT_20", "SLOT_21", "SLOT_22", "SLOT_23", "SLOT_24", "SLOT_25",
        "SLOT_26", "SLOT_27", "SLOT_28", "SLOT_29", "SLOT_30", "SLOT_31", "SLOT_32", "SLOT_33", "SLOT_34", "SLOT_35",
        "SLOT_36", "SLOT_37"};
    
    // PLAYER PROGRESSION
    private static string levelKey = "LEVEL";
    private static string experienceKey = "EXPERIENCE";
    
    // PLAYER INCOME MANAGEMENT
    private static string moneyValueKey = "MONEY_VALUE";
    /// <summary>
    /// Money is saved in two parts: a value under the value key and a number level under this key.
    /// PlayerMoneyManager rebuilds the amount as value times 1000 to the power of the level, so
    /// value 1.5 with level 2 restores 1,500,000.
    /// </summary>
    private static string moneyNumberLevelKey = "MONEY_ALPHABET_LVL";
    private static string moneyPerSecondValueKey = "MPS_VALUE";
    /// <summary>
    /// Money per second uses the same two-part scheme and is rebuilt the same way by
    /// PlayerMoneyPerSecondManager.
    /// </summary>
    private static string moneyPerSecondNumberLevelKey = "MPS_ALPHABET_LVL";
    
    // BOX UPGRADE STATES
    private static string fasterBoxUpgradeCountKey = "FASTER_BOX_UPGRADE";
    private static string betterBoxUpgradeCountKey = "BETTER_BOX_UPGRADE";
    
    // ACHIEVEMENT COUNT
    private static Dictionary<string, string> achievementAchievedCountKey = new Dictionary<string, string>()
    {
        {"ACH1", "ACHIEVEMENT_ACHIEVED_COUNT_ACH1"},
        {"ACH2", "ACHIEVEMENT_ACHIEVED_COUNT_ACH2"},
        {"ACH3", "ACHIEVEMENT_ACHIEVED_COUNT_ACH3"},
        {"ACH4", "ACHIEVEMENT_ACHIEVED_COUNT_ACH4"},
        {"ACH5", "ACHIEVEMENT_ACHIEVED_COUNT_ACH5"},
        {"ACH6", "ACHIEVEMENT_ACHIEVED_COUNT_ACH6"},
        {"ACH7", "ACHIEVEMENT_ACHIEVED_COUNT_ACH7"}
    };
    // RECEIVED REWARD COUNT
    private static Dictionary<string, string> achievementReceivedRewardKey = new Dictionary<string, string>()
    {
        {"ACH1", "ACHIEVEMENT_RECEIVED_REWARD_COUNT_ACH1"},
        {"ACH2", "ACHIEVEMENT_RECEIVED_REWARD_COUNT_ACH2"},
        {"ACH3", "ACHIEVEMENT_RECEIVED_REWARD_COUNT_ACH3"},
        {"ACH4", "ACHIEVEMENT_RECEIVED_REWARD_COUNT_ACH4"},
        {"ACH5", "ACHIEVEMENT_RECEIVED_REWARD_COUNT_ACH5"},
        {"ACH6", "ACHIEVEMENT_RECEIVED_REWARD_COUNT_ACH6"},
        {"ACH7", "ACHIEVEMENT_RECEIVED_REWARD_COUNT_ACH7"}
    };
    
    // BUFFS
    private static string autoMergeBuffEndTimeKey = "AUTO_MERGE_BUFF_END_TIME";
    private static string doubleGoldBuffEndTimeKey = "DOUBLE_GOLD_BUFF_END_TIME";
    private static string freeGiftAvailableTimeKey = "FREE_GIFT_AVAILABLE_TIME";

    // highest merger acquired
    private static string highestMergerKey = "HIGHEST_MERGER";
    
    
    // BGM and SFX stuff
    private static string bgmMutedKey = "BGM_MUTED";
    private static string sfxMutedKey = "SFX_MUTED";
    
    // default value for all buffs
    private static string buffEndTimeDefaultValue = "INACTIVE";
    /// <summary>
    /// This placeholder does not parse as a date. Writing it therefore makes
    /// GetFreeGiftAvailableTime return false, which is how the gift is marked available.
    /// </summary>
    private static string freeGiftAvailableTimeDefaultValue = "ACTIVE";

    /// <summary>
    /// This is only a prefix. Each merger gets its own key by appending its id, so id 7 reads and
    /// writes MERGER_UNLOCKED_7.
    /// </summary>
    private static string mergerLimitedEditionUnlockedKey = "MERGER_UNLOCKED_";
    private static string lastOfflineClaimTimeKey = "LAST_OFFLINE_CLAIM_TIME";
    private static string lastOfflineShutdownTimeKey = "LAST_OFFLINE_SHUTDOWN_TIME";
    
    // OTHERS
    private static string mergeTutorialDoneKey = "MERGE_TUTORIAL_DONE";
    private static string buyMergerTutorialDoneKey = "BUY_MERGER_TUTORIAL_DONE";
    private static string rackLimitedOnKey = "RACK_LIMITED_ON";
    private static string facebookLoginKey = "FACEBOOK_LOGGED_IN";
    
    /// <summary>
    /// Reads 0, and so false, when the key was never written.
    /// </summary>
    public static bool IsRackLimitedOn => PlayerPrefs.GetInt(rackLimitedOnKey, 0) != 0 ? true : false;
    /// <summary>
    /// This setter and the two tutorial setters below do not call PlayerPrefs.Save. Their writes
    /// are persisted at the next Save from any other setter here or when Unity writes prefs on
    /// quit.
    /// </summary>
    public static void SetRackLimitedOn(bool on)
    {
        PlayerPrefs.SetInt(rackLimitedOnKey, on ? 1 : 0);
    }
    
    public static bool IsMergeTutorialDone => PlayerPrefs.GetInt(mergeTutorialDoneKey, 0) != 0 ? true : false;
    public static void SetMergeTutorialDone(bool isDone)
    {
        PlayerPrefs.SetInt(mergeTutorialDoneKey, isDone ? 1 : 0);
    }
    
    public static bool IsBuyMergerTutorialDone => PlayerPrefs.GetInt(buyMergerTutorialDoneKey, 0) != 0 ? true : false;
    public static void SetBuyMergerTutorialDone(bool isDone)
    {
        PlayerPrefs.SetInt(buyMergerTutorialDoneKey, isDone ? 1 : 0);
    }

    /// <summary>
    /// Returns the raw stored text; callers parse it themselves.
    /// </summary>
    public static string LastOfflineShutdownTime => PlayerPrefs.GetString(lastOfflineShutdownTimeKey, "");
    /// <summary>
    /// Writes culture-formatted local time. The readers parse it with DateTime.TryParse under the
    /// current culture.
    /// </summary>
    public static void SaveLastShutdownClaimTime(DateTime dateTime)
    {
        PlayerPrefs.SetString(lastOfflineShutdownTimeKey, dateTime.ToString());
        PlayerPrefs.Save();
    }
    
    public static string LastOfflineClaimTime => PlayerPrefs.GetString(lastOfflineClaimTimeKey, "");
    public static void SaveLastOfflineClaimTime(DateTime dateTime)
    {
        PlayerPrefs.SetString(lastOfflineClaimTimeKey, dateTime.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Only ever writes 1; no method here clears an unlock.
    /// </summary>
    public static void SaveMergerLimitedEditionUnlocked(string mergerId)
    {
        PlayerPrefs.SetInt(mergerLimitedEditionUnlockedKey + mergerId, 1);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Returns false for any id that was never saved.
    /// </summary>
    public static bool GetMergerLimitedEditionUnlocked(string mergerId)
    {
        return PlayerPrefs.GetInt(mergerLimitedEditionUnlockedKey + mergerId, 0) != 0 ? true : false;
    }

    /// <summary>
    /// The mute flags are reached only through these exposed keys. Callers pass them to IsMuted and
    /// SetIsMuted.
    /// </summary>
    public static string IsBgmMutedKey => bgmMutedKey;
    public static string IsSfxMutedKey => sfxMutedKey;

    /// <summary>
    /// Works for any int-backed flag key and defaults to not muted.
    /// </summary>
    public static bool IsMuted(string playerPrefKey)
    {
        return PlayerPrefs.GetInt(playerPrefKey, 0) != 0 ? true : false;
    }

    public static void SetIsMuted(string playerPrefKey, bool muted)
    {
        PlayerPrefs.SetInt(playerPrefKey, muted ? 1 : 0);
        PlayerPrefs.Save();
    }
    
    // SAVE AND LOAD MONEY
    public static void SaveMoney(double _money)
    {
        // Both parts are written before the single Save, so they are flushed together.
        PlayerPrefs.SetString(moneyValueKey, _money.ToString_0GC(false));
        PlayerPrefs.SetInt(moneyNumberLevelKey, _money.NumberLevel());
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// A missing key parses as "0". Text that is not a number in the current culture makes
    /// double.Parse throw.
    /// </summary>
    public static double MoneyValue =>
        double.Parse(PlayerPrefs.GetString(moneyValueKey, "0"));
    
    /// <summary>
    /// Defaults to 0, so 1000 to the power 0 is 1 and the value is used unscaled.
    /// </summary>
    public static int MoneyNumberLevel =>
        PlayerPrefs.GetInt(moneyNumberLevelKey, 0);

    // SAVE AND LOAD MONEY PER SECOND
    public static void SaveMoneyPerSecond(double _moneyPerSecond)
    {
        PlayerPrefs.SetString(moneyPerSecondValueKey, _moneyPerSecond.ToString_0GC(false));
        PlayerPrefs.SetInt(moneyPerSecondNumberLevelKey, _moneyPerSecond.NumberLevel());
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Read the same way as MoneyValue, defaulting to "0".
    /// </summary>
    public static double MoneyPerSecondValue =>
        double.Parse(PlayerPrefs.GetString(moneyPerSecondValueKey, "0"));
    
    public static int MoneyPerSecondNumberLevel =>
        PlayerPrefs.GetInt(moneyPerSecondNumberLevelKey, 0);

    // SAVE AND LOAD BUFFS
    public static string BuffEndTimeDefaultValue => buffEndTimeDefaultValue;
    
    /// <summary>
    /// The buff keys are exposed so callers can pass them to GetBuffEndTime, SaveBuffEndTime and
    /// SaveBuffEndTimeAsInactive.
    /// </summary>
    public static string DoubleGoldBuffEndTimeKey => doubleGoldBuffEndTimeKey;
    public static string DoubleGoldBuffEndTime => PlayerPrefs.GetString(doubleGoldBuffEndTimeKey,
        buffEndTimeDefaultValue);
    public static string AutoMergeBuffEndTimeKey => autoMergeBuffEndTimeKey;
    public static string AutoMergeBuffEndTime => PlayerPrefs.GetString(autoMergeBuffEndTimeKey,
        buffEndTimeDefaultValue);
    /// <summary>
    /// Returns false with a default DateTime when no end time was saved or the buff was marked
    /// inactive, because the placeholder does not parse. It returns true only when a real time was
    /// stored.
    /// </summary>
    public static bool GetBuffEndTime(string buffEndTimePrefKey, out DateTime dateTime) =>
        DateTime.TryParse(PlayerPrefs.GetString(buffEndTimePrefKey, buffEndTimeDefaultValue), out dateTime);

    public static void SaveBuffEndTime(string buffEndTimePrefKey, DateTime dateTime)
    {
        PlayerPrefs.SetString(buffEndTimePrefKey, dateTime.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Overwrites the key with the placeholder instead of deleting it, so GetBuffEndTime reports
    /// false afterwards.
    /// </summary>
    public static void SaveBuffEndTimeAsInactive(string buffEndTimePrefKey)
    {
        PlayerPrefs.SetString(buffEndTimePrefKey, buffEndTimeDefaultValue);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns false before any save and after SaveFreeGiftAsAvailable. A true result carries the
    /// saved time.
    /// </summary>
    public static bool GetFreeGiftAvailableTime(out DateTime dateTime) =>
        DateTime.TryParse(PlayerPrefs.GetString(freeGiftAvailableTimeKey, freeGiftAvailableTimeDefaultValue),
            out dateTime);
    public static void SaveFreeGiftAvailableTime(DateTime dateTime)
    {
        PlayerPrefs.SetString(freeGiftAvailableTimeKey, dateTime.ToString());
        PlayerPrefs.Save();
    }

    public static void SaveFreeGiftAsAvailable()
    {
        PlayerPrefs.SetString(freeGiftAvailableTimeKey, freeGiftAvailableTimeDefaultValue);
        PlayerPrefs.Save();
    }
    
    // SAVE AND LOAD UPGRADE
    public static string FasterBoxUpgradeCountKey => fasterBoxUpgradeCountKey;
    public static string BetterBoxUpgradeCountKey => betterBoxUpgradeCountKey;
    
    public static int FasterBoxUpgradeCount => PlayerPrefs.GetInt(fasterBoxUpgradeCountKey, 0);
    public static int BetterBoxUpgradeCount => PlayerPrefs.GetInt(betterBoxUpgradeCountKey, 0);

    /// <summary>
    /// Generic counterpart of the two properties above; any unknown key reads 0.
    /// </summary>
    public static int GetBoxUpgradeCount(string upgradeKey) => PlayerPrefs.GetInt(upgradeKey, 0);

    public static void SaveBoxUpgraded(string upgradeKey, int count)
    {
        // Stores the absolute count passed in, not an increment.
        PlayerPrefs.SetInt(upgradeKey, count);
        PlayerPrefs.Save();
    }

    // SAVE AND LOAD EXPERIENCE
    public static int Experience => PlayerPrefs.GetInt(experienceKey, 0);

    public static void SaveExperience(int experience)
    {
        PlayerPrefs.SetInt(experienceKey, experience);
        PlayerPrefs.Save();
    }
    
    // SAVE AND LOAD LEVEL
    public static int Level => PlayerPrefs.GetInt(levelKey, 1);

    /// <summary>
    /// Level defaults to 1 when never saved, whereas experience defaults to 0.
    /// </summary>
    public static void SaveLevel(int level)
    {
        PlayerPrefs.SetInt(levelKey, level);
        PlayerPrefs.Save();
    }
    
    // SAVE AND LOAD ACHIEVEMENTS
    public static void SaveAchievementCount(string achievementId, int achievementCount)
    {
        // The key comes from a fixed dictionary, so any id other than ACH1 to ACH7 throws
        // KeyNotFoundException.
        PlayerPrefs.SetInt(achievementAchievedCountKey[achievementId], achievementCount);
        PlayerPrefs.Save();
    }

    public static int GetAchievementCount(string achievementId)
    {
        return PlayerPrefs.GetInt(achievementAchievedCountKey[achievementId], 0);
    }

    /// <summary>
    /// Uses the same fixed id set, ACH1 to ACH7, as the achieved counts.
    /// </summary>
    public static void SaveAchievementReceivedRewardCount(string achievementId, int achievementReceivedRewardCount)
    {
        PlayerPrefs.SetInt(achievementReceivedRewardKey[achievementId], achievementReceivedRewardCount);
        PlayerPrefs.Save();
    }

    public static int GetAchievementReceivedRewardCount(string achievementId)
    {
        return PlayerPrefs.GetInt(achievementReceivedRewardKey[achievementId], 0);
    }


    // SAVE AND LOAD SLOT DATA
    public static string LoadSlotData(int _slotId) => PlayerPrefs.GetString(slotKey[_slotId], "EMPTY");
    /// <summary>
    /// Slot ids 0 to 37 map to the 38 fixed keys, and any other index throws
    /// IndexOutOfRangeException. LoadSlotData returns "EMPTY" for a slot that was never saved.
    /// </summary>
    public static void SaveSlotData(int _slotId, string _slotData)
    {
        PlayerPrefs.SetString(slotKey[_slotId], _slotData);
        PlayerPrefs.Save();
    }

    // SAVE AND LOAD HIGHEST MERGER LEVEL
    public static int HighestMergerLevel => PlayerPrefs.GetInt(highestMergerKey, 1);
    /// <summary>
    /// The highest merger level reads 1 before anything is saved.
    /// </summary>
    public static void SaveHighestMerger(int _highestMergerLevel)
    {
        PlayerPrefs.SetInt(highestMergerKey, _highestMergerLevel);
        PlayerPrefs.Save();
    }

    // SAVE AND LOAD SHOP DATA
    public static int LoadShopData(int _level) => PlayerPrefs.GetInt(shopKey + "_" + _level, 0);
    /// <summary>
    /// Each level has its own key, built as SHOP_ plus the level, so level 4 uses SHOP_4. Levels
    /// that were never saved read 0.
    /// </summary>
    public static void SaveShopData(int _level, int _purchaseCount)
    {
        PlayerPrefs.SetInt(shopKey + "_" + _level, _purchaseCount);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Stores the int as given; the getter below treats any nonzero value as logged in.
    /// </summary>
    public static void SetFacebookLoggedIn(int _status)
    {
        PlayerPrefs.SetInt(facebookLoginKey, _status);
        PlayerPrefs.Save();
    }

    public static bool IsFacebookLoggedIn
    {
        get
        {
            return PlayerPrefs.GetInt(facebookLoginKey, 0) != 0 ? true : false;
        }
    }
}
