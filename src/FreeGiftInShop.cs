using MyBox;
using System;
using UnityEngine;

public class FreeGiftInShop : MonoBehaviour
{
    private EventHandler OnGiftBecomesAvailable;
    private EventHandler OnGiftClaimed;

    #region Cooldown Variables

    [Separator("The real cooldown of free gift.")]

    [SerializeField]
    private int cooldownHour;

    [SerializeField]
    private int cooldownMinute;

    [SerializeField]
    private int cooldownSecond;

    [Separator("This only applies at the first launch of the game.")]

    [SerializeField]
    private int initialCooldownHour;

    [SerializeField]
    private int initialCooldownMinute;

    [SerializeField]
    private int initialCooldownSecond;

    #endregion

    #region Cached Time Variables

    private DateTime availableTime;

    private bool available;

    #endregion

    #region Getter Properties

    public TimeSpan Cooldown { get { return new TimeSpan(cooldownHour, cooldownMinute, cooldownSecond); } }

    public TimeSpan InitialCooldown { get { return new TimeSpan(initialCooldownHour, initialCooldownMinute, initialCooldownSecond); } }

    public bool IsAvailable { get { return available; } }

    public DateTime AvailableTime { get { return availableTime; } }

    #endregion

    #region Awake and Start

    private void Awake()
    {
        // While the merge tutorial is not done, ALWAYS save a time for a small initial cooldown.
        if (MyPlayerPrefs.IsMergeTutorialDone == false)
        {
            MyPlayerPrefs.SaveFreeGiftAvailableTime(DateTime.UtcNow + InitialCooldown);
        }

        // First, check if there is an available time saved in player prefs.
        if (MyPlayerPrefs.GetFreeGiftAvailableTime(out availableTime))
        {
            // If it has it, this means the player has claimed the reward before,
            // Then set available to false.
            available = false;
        }
        else
        {
            // If not, this means player never claim it before.
            // Then set available to true.
            available = true;
        }
    }

    private void Start()
    {
        // If available, invoke the event on start.
        if (available)
        {
            OnGiftBecomesAvailable?.Invoke(this, EventArgs.Empty);
        }
    }

    #endregion

    #region Update

    private void Update()
    {
        if (available) return;

        if (DateTime.UtcNow >= availableTime)
        {
            BecomesAvailable();
        }
    }

    #endregion

    private void BecomesAvailable()
    {
        available = true;
        availableTime = new DateTime(0);

        OnGiftBecomesAvailable?.Invoke(this, EventArgs.Empty);

        MyPlayerPrefs.SaveFreeGiftAsAvailable();
    }

    #region Public Methods

    public void Claim()
    {
        if (ShelfController.Instance.SpawnFreeGift() == false) return;

        available = false;
        availableTime = DateTime.UtcNow + Cooldown;

        OnGiftClaimed?.Invoke(this, EventArgs.Empty);

        MyPlayerPrefs.SaveFreeGiftAvailableTime(availableTime);
    }

    #endregion

    #region Subscribe Methods

    public void Subscribe_OnGiftBecomesAvailable(EventHandler Handler)
    {
        OnGiftBecomesAvailable += Handler;
    }

    public void Unsubscribe_OnGiftBecomesAvailable(EventHandler Handler)
    {
        OnGiftBecomesAvailable -= Handler;
    }

    public void Subscribe_OnGiftClaimed(EventHandler Handler)
    {
        OnGiftClaimed += Handler;
    }

    public void Unsubscribe_OnGiftClaimed(EventHandler Handler)
    {
        OnGiftClaimed -= Handler;
    }

    #endregion
}
