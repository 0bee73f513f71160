/*
 * Runs the merge shelf. It keeps every active slot in either an open or a closed list, drops boxes
 * and mergers into random open slots, and writes each slot's contents to player prefs as a short
 * token such as "NORMAL_3". On start it rebuilds those contents from the same tokens. Start wires
 * the event subscriptions and then calls UpdateShelves, LoadShelves and UpdateSurpriseGiftRange.
 * Box spawns, merger spawns and merges all end in SaveShelves. AddOpenSlot and AddCloseSlot update
 * the two lists one slot at a time, while UpdateShelves rebuilds both from scratch. Surprise boxes
 * draw from an index range that is recomputed when a merger is unlocked or the better box upgrade
 * fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MyBox;

/// <summary>
/// Static access goes through Instance; the spawn methods return false and show ShelfFullPanel when
/// no open slot remains.
/// </summary>
public class ShelfController : MonoBehaviour
{
    #region Serialize Fields
    [Separator("Ranges for special boxes")]
    /// <summary>
    /// Control the chance of surpriseGift appear while boxes spawning.
    /// </summary>
    [SerializeField] int surpriseGiftRollChance;

    /// <summary>
    /// Width of the free gift index window: SpawnFreeGift subtracts it from the upper index to get
    /// the lower one.
    /// </summary>
    [SerializeField] int freeGiftMinRangeFromMax;

    /// <summary>
    /// How far below MyPlayerPrefs.HighestMergerLevel the free gift upper index sits.
    /// </summary>
    [SerializeField] int freeGiftMaxRange;

    /// <summary>
    /// Each interval event from this object spawns a normal box at level BetterBoxUpgradeCount + 1.
    /// </summary>
    [SerializeField] IdleBox idleBox;

    /// <summary>
    /// Its upgrade event lifts matching mergers and boxes in closed slots by one level.
    /// </summary>
    [SerializeField] BetterBoxUpgrade betterBoxUpgrade;
    
    [Separator("Audio")]
    [SerializeField] AudioSource audioSource;
    [SerializeField] AudioClip mergeClip;
    #endregion
    #region Events & Handlers
    /// <summary>
    /// The first instance to wake keeps this slot; later instances don't replace it but still
    /// subscribe their own handlers in Awake.
    /// </summary>
    public static ShelfController Instance { get; private set; } = null;
    /// <summary>
    /// Both bounds are indices into mergers and feed Random.Range(int, int), whose upper bound is
    /// exclusive, so index surpriseGiftMaxRange itself is never drawn.
    /// </summary>
    int surpriseGiftMinRange;
    int surpriseGiftMaxRange;
    /// <summary>
    /// Raised with the count of open slots each time AddOpenSlot or AddCloseSlot runs.
    /// </summary>
    EventHandler<OnSlotStateChangedArgs> OnSlotStateChanged;
    EventHandler<OnBoxSpawnedArgs> OnBoxSpawned;
    /// <summary>
    /// Handed to every box this class initialises and also invoked directly by SpawnMerger.
    /// </summary>
    EventHandler<OnMergedArgs> OnMergerSpawnedHandlers;
    #endregion
    #region Private variables
    MergerDatabase mergerDb;
    Merger[] mergers;
    MergerPool mergerPool;
    MergerBoxPool mergerBoxPool;
    /// <summary>
    /// Callers check HasEmptySlot first, because an empty openSlots list makes the indexer throw.
    /// </summary>
    ShelfSlotBehavior RandomOpenSlot => openSlots[UnityEngine.Random.Range(0, openSlots.Count)];
    bool HasEmptySlot => openSlots.Count > 0;
    #endregion
    #region Serializable variables
    [Separator("Other references")]
    [SerializeField] List<ShelfBehavior> shelfs = new List<ShelfBehavior>();
    /// <summary>
    /// Position i in this list is the player prefs key i + 1 used by SaveShelves and LoadShelves,
    /// so reordering the list shifts saved contents to other slots.
    /// </summary>
    [SerializeField] List<ShelfSlotBehavior> shelfSlots = new List<ShelfSlotBehavior>();
    /// <summary>
    /// Closed slots are occupied active slots; only these are scanned by AutoMerge, the highlight
    /// methods and the upgrade handler.
    /// </summary>
    List<ShelfSlotBehavior> closeSlots = new List<ShelfSlotBehavior>(42);
    List<ShelfSlotBehavior> openSlots = new List<ShelfSlotBehavior>(42);
    #endregion
    #region Pre-defined Event Args
    /// <summary>
    /// Single args objects are reused and overwritten on every raise, so a handler must copy any
    /// value it wants to keep.
    /// </summary>
    OnSlotStateChangedArgs onSlotStateChangedArgs = new OnSlotStateChangedArgs();
    OnBoxSpawnedArgs onBoxSpawnedArgs = new OnBoxSpawnedArgs();
    #endregion
    #region Save-generating variables
    /// <summary>
    /// Caches each token string per merger level, so a given token is built only once no matter how
    /// often the shelves are saved.
    /// </summary>
    Dictionary<int, string> normalBoxSaveData = new Dictionary<int, string>() ;
    Dictionary<int, string> freeGiftSaveData = new Dictionary<int, string>() ;
    Dictionary<int, string> surpriseGiftSaveData = new Dictionary<int, string>() ;
    Dictionary<int, string> mergerSaveData = new Dictionary<int, string>();
    #endregion
    void Awake()
    {
        if(Instance == null)      
        {
            Instance = this;
        }
        // These subscriptions make every box spawn and every merger spawn save the whole shelf.
        OnBoxSpawned += OnBoxSpawn_Handler;
        OnMergerSpawnedHandlers += OnMergerSpawned_Handler;
    }
    void Start()
    {
        JsonDatabase<Merger> db = JsonDatabase<Merger>.Instance;
        // Throws InvalidCastException if the shared Merger database isn't a MergerDatabase.
        mergerDb = (MergerDatabase)db;
        // The rest of the class reads this array as mergers[level - 1], so index n - 1 is treated
        // as level n.
        mergers = db.datas;
        mergerPool = MergerPool.Instance;
        mergerBoxPool = MergerBoxPool.Instance;
        
        PlayerLevel.OnValueChanged += PlayerLevel_OnValueChanged_Handler;
        ShelfSlotBehavior.Subscribe_OnMerged(ShelfSlot_OnMerged_Handler);
        betterBoxUpgrade.Subscribe_OnUpgraded(BetterBox_OnUpgraded_Handler);
        idleBox.Subscribe_OnIntervalReached(IdleBox_OnIntervalReached_Handler);
        CheckOnNewMergerAppear.Subscribe_OnNewMergerUnlocked(OnNewMergerUnlocked_Handler);

        //Setup shelves
        UpdateShelves();
        // Runs after UpdateShelves has refreshed each shelf and slot, and rebuilds slot contents
        // from player prefs.
        LoadShelves();
        UpdateSurpriseGiftRange();
    }
    #region Save data Generator
    /// <summary>
    /// Builds the prefix, an underscore and the level, which LoadShelves splits apart again; for
    /// example Free with level 4 gives "FREE_4". Every type not matched below, including the
    /// BoxType.None passed for standing mergers, falls through to the "MERGER_" token.
    /// </summary>
    string GetSaveDataString(BoxType boxType, int mergerLevel){
        switch (boxType)
        {
            case BoxType.Normal:
                if(normalBoxSaveData.ContainsKey(mergerLevel)){
                    return normalBoxSaveData[mergerLevel];
                } else {
                    string result = "NORMAL_" + mergerLevel;
                    normalBoxSaveData.Add(mergerLevel, result);
                    return result;
                }
            case BoxType.Free:
                if(freeGiftSaveData.ContainsKey(mergerLevel)){
                    return freeGiftSaveData[mergerLevel];
                } else {
                    string result = "FREE_" + mergerLevel;
                    freeGiftSaveData.Add(mergerLevel, result);
                    return result;
                }
            case BoxType.Surprise:
                if(surpriseGiftSaveData.ContainsKey(mergerLevel)){
                    return surpriseGiftSaveData[mergerLevel];
                } else {
                    string result = "SURPRISE_" + mergerLevel;
                    surpriseGiftSaveData.Add(mergerLevel, result);
                    return result;
                }
        }
        if(mergerSaveData.ContainsKey(mergerLevel)){
            return mergerSaveData[mergerLevel];
        }
        {
            string result = "MERGER_" + mergerLevel;
            mergerSaveData.Add(mergerLevel, result);
            return result;
        }
    }
    #endregion
    #region Range for spawning Surprise gift
    /// <summary>
    /// Sets the index window for surprise boxes from the highest unlocked merger and from the
    /// number of better box upgrades.
    /// </summary>
    void UpdateSurpriseGiftRange(){
        Merger topUnlockedMerger = mergerDb.GetMergerByUnlockedLevel(MyPlayerPrefs.HighestMergerLevel);
        if(topUnlockedMerger != null){
            surpriseGiftMaxRange = topUnlockedMerger.level;//declare max range
            Merger lowerMergerFromMax = mergerDb.GetMergerByUnlockedLevel(surpriseGiftMaxRange);
            if(lowerMergerFromMax != null){
                // For example, if the second lookup returns level 4, the lower index becomes 3;
                // the Math.Max call keeps it at 1 or more.
                surpriseGiftMinRange = Math.Max(1, lowerMergerFromMax.level - 1);
            } else {
                surpriseGiftMinRange = 0;
            }
        } else {
            surpriseGiftMinRange = 0;
            surpriseGiftMaxRange = 0;
        }
        // Normal boxes spawn at level BetterBoxUpgradeCount + 1, which is index
        // BetterBoxUpgradeCount. This limit is one index higher, so a surprise box is never below
        // the next level up. For example, with 2 upgrades normal boxes are level 3 and surprise
        // indices start at 3, which is level 4.
        int higherLimit = MyPlayerPrefs.BetterBoxUpgradeCount + 2 - 1;
        surpriseGiftMinRange = Math.Max(surpriseGiftMinRange, higherLimit);
        surpriseGiftMaxRange = Math.Max(surpriseGiftMaxRange, higherLimit);
    }
    #endregion
    #region Save & Load
    /// <summary>
    /// Writes one token per active slot under key i + 1; inactive slots are skipped and keep
    /// whatever was stored before.
    /// </summary>
    void SaveShelves()
    {
        for (int i = 0 ;i < shelfSlots.Count ;i++)
        {
            if (shelfSlots[i].gameObject.activeSelf)
            {
                if (!shelfSlots[i].occupied)
                {
                    MyPlayerPrefs.SaveSlotData(i+1, "EMPTY");
                    continue;
                }
                // A standing merger is checked before a box, so a slot holding both is saved as a
                // merger.
                if(shelfSlots[i].currentMergerObj != null)
                {
                    MyPlayerPrefs.SaveSlotData(i+1, GetSaveDataString(BoxType.None, shelfSlots[i].currentMergerObj.GetComponent<MergerBehavior>().merger.level));
                    continue;
                }
                // An occupied slot with neither a merger nor a box of the three listed types
                // writes nothing, so its key keeps its previous token.
                if(shelfSlots[i].currentMergerBox != null)
                {
                    switch (shelfSlots[i].currentMergerBox.type)
                    {
                        case BoxType.Normal:
                            MyPlayerPrefs.SaveSlotData(i+1, GetSaveDataString(BoxType.Normal, shelfSlots[i].currentMergerBox.GetBoxMerger().merger.level));
                            break;
                        case BoxType.Free:
                            MyPlayerPrefs.SaveSlotData(i+1, GetSaveDataString(BoxType.Free, shelfSlots[i].currentMergerBox.GetBoxMerger().merger.level));
                            break;
                        case BoxType.Surprise:
                            MyPlayerPrefs.SaveSlotData(i+1, GetSaveDataString(BoxType.Surprise, shelfSlots[i].currentMergerBox.GetBoxMerger().merger.level));
                            break;
                    }
                }
            }
        }
    }
    #endregion
    #region MergerBox spawning & utilities
    /// <summary>
    /// The merger is taken from the pool and set up first, because the box is initialised around
    /// it. The box receives the current value of OnMergerSpawnedHandlers, and since delegates are
    /// immutable, handlers added later are not part of that box's copy.
    /// </summary>
    void SpawnBoxOnSlot(ShelfSlotBehavior slot, BoxType boxType, Merger mergerInBox){
        MergerBehavior merger = mergerPool.Use();
        merger.Setup(mergerInBox);

        MergerBoxBehaviour box = mergerBoxPool.Use();
        box.Initialise(boxType, slot, merger, OnMergerSpawnedHandlers);

        slot.SpawnBox(box);
    }
    void SpawnMergerOnSlot(ShelfSlotBehavior slot, Merger merger){
        MergerBehavior mergerBehavior = mergerPool.Use();
        mergerBehavior.Setup(merger);

        slot.SpawnMerger(mergerBehavior.gameObject);
    }
    /// <summary>
    /// Through the subscription made in Awake, this also saves the shelves.
    /// </summary>
    void Invoke_OnBoxSpawn(ShelfSlotBehavior spawnedSlot){
        onBoxSpawnedArgs.spawnedSlot = spawnedSlot;
        OnBoxSpawned?.Invoke(this, onBoxSpawnedArgs);
    }
    #endregion

    #region Handlers
    void IdleBox_OnIntervalReached_Handler(object sender, EventArgs args){
        SpawnMergerBox(MyPlayerPrefs.BetterBoxUpgradeCount + 1);
    }
    /// <summary>
    /// newLevel is matched against merger levels, so with newLevel 3 every level 3 merger or boxed
    /// merger in a closed slot becomes level 4. Slots that are automating are left alone so their
    /// running merge is not disturbed.
    /// </summary>
    void BetterBox_OnUpgraded_Handler(object sender, Upgrade.OnUpgradedArgs args)
    {
        //Check the mergers in closeSlots, and upgrade them to new level if is in the same level with improved level
        for (int i = 0; i < closeSlots.Count; i++)
        {
            ShelfSlotBehavior slot = closeSlots[i];
            if(slot.automating)
                continue;
            {
                GameObject mergerObj = slot.currentMergerObj;
                if (mergerObj == null)
                {
                    //update box
                    MergerBoxBehaviour mergerBox = slot.currentMergerBox;
                    if(mergerBox == null)
                        continue;
                    MergerBehavior mergerBehaviour = mergerBox.GetBoxMerger();
                    if (mergerBehaviour.merger.level == args.newLevel)
                    {
                        // A boxed merger is replaced in place through Setup, while a standing
                        // merger below goes through the slot's own LevelUp.
                        mergerBehaviour.Setup(mergerDb.GetMergerByLevel(args.newLevel + 1));
                    }
                }
                else
                {
                    //update standing merger
                    MergerBehavior mergerBehaviour = mergerObj.GetComponent<MergerBehavior>();
                    if (mergerBehaviour.merger.level == args.newLevel)
                    {
                        slot.LevelUp(args.newLevel + 1);
                    }
                }
            }
        }
        // The lower surprise bound depends on BetterBoxUpgradeCount, so the range is recomputed
        // after upgrades.
        UpdateSurpriseGiftRange();
    }
    void PlayerLevel_OnValueChanged_Handler(int _valueChange){
        // Rebuilds the open and closed lists, since slot activity can differ after UpdateShelf
        // runs.
        UpdateShelves();
    }
    void ShelfSlot_OnMerged_Handler(object sender, OnMergedArgs args){
        audioSource.PlayOneShot(mergeClip);
        // Each merge saves every slot, not just the two involved.
        SaveShelves();
    }
    void OnBoxSpawn_Handler(object sender, EventArgs args){
        SaveShelves();
    }
    void OnMergerSpawned_Handler(object sender, OnMergedArgs args){
        SaveShelves();
    }
    void OnNewMergerUnlocked_Handler(object sender, OnNewMergerUnlockedArgs args){
        UpdateSurpriseGiftRange();
    }
    #endregion
    #region Public functions
    /// <summary>
    /// Look for all mergers in open slots with same level, then merge them to above level.
    /// </summary>
    public void AutoMerge()
    {
        // The search stops at the first matching pair, so one call merges at most one pair.
        bool done = false;
        ShelfSlotBehavior firstSlot = null;
        ShelfSlotBehavior secondSlot = null;
        // The count is read once, so the loop assumes closeSlots doesn't change while it scans.
        for (int i = 0, c = closeSlots.Count  ;i < c ;i++)
        {
            if(done)
                break;

            ShelfSlotBehavior outerSlot = closeSlots[i];
            // Slots being dragged (picking) or already merging (automating) are excluded from both
            // sides of the pair.
            if (outerSlot.currentMergerObj == null || outerSlot.automating || outerSlot.picking)
                continue;
            for (int j = 0; j < c; j++)
            {
                if (i == j)
                    continue;
                ShelfSlotBehavior innerSlot = closeSlots[j];
                if (innerSlot.currentMergerObj == null || innerSlot.picking || innerSlot.automating)
                    continue;
                MergerBehavior mergerBehaviour1 = outerSlot.currentMergerObj.GetComponent<MergerBehavior>();
                MergerBehavior mergerBehaviour2 = innerSlot.currentMergerObj.GetComponent<MergerBehavior>();
                // Mergers at the database's top level are never paired, because no level exists
                // above them.
                if (mergerBehaviour1.merger.level < mergerDb.GetMaxLevel() && mergerBehaviour1.merger.level == mergerBehaviour2.merger.level)
                {
                    firstSlot = outerSlot;
                    secondSlot = innerSlot;
                    done = true;
                    break;
                }
            }
        }
        if(firstSlot != null && secondSlot != null)
        {
            var delay = .5f;
            // The level is read from secondSlot before AutoMerging starts, and the first slot
            // levels up after 0.5 seconds while the second merger moves toward it.
            firstSlot.DelayLevelUp(secondSlot.currentMergerObj.GetComponent<MergerBehavior>().merger.level + 1, delay);
            secondSlot.AutoMerging(secondSlot, secondSlot.currentMergerObj, firstSlot.transform.position);
        }
    }
    /// <summary>
    /// Refreshes every shelf and slot, then sorts each active slot into openSlots or closedSlots by
    /// its occupied flag. Inactive slots end up in neither list, so they can never be spawned into
    /// or scanned. This method doesn't raise OnSlotStateChanged.
    /// </summary>
    public void UpdateShelves(ShelfSlotBehavior _unlockedSlot = null){
        //refresh shelfs
        for ( int i = 0 ; i < shelfs.Count ; i++){
            shelfs[i].UpdateShelf();
        }
        for ( int i = 0; i < shelfSlots.Count; i++)
        {
            shelfSlots[i].UpdateShelf();
        }
        //refresh slots
        openSlots.Clear();
        closeSlots.Clear();
        for ( int i = 0; i < shelfSlots.Count; i++)
        {
            if (shelfSlots[i].gameObject.activeSelf)
            {
                if (!shelfSlots[i].occupied)
                {
                    openSlots.Add(shelfSlots[i]);
                }
                else
                {
                    closeSlots.Add(shelfSlots[i]);
                }
            }
        }
    }
    public void LoadShelves(){
        char[] separator = new char[]{'_'};
        for (int i = 0; i < shelfSlots.Count; i++)
        {
            if (shelfSlots[i].gameObject.activeSelf){
                // The stored token is split on the underscore; for example "SURPRISE_5" gives
                // prefix "SURPRISE" and level 5, which loads mergers[4].
                string[] data = MyPlayerPrefs.LoadSlotData(i+1).Split(separator, StringSplitOptions.RemoveEmptyEntries);
                // A token with an unrecognised prefix matches none of the branches below and
                // leaves the slot as it is.
                if( data[0] == "EMPTY" )
                {
                    continue;
                }
                if( data[0] == "MERGER")
                {
                    int mergerLevel = int.Parse(data[1]);
                    Merger merger = mergers[mergerLevel-1];
                    MergerBehavior mergerBehavior = mergerPool.Use();
                    mergerBehavior.Setup(merger);
                    shelfSlots[i].SpawnMerger(mergerBehavior.gameObject);
                    continue;
                }
                // The three box branches differ only in the BoxType passed to Initialise, and they
                // mirror SpawnBoxOnSlot without raising OnBoxSpawned, so loading doesn't trigger a
                // save.
                if(data[0] == "NORMAL")
                {
                    int mergerLevel = int.Parse(data[1]);
                    Merger merger = mergers[mergerLevel-1];

                    MergerBehavior mergerBehavior = mergerPool.Use();
                    mergerBehavior.Setup(merger);

                    MergerBoxBehaviour mergerBoxBehaviour = mergerBoxPool.Use();
                    mergerBoxBehaviour.Initialise(BoxType.Normal, shelfSlots[i], mergerBehavior, OnMergerSpawnedHandlers);

                    shelfSlots[i].SpawnBox(mergerBoxBehaviour);
                    continue;
                }
                if(data[0] == "FREE")
                {
                    int mergerLevel = int.Parse(data[1]);
                    Merger merger = mergers[mergerLevel-1];

                    MergerBehavior mergerBehavior = mergerPool.Use();
                    mergerBehavior.Setup(merger);

                    MergerBoxBehaviour mergerBoxBehaviour = mergerBoxPool.Use();
                    mergerBoxBehaviour.Initialise(BoxType.Free, shelfSlots[i], mergerBehavior, OnMergerSpawnedHandlers);

                    shelfSlots[i].SpawnBox(mergerBoxBehaviour);
                    continue;
                }
                if(data[0] == "SURPRISE")
                {
                    int mergerLevel = int.Parse(data[1]);
                    Merger merger = mergers[mergerLevel-1];

                    MergerBehavior mergerBehavior = mergerPool.Use();
                    mergerBehavior.Setup(merger);

                    MergerBoxBehaviour mergerBoxBehaviour = mergerBoxPool.Use();
                    mergerBoxBehaviour.Initialise(BoxType.Surprise, shelfSlots[i], mergerBehavior, OnMergerSpawnedHandlers);

                    shelfSlots[i].SpawnBox(mergerBoxBehaviour);
                    continue;
                }
            }
        }
    }
    /// <summary>
    /// Return false if the shelf is already full, or has not been unlocked.
    /// </summary>
    public bool SpawnMergerBox(int _levelOfMerger, bool surpriseRoll = true){
        // Picks the slot first, then rolls for a surprise box only when surpriseRoll is true.
        if(HasEmptySlot){
            ShelfSlotBehavior slot = RandomOpenSlot;

            //Roll spawn
            bool rolledSurprise = surpriseRoll ? surpriseGiftRollChance > UnityEngine.Random.Range(0, 100) : false;
            // Random.Range(int, int) returns its minimum when both bounds are equal, so a
            // collapsed range always gives that one index.
            Merger merger = rolledSurprise ? 
                mergers[UnityEngine.Random.Range(surpriseGiftMinRange, surpriseGiftMaxRange)] 
                : mergers[_levelOfMerger - 1];

            SpawnBoxOnSlot(slot, rolledSurprise ? BoxType.Surprise : BoxType.Normal, merger);
            Invoke_OnBoxSpawn(slot);
            return true;
        }
        // The only path that returns false, reached when no active slot is open.
        ShelfFullPanel.Instance.Show();
        return false;
    }
    /// <summary>
    /// Spawns a standing merger rather than a box.
    /// </summary>
    public bool SpawnMerger(int _levelOfMerger){
        if(HasEmptySlot){
            ShelfSlotBehavior slot = RandomOpenSlot;
            Merger merger = mergers[_levelOfMerger - 1];
            SpawnMergerOnSlot(slot, merger);
            // Raising this event reports the merger's GoldPerSecond as the CPS change and, through
            // the Awake subscription, saves the shelves.
            OnMergerSpawnedHandlers?.Invoke(this, new OnMergedArgs()
            {
                CPSValueChange = merger.GoldPerSecond,
                fromSpecialBox = false,
                resultMerger = merger,
            });

            return true;
        }
        ShelfFullPanel.Instance.Show();
        return false;
    }
    /// <summary>
    /// Return false if the shelf is already full, or has not been unlocked.
    /// </summary>
    public bool SpawnFreeGift(){
        if(HasEmptySlot){
            ShelfSlotBehavior slot = RandomOpenSlot;
            // Index 1 is the floor for both bounds, so a free gift is never level 1. For example,
            // HighestMergerLevel 10, freeGiftMaxRange 2 and freeGiftMinRangeFromMax 3 give indices
            // 5 to 7, which are levels 6 to 8.
            int lowLimit = 2 - 1;
            int itemUpperLimit = MyPlayerPrefs.HighestMergerLevel - freeGiftMaxRange;
            int itemLowerLimit = itemUpperLimit - freeGiftMinRangeFromMax;
            itemUpperLimit = Math.Max(lowLimit, itemUpperLimit);
            itemLowerLimit = Math.Max(lowLimit, itemLowerLimit);
            // If both bounds are clamped to 1, Random.Range returns 1 every time.
            Merger merger = mergers[UnityEngine.Random.Range(itemLowerLimit, itemUpperLimit)];

            SpawnBoxOnSlot(slot, BoxType.Free, merger);
            Invoke_OnBoxSpawn(slot);
            return true;
        }
        ShelfFullPanel.Instance.Show();
        return false;
    }
    /// <summary>
    /// Moves a slot into the open list even if called twice, because of the Contains checks, and
    /// always reports the new open count.
    /// </summary>
    public void AddOpenSlot(ShelfSlotBehavior _slot){
        if(closeSlots.Contains(_slot))
        {
            closeSlots.Remove(_slot);
        }
        if(!openSlots.Contains(_slot))
        {
            openSlots.Add(_slot);
        }
        onSlotStateChangedArgs.slotLeft = openSlots.Count;
        OnSlotStateChanged?.Invoke(this, onSlotStateChangedArgs);
    }
    /// <summary>
    /// This is the mirror of AddOpenSlot: the slot leaves the open list, joins the closed list
    /// once, and the open count is reported again.
    /// </summary>
    public void AddCloseSlot(ShelfSlotBehavior _slot){
        if(openSlots.Contains(_slot))
        {
            openSlots.Remove(_slot);
        }
        if(!closeSlots.Contains(_slot))
        {
            closeSlots.Add(_slot);
        }
        onSlotStateChangedArgs.slotLeft = openSlots.Count;
        OnSlotStateChanged?.Invoke(this, onSlotStateChangedArgs);
    }

    /// <summary>
    /// Highlight every merger in other slots with the same merger level.
    /// </summary>
    public void HighlightMerger(int _level, ShelfSlotBehavior _ownSlot)
    {
        // Only standing mergers in closed slots are checked; boxed mergers and the dragged
        // merger's own slot are skipped.
        for (int i = 0, c = closeSlots.Count; i < c; i++)
        {
            ShelfSlotBehavior slot = closeSlots[i];
            if (slot.currentMergerObj == null || slot == _ownSlot)
                continue;
            MergerBehavior mb = slot.currentMergerObj.GetComponent<MergerBehavior>();
            Merger merger = mb.merger;
            // Top-level mergers are not highlighted, matching the rule in AutoMerge that they
            // cannot merge further.
            if (merger.level == _level && merger.level < mergerDb.GetMaxLevel())
            {
                mb.Highlight(true);
            }
        }
    }
    public void StopHighlightMerger()
    { 
        // Clears highlights on every standing merger in a closed slot, including the one skipped
        // by HighlightMerger, since turning it off there has no effect.
        for (int i = 0, c = closeSlots.Count; i < c; i++)
        {
            ShelfSlotBehavior slot = closeSlots[i];
            if (slot.currentMergerObj == null)
                continue;
            slot.currentMergerObj.GetComponent<MergerBehavior>().Highlight(false);
        }
    }

    /// <summary>
    /// The old slot is opened before the new one is closed, so if the same slot is passed twice it
    /// ends up closed. Each call raises OnSlotStateChanged twice.
    /// </summary>
    public void ChangeSlot(ShelfSlotBehavior _oldSlot, ShelfSlotBehavior _newSlot){
        AddOpenSlot(_oldSlot);
        AddCloseSlot(_newSlot);
    }

    /// <summary>
    /// Takes effect on the next SpawnMergerBox roll, using the same 0 to 100 percentage scale.
    /// </summary>
    public void SetSurpriseRollChance(int chance){
        surpriseGiftRollChance = chance;
    }
    #endregion
    #region Subscribe/Unsubscribe OnMerge
    public void Subscribe_OnSlotChanged(EventHandler<OnSlotStateChangedArgs> Handler){
        OnSlotStateChanged += Handler;
    }
    /// <summary>
    /// Boxes that already exist keep the delegate they were given in Initialise, so a handler added
    /// here only hears from SpawnMerger and from boxes spawned afterwards.
    /// </summary>
    public void Subscribe_OnMergerSpawned(EventHandler<OnMergedArgs> Handler){
        OnMergerSpawnedHandlers += Handler;
    }
    public void Unsubscribe_OnMergerSpawned(EventHandler<OnMergedArgs> Handler){
        OnMergerSpawnedHandlers -= Handler;
    }
    public void Subscribe_OnBoxSpawn(EventHandler<OnBoxSpawnedArgs> Handler){
        OnBoxSpawned += Handler;
    }
    public void Unsubscribe_OnBoxSpawn(EventHandler<OnBoxSpawnedArgs> Handler){
        OnBoxSpawned -= Handler;
    }
    #endregion
}
