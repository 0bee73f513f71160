/*
 * Describes each merger item and serves them from a JSON-backed database. JSON fills the ids,
 * levels, gold values, unlock levels and asset paths; InitialiseAdditionalData loads the sprites,
 * models and animator controller from Resources, and CheckDataError logs any that are null. Unlock
 * state is not held here: the properties read MyPlayerPrefs each time. Lookups scan the array in
 * order, so entries are expected sorted by level and by unlockLevel.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Merger
{
    public string id;
    public string name;
    public int level;

    public double gold;
    public double price;

    // For purchase item.
    public int unlockLevel;

    /// <summary>
    /// Each file path is a Resources path from JSON; the asset field beside it is loaded from that
    /// path.
    /// </summary>
    public string spriteFilePath;
    public Sprite sprite;

    public string limitedSpriteFilePath;
    public Sprite limitedSprite;

    public string silhouetteSpriteFilePath;
    public Sprite silhouetteSprite;

    public string modelFilePath;
    public GameObject model;

    public string limitedModelFilePath;
    public GameObject limitedModel;

    public string animatorControllerFilePath;
    public RuntimeAnimatorController animatorController;

    /// <summary>
    /// True once the saved highest merger level reaches this level.
    /// </summary>
    public bool NormalUnlocked { get { return level <= MyPlayerPrefs.HighestMergerLevel; } }
    /// <summary>
    /// The limited sprite only when the rack-limited setting is on and this merger's limited
    /// edition is unlocked; otherwise the normal sprite.
    /// </summary>
    public Sprite SpriteOnRack
    {
        get
        {
            if (!MyPlayerPrefs.IsRackLimitedOn) { return sprite; }

            if(!LimitedModelUnlocked) { return sprite; }

            return limitedSprite;
        }
    }

    /// <summary>
    /// Both variants show the silhouette while locked; the normal one unlocks by level, the limited
    /// one by a saved flag per id.
    /// </summary>
    public Sprite NormalSpriteByUnlockState
    {
        get
        {
            if(!NormalUnlocked) { return silhouetteSprite; }

            return sprite;
        }
    }

    public Sprite LimitedEditionSpriteByUnlockState
    {
        get
        {
            if (!LimitedModelUnlocked) { return silhouetteSprite; }

            return limitedSprite;
        }
    }

    /// <summary>
    /// Divisor for GoldPerSecond, fixed at 3, so 90 gold gives 30 per second.
    /// </summary>
    private float interval = 3f;

    /// <summary>
    /// Stored per id, so entries sharing an id share this flag.
    /// </summary>
    public bool LimitedModelUnlocked { get { return MyPlayerPrefs.GetMergerLimitedEditionUnlocked(id); } }

    public void UnlockLimitedModel(){ MyPlayerPrefs.SaveMergerLimitedEditionUnlocked(id); }

    public float Interval { get { return interval; } }

    public double GoldPerSecond
    {
        get
        {
            return gold / interval;
        }
    }
}

public class MergerDatabase : JsonDatabase<Merger>
{
    public override void LoadSaveData()
    {
    }

    /// <summary>
    /// Logs one coloured line per asset that is null, as id, message and path in blue, red and
    /// blue; loading carries on.
    /// </summary>
    protected override void CheckDataError(Merger data)
    {
        if (data.sprite == null)
        {
            List<string> strings = new List<string>();
            strings.Add(data.id);
            strings.Add(" sprite not found, file path : ");
            strings.Add(data.spriteFilePath);
            List<string> colours = new List<string>();
            colours.Add("blue");
            colours.Add("red");
            colours.Add("blue");
            MyDebug.Log(StringBuilderInstance.StringWithColor(strings, colours));
        }
        if (data.limitedSprite == null)
        {
            List<string> strings = new List<string>();
            strings.Add(data.id);
            strings.Add(" sprite not found, file path : ");
            strings.Add(data.limitedSpriteFilePath);
            List<string> colours = new List<string>();
            colours.Add("blue");
            colours.Add("red");
            colours.Add("blue");
            MyDebug.Log(StringBuilderInstance.StringWithColor(strings, colours));
        }
        if (data.silhouetteSprite == null)
        {
            List<string> strings = new List<string>();
            strings.Add(data.id);
            strings.Add(" sprite not found, file path : ");
            strings.Add(data.silhouetteSpriteFilePath);
            List<string> colours = new List<string>();
            colours.Add("blue");
            colours.Add("red");
            colours.Add("blue");
            MyDebug.Log(StringBuilderInstance.StringWithColor(strings, colours));
        }

        if (data.model == null)
        {
            List<string> strings = new List<string>();
            strings.Add(data.id);
            strings.Add(" model not found, file path : ");
            strings.Add(data.modelFilePath);
            List<string> colours = new List<string>();
            colours.Add("blue");
            colours.Add("red");
            colours.Add("blue");
            MyDebug.Log(StringBuilderInstance.StringWithColor(strings, colours));
        }
        if (data.limitedModel == null)
        {
            List<string> strings = new List<string>();
            strings.Add(data.id);
            strings.Add(" limited model not found, file path : ");
            strings.Add(data.limitedModelFilePath);
            List<string> colours = new List<string>();
            colours.Add("blue");
            colours.Add("red");
            colours.Add("blue");
            MyDebug.Log(StringBuilderInstance.StringWithColor(strings, colours));
        }
        if (data.animatorController == null)
        {
            List<string> strings = new List<string>();
            strings.Add(data.id);
            strings.Add(" runtime animator controller not found, file path : ");
            strings.Add(data.animatorControllerFilePath);
            List<string> colours = new List<string>();
            colours.Add("blue");
            colours.Add("red");
            colours.Add("blue");
            MyDebug.Log(StringBuilderInstance.StringWithColor(strings, colours));
        }
    }

    protected override void InitialiseAdditionalData(Merger data)
    {
        // Resources.Load returns null for a path with no asset, which CheckDataError reports.
        data.sprite = Resources.Load<Sprite>(data.spriteFilePath);
        data.limitedSprite = Resources.Load<Sprite>(data.limitedSpriteFilePath);
        data.silhouetteSprite = Resources.Load<Sprite>(data.silhouetteSpriteFilePath);
        data.model = Resources.Load<GameObject>(data.modelFilePath);
        data.limitedModel = Resources.Load<GameObject>(data.limitedModelFilePath);
        data.animatorController = Resources.Load<RuntimeAnimatorController>(data.animatorControllerFilePath);

        MyDebug.Log(data.name 
            + " G : " + data.gold.ToString_0GC(true) 
            + " G/s : " + data.GoldPerSecond.ToString_0GC(true));
    }

    /// <summary>
    /// Get the merger by its level.
    /// </summary>
    /// <param name="_level"></param>
    /// <returns></returns>
    public Merger GetMergerByLevel(int _level)
    {
        // A level above the entry count returns the last merger, treating levels as 1 to N;
        // otherwise an exact level match is searched, and no match logs a warning and returns
        // null.
        if (_level > datas.Length)
        {
            return datas[datas.Length - 1];
        }
        else
        {
            for (int i = 0; i < datas.Length; i++)
            {
                Merger data = datas[i];
                if (data.level == _level)
                {
                    return data;
                }
            }
        }
        MyDebug.LogWarning("[ItemDatabase.cs] Item with level " + _level + " not found.");
        return null;
    }

    /// <summary>
    /// Get the last merger whose purchase unlock level is reached.
    /// </summary>
    /// <param name="_unlockedLevel"></param>
    public Merger GetMergerByUnlockedLevel(int _unlockedLevel)
    {
        // Keeps the last entry whose unlockLevel is at most the argument and stops at the first
        // that exceeds it, so unlockLevel must rise through the array. Example: unlock levels 1,
        // 1, 3, 5 and argument 4 give the third entry. If the first entry already exceeds it, null
        // comes back without the warning.
        if (_unlockedLevel > datas.Length)
        {
            return datas[datas.Length - 1];
        }
        else
        {
            Merger correctData = null;
            for (int i = 0; i < datas.Length; i++)
            {
                Merger data = datas[i];
                if (data.unlockLevel <= _unlockedLevel)
                {
                    correctData = data;
                    continue;
                }
                else
                {
                    return correctData;
                }
            }
            if (correctData != null)
            {
                return correctData;
            }
        }
        MyDebug.LogWarning("[ItemDatabase.cs] Item with unlocked level " + _unlockedLevel + " not found.");
        return null;
    }

    /// <summary>
    /// Get the max level of merger in database.
    /// </summary>
    /// <returns></returns>
    public int GetMaxLevel()
    {
        // The entry count stands for the highest level, matching the level-above-count rule in the
        // lookups.
        return datas.Length;
    }

    /// <summary>
    /// Level of the last merger in array order whose unlockLevel is at most the argument, or -1 if
    /// the first already exceeds it or the array is empty. Example: levels 1, 2, 3 with unlock
    /// levels 1, 2, 4 and argument 3 give 2.
    /// </summary>
    public int GetHighestAvailableMergerLevelToPurchase(int highestMergerUnlocked)
    {
        Merger merger = null;
        int availableMergerLevel = -1;

        for (int i = 0; i < datas.Length; i++)
        {
            merger = datas[i];
            if (merger.unlockLevel > highestMergerUnlocked)
            {
                break;
            }
            else
            {
                availableMergerLevel = merger.level;
            }
        }
        return availableMergerLevel;
    }

    /// <summary>
    /// The unlockLevel of the first entry with this level, or -1 when none has it.
    /// </summary>
    public int GetMergerPurchaseUnlockLevel(int mergerLevel)
    {
        for (int i = 0; i < datas.Length; i++)
        {
            if (datas[i].level == mergerLevel)
            {
                return datas[i].unlockLevel;
            }
        }
        return -1;
    }

}
