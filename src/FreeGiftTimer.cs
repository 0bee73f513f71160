/*
 * Shows in a Text either the time left until the free gift is available, or "Free Gift!" once it
 * is. The target time is cached from FreeGiftInShop on enable and on each claim. Update compares
 * it with UtcNow and redraws only when the whole-second count changes. Subscriptions last only
 * while enabled, so Initialise in OnEnable catches up on anything missed while disabled.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class FreeGiftTimer : MonoBehaviour
{
    [SerializeField]
    private FreeGiftInShop freeGift;

    [SerializeField]
    private Text timerText;

    private StringBuilder sb;

    private DateTime freeGiftAvailableTime;
    private TimeSpan currentTimeLeft;
    private TimeSpan previousTimeLeft;

    #region Awake, OnEnable, and OnDisable

    private void Awake()
    {
        sb = new StringBuilder();
    }

    private void OnEnable()
    {
        // Resyncs first, since a claim or availability change may have happened while the timer
        // was disabled and unsubscribed.
        Initialise();

        freeGift.Subscribe_OnGiftClaimed(OnGiftClaimed_Handler);
        freeGift.Subscribe_OnGiftBecomesAvailable(OnGiftBecomesAvailable_Handler);
    }

    

    private void OnDisable()
    {
        freeGift.Unsubscribe_OnGiftClaimed(OnGiftClaimed_Handler);
        freeGift.Unsubscribe_OnGiftBecomesAvailable(OnGiftBecomesAvailable_Handler);
    }

    #endregion

    #region Update

    private void Update()
    {
        // While the gift is available the text keeps the "Free Gift!" label set by Initialise or
        // the availability handler.
        if (freeGift.IsAvailable) return;

        currentTimeLeft = freeGiftAvailableTime - DateTime.UtcNow;

        // Compares truncated seconds. 65.9 and 65.4 both give 65, so nothing is redrawn, while
        // 64.99 gives 64 and triggers a redraw. previousTimeLeft starts at zero, so the first
        // frame redraws unless less than a second is left.
        if ((int)currentTimeLeft.TotalSeconds != (int)previousTimeLeft.TotalSeconds)
        {
            TimerText.SetWithHourMinuteSecond(timerText, currentTimeLeft, sb);
        }

        previousTimeLeft = currentTimeLeft;
    }

    #endregion

    #region Private Methods

    private void SetTextForFreeGift()
    {
        timerText.text = "Free Gift!";
    }

    private void SetupFreeGiftAvailableTime()
    {
        // AvailableTime is read after Claim has set it, so the countdown targets the new cooldown
        // end.
        freeGiftAvailableTime = freeGift.AvailableTime;
    }

    #endregion

    #region Event Handlers

    private void OnGiftClaimed_Handler(object sender, EventArgs args)
    {
        SetupFreeGiftAvailableTime();
    }

    private void OnGiftBecomesAvailable_Handler(object sender, EventArgs args)
    {
        SetTextForFreeGift();
    }

    #endregion

    public void Initialise()
    {
        if (freeGift.IsAvailable)
        {
            SetTextForFreeGift();
        }
        else
        {
            SetupFreeGiftAvailableTime();
        }
    }
}
