using System;
using UnityEngine;

public class OnNewMergerUnlockedArgs : EventArgs
{
    public Merger newMerger;
}

public class CheckOnNewMergerAppear : MonoBehaviour
{
    private static event EventHandler<OnNewMergerUnlockedArgs> OnNewMergerUnlocked;
    private static OnNewMergerUnlockedArgs onNewMergerUnlockedArgs;

    private MergerDatabase mergerDb;

    private void Awake()
    {
        onNewMergerUnlockedArgs = new OnNewMergerUnlockedArgs();
        Subscribe_OnNewMergerUnlocked(OnNewMergerUnlocked_Handler);
    }

    private void Start()
    {
        mergerDb = (MergerDatabase)MergerDatabase.Instance;
        ShelfSlotBehavior.Subscribe_OnMerged(ShelfSlot_OnMerged_Handler);
    }

    private void OnDestroy()
    {
        Unsubscribe_OnNewMergerUnlocked(OnNewMergerUnlocked_Handler);
        ShelfSlotBehavior.Unsubscribe_OnMerged(ShelfSlot_OnMerged_Handler);
    }

    private void ShelfSlot_OnMerged_Handler(object sender, OnMergedArgs args)
    {
        if (args.resultMerger.level > MyPlayerPrefs.HighestMergerLevel)
        {
            // Invoke event to save merger level.
            onNewMergerUnlockedArgs.newMerger = args.resultMerger;
            OnNewMergerUnlocked?.Invoke(this, onNewMergerUnlockedArgs);
        }
    }

    private void OnNewMergerUnlocked_Handler(object sender, OnNewMergerUnlockedArgs args)
    {
        MyPlayerPrefs.SaveHighestMerger(args.newMerger.level);
    }

    /// <summary>
    /// Subscribe to the event raised when a merger of a new highest level appears.
    /// </summary>
    public static void Subscribe_OnNewMergerUnlocked(EventHandler<OnNewMergerUnlockedArgs> Handler)
    {
        OnNewMergerUnlocked += Handler;
    }

    /// <summary>
    /// Unsubscribe from the event raised when a merger of a new highest level appears.
    /// </summary>
    public static void Unsubscribe_OnNewMergerUnlocked(EventHandler<OnNewMergerUnlockedArgs> Handler)
    {
        OnNewMergerUnlocked -= Handler;
    }
}
