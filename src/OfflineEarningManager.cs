/*
 * Credits coins earned while the app was away. Losing focus stamps a shutdown time and schedules a
 * reminder notification. Start and regaining focus compare the saved claim and shutdown times with
 * now, and regaining focus also cancels the reminder. The payout is elapsed seconds minus a grace
 * period, times the current money per second, floored and capped. It is handed to
 * OfflineEarningPanel, and the claim time is stamped so the same absence is not paid twice.
 */
using Assets.SimpleAndroidNotifications;
using MyBox;
using System;
using UnityEngine;
using NotificationManager = Assets.SimpleAndroidNotifications.NotificationManager;

public class OfflineEarningManager : MonoBehaviour
{
    [Separator("Max Offline Earning Cap")]
    [SerializeField]
    private int earningCapHour;
    [SerializeField]
    private int earningCapMinute;
    [SerializeField]
    private int earningCapSecond;
    [Separator("Retention Interval")]
    [SerializeField]
    private int retentionHours;
    [SerializeField]
    private int retentionMinutes;
    [SerializeField]
    private int retentionSeconds;
    
    [SerializeField]
    private int minutesWithoutOfflineEarning = 3;

    private void Start()
    {
        CheckForOfflineEarning();
    }
    
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            CancelNotification();
            CheckForOfflineEarning();
        }
        else
        {
            SendNotification();
            MyPlayerPrefs.SaveLastShutdownClaimTime(DateTime.Now);
        }
        
        GC.Collect();
    }

    private TimeSpan RetentionTimeSpan => new TimeSpan(retentionHours, retentionMinutes, retentionSeconds);

    /// <summary>
    /// The cap in seconds; for example, 2 h 0 m 0 s gives 7200.
    /// </summary>
    private int TotalSecondsCap => earningCapHour * 3600 + earningCapMinute * 60 + earningCapSecond;
    
    /// <summary>
    /// Uses the live rate on every read, so 7200 s at 10 coins per second gives 72,000.
    /// </summary>
    private double MaxOfflineEarning => Math.Floor(TotalSecondsCap * PlayerMoneyPerSecond.Value);
    
    private void CheckForOfflineEarning()
    {
        // No parsable claim time means nothing has been recorded yet. The else branch then stores
        // now as the baseline and pays nothing.
        if (DateTime.TryParse(MyPlayerPrefs.LastOfflineClaimTime, out DateTime lastOfflineClaimTimeDT))
        {
            if (DateTime.Now > lastOfflineClaimTimeDT)
            {
                // Pays only when a shutdown was stamped after the last claim.
                if (DateTime.TryParse(MyPlayerPrefs.LastOfflineShutdownTime, out DateTime lastOfflineShutdownTimeDT)
                    && lastOfflineShutdownTimeDT > lastOfflineClaimTimeDT)
                {
                    // Example: away 60 min with a 3 min grace leaves 57 min, or 3420 s. At 10
                    // coins per second that earns 34,200, which is under a 72,000 cap. An absence
                    // shorter than the grace period goes negative and is clamped to 0 below.
                    TimeSpan elapsedTimeSinceLastShutdown = DateTime.Now - lastOfflineShutdownTimeDT -
                        TimeSpan.FromMinutes(minutesWithoutOfflineEarning);
                    
                    double offlineEarningSinceShutdown =
                        Math.Max(0, Math.Floor(elapsedTimeSinceLastShutdown.TotalSeconds *
                        PlayerMoneyPerSecond.Value));
                    
                    // On zero, nothing is shown and the claim time is left unchanged.
                    if (offlineEarningSinceShutdown != 0)
                    {
                        offlineEarningSinceShutdown = Math.Min(offlineEarningSinceShutdown, MaxOfflineEarning);

                        OfflineEarningPanel.Instance.Show(offlineEarningSinceShutdown);
                        
                        MyPlayerPrefs.SaveLastOfflineClaimTime(DateTime.Now);
                    }
                }
            }
        }
        else
        {
            MyPlayerPrefs.SaveLastOfflineClaimTime(DateTime.Now);
        }
    }
    
    private void CancelNotification()
    {
        // Uses the same id as SendNotification, so this cancels that pending reminder.
        NotificationManager.Cancel(99999);
    }
    
    private void SendNotification()
    {
        // The message quotes the full cap at the current rate, not the amount actually earned. It
        // fires after the retention interval.
        NotificationManager.Send(99999, RetentionTimeSpan,
                        "Get " + MaxOfflineEarning.ToString_0GC(true) +
                        " coins now!", "You have earned " +
                        MaxOfflineEarning.ToString_0GC(true) +
                        " coins. Collect them now.",
                        new Color(0.5f, 0.5f, 0.5f), NotificationIcon.Bell);
    }
}
