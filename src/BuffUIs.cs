/*
 * Keeps timed buffs whose end time is stored through MyPlayerPrefs as a UTC DateTime, and drives
 * the UI that shows them. A Buff restores its end time in Awake, raises its state event in Start
 * if active, and ends itself in Update once UtcNow reaches the end time; AddBuffTime starts a new
 * run. The bar, button, title, timer and ad button each read the Buff's IsActive or EndTime for
 * their starting state, then follow its event. Subclasses only supply the storage key.
 */
using MyBox;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

#region Buff.

public class OnBuffStateChangedArgs : EventArgs
{
    public bool isBuffActive;
}

public abstract class Buff : MonoBehaviour
{
    [SerializeField] private int buffHour;
    [SerializeField] private int buffMinute;
    [SerializeField] private int buffSecond;

    /// <summary>
    /// buffActive and buffEndTime change together: active with a stored end time, or inactive with
    /// a default DateTime.
    /// </summary>
    private bool buffActive;
    private DateTime buffEndTime;

    public bool IsActive { get { return buffActive; } }

    public DateTime EndTime { get { return buffEndTime; } }

    public TimeSpan TotalDuration { get { return new TimeSpan(buffHour, buffMinute, buffSecond); } }

    /// <summary>
    /// Assigned by each subclass's Awake before it calls base.Awake, and passed to every
    /// MyPlayerPrefs call here.
    /// </summary>
    protected string buffEndTimeKey;

    protected virtual void Awake()
    {
        // A stored end time marks the buff active even if it has already passed; the first Update
        // then calls BuffEnded, which announces the inactive state.
        if (MyPlayerPrefs.GetBuffEndTime(buffEndTimeKey, out buffEndTime))
        {
            buffActive = true;
            return;
        }

        buffActive = false;
    }

    /// <summary>
    /// Raising the event here rather than in Awake lets listeners that subscribe in their own Awake
    /// or OnEnable receive a restored active state. Inactive needs no event, since IsActive already
    /// reads false.
    /// </summary>
    private void Start()
    {
        if (buffActive)
        {
            Invoke_OnBuffStateChanged();
        }
    }

    private void Update()
    {
        if (!buffActive) { return; }

        // The comparison is in UTC, so a saved buff keeps counting down while the app is closed.
        if (DateTime.UtcNow >= buffEndTime)
        {
            BuffEnded();
        }
    }

    /// <summary>
    /// Listeners are told before the key is saved as inactive, so the next Awake does not restore
    /// this run.
    /// </summary>
    private void BuffEnded()
    {
        buffEndTime = new DateTime();
        buffActive = false;
        Invoke_OnBuffStateChanged();
        MyPlayerPrefs.SaveBuffEndTimeAsInactive(buffEndTimeKey);
    }

    #region Event.

    /// <summary>
    /// One args object is reused for every raise, so handlers must read isBuffActive during the
    /// call; the next change overwrites it.
    /// </summary>
    private OnBuffStateChangedArgs args = new OnBuffStateChangedArgs();
    private event EventHandler<OnBuffStateChangedArgs> OnBuffStateChanged;

    private void Invoke_OnBuffStateChanged()
    {
        args.isBuffActive = buffActive;
        OnBuffStateChanged?.Invoke(this, args);
    }

    /// <summary>
    /// Subscribe to changes of this buff's state.
    /// </summary>
    /// <param name="Handler"></param>
    public void Subscribe_OnBuffStateChanged(EventHandler<OnBuffStateChangedArgs> Handler)
    {
        OnBuffStateChanged += Handler;
    }

    /// <summary>
    /// Unsubscribe from changes of this buff's state.
    /// </summary>
    /// <param name="Handler"></param>
    public void Unsubscribe_OnBuffStateChanged(EventHandler<OnBuffStateChangedArgs> Handler)
    {
        OnBuffStateChanged -= Handler;
    }

    #endregion

    private bool AnyNotZero(params int[] numbers)
    {
        foreach (var num in numbers)
        {
            if (num != 0) { return true; }
        }

        return false;
    }

    #region For outside main script to call.

    /// <summary>
    /// Sets the end time to UtcNow plus TotalDuration, replacing any time left rather than adding
    /// to it. Example: 0h 30m 0s started at 12:00:00 UTC ends at 12:30:00. A duration of all zeros
    /// changes nothing.
    /// </summary>
    public void AddBuffTime()
    {
        if(!AnyNotZero(buffHour, buffMinute, buffSecond)) { return; }

        buffEndTime = DateTime.UtcNow.Add(TotalDuration);
        buffActive = true;
        
        Invoke_OnBuffStateChanged();

        MyPlayerPrefs.SaveBuffEndTime(buffEndTimeKey, buffEndTime);
    }

    #endregion
}
#endregion

#region Buff bar.

/// <summary>
/// Fills an image by the fraction of the buff's duration still left.
/// </summary>
public class BuffBar : MonoBehaviour
{
    [SerializeField] private Buff buff;
    [SerializeField] private Image fillingImage;

    private DateTime buffEndTime;
    private TimeSpan buffTotalDuration;
    private TimeSpan currentTimeLeft, previousTimeLeft;

    private void OnEnable()
    {
        // Initialise runs first so a bar enabled mid-run starts from the buff's current state and
        // has a total duration before Update divides by it.
        Initialise();
        buff.Subscribe_OnBuffStateChanged(OnBuffStateChanged_Handler);
    }

    private void OnDisable()
    {
        buff.Unsubscribe_OnBuffStateChanged(OnBuffStateChanged_Handler);
    }

    private void Update()
    {
        if (!buff.IsActive) { return; }

        currentTimeLeft = buff.EndTime - DateTime.UtcNow;
        // The fill is rewritten only when the whole-second count changes, truncating toward zero.
        // Example: 1800 s total and 900.4 s left gives 900, so fill 0.5; the next write comes at
        // 899. previousTimeLeft starts at zero, so the first frame with a second or more left
        // always writes.
        if ((int)currentTimeLeft.TotalSeconds != (int)previousTimeLeft.TotalSeconds)
        {
            fillingImage.fillAmount = (float)(currentTimeLeft.TotalSeconds / buffTotalDuration.TotalSeconds);
        }
        previousTimeLeft = currentTimeLeft;
    }

    /// <summary>
    /// Update the bar by the state of this buff.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void OnBuffStateChanged_Handler(object sender, OnBuffStateChangedArgs args)
    {
        // Inactive empties the bar at once; active only refreshes the cached values and leaves the
        // fill to the next Update.
        if(!args.isBuffActive)
        {
            fillingImage.fillAmount = 0;
        }
        else
        {
            buffEndTime = buff.EndTime;
            buffTotalDuration = buff.TotalDuration;
        }
    }

    public void Initialise()
    {
        if (!buff.IsActive) 
        {
            fillingImage.fillAmount = 0;
            return; 
        }

        buffEndTime = buff.EndTime;
        buffTotalDuration = buff.TotalDuration;
    }
}
#endregion

#region Buff button.

public class BuffButton : MonoBehaviour
{
    [Separator("Button reference.")]
    [SerializeField] private Image buttonImage;

    [Separator("Buff reference.")]
    [SerializeField] private Buff buff;

    [Separator("Sprites based on buff state.")]
    [SerializeField] private Sprite activeSprite;
    [SerializeField] private Sprite inactiveSprite;

    private void Awake()
    {
        // Subscribing in Awake catches the event Buff.Start raises for a restored active buff.
        buff.Subscribe_OnBuffStateChanged(OnBuffStateChanged_Handler);
    }

    private void Start()
    {
        StartCheck();
    }

    private void StartCheck()
    {
        ChangeButtonSprite(buff.IsActive);
    }

    /// <summary>
    /// Change button image by the state of this buff.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void OnBuffStateChanged_Handler(object sender, OnBuffStateChangedArgs args)
    {
        ChangeButtonSprite(args.isBuffActive);
    }

    /// <summary>
    /// Change the sprite of button based on state of buff.
    /// </summary>
    /// <param name="buffActiveState"></param>
    private void ChangeButtonSprite(bool buffActiveState)
    {
        if(buffActiveState)
        {
            buttonImage.sprite = activeSprite;
        }
        else
        {
            buttonImage.sprite = inactiveSprite;
        }
    }
}
#endregion

#region Menu tile.

public class BuffPanelTitle : MonoBehaviour
{
    [SerializeField] private Buff buff;
    [SerializeField] private Text titleText;

    [Separator("Title Values Based On Buff State")]
    [TextArea(2, 5)]
    [SerializeField] private string activeText;
    [TextArea(2, 5)]
    [SerializeField] private string inactiveText;

    private void Awake()
    {
        buff.Subscribe_OnBuffStateChanged(OnBuffStateChanged_Handler);

        // IsActive may be read here before the buff's own Awake restores it; for an active buff,
        // its Start then raises the event and the handler sets the active text.
        AwakeCheck();
    }

    private void AwakeCheck()
    {
        EditTitleText(buff.IsActive);
    }

    /// <summary>
    /// Edit title text by buff state.
    /// </summary>
    /// <param name="buffActiveState"></param>
    private void EditTitleText(bool buffActiveState)
    {
        if (buffActiveState)
        {
            titleText.text = activeText;
        }
        else
        {
            titleText.text = inactiveText;
        }
    }

    private void OnBuffStateChanged_Handler(object sender, OnBuffStateChangedArgs args)
    {
        EditTitleText(args.isBuffActive);
    }
}
#endregion

#region Buff timer.

public static class ReadonlyStrings
{
    public static readonly string hour = "h:";
    public static readonly string minute = "m:";
    public static readonly string second = "s";
    public static readonly string colon = ":";
}

public static class TimerText
{
    /// <summary>
    /// Formats the time as h:mm:ss, mm:ss or seconds with an s, by its largest non-zero unit,
    /// dropping fractions of a second. The caller's StringBuilder is cleared and reused. Examples:
    /// 3725 s gives 1:02:05, 125 s gives 02:05, 45 s gives 45s.
    /// </summary>
    public static void SetWithHourMinuteSecond(Text text, TimeSpan time, StringBuilder sb)
    {
        sb.Clear();

        int totalSeconds = (int)time.TotalSeconds;

        int t_hour = totalSeconds / 60 / 60;
        int t_minute = totalSeconds / 60 % 60;
        int t_second = totalSeconds % 60;

        if (t_hour > 0)
        {
            sb.Append(t_hour + ReadonlyStrings.colon);
            sb.Append(t_minute.ToString("D2") + ReadonlyStrings.colon);
            sb.Append(t_second.ToString("D2"));
        }
        else if (t_minute > 0)
        {
            sb.Append(t_minute.ToString("D2") + ReadonlyStrings.colon);
            sb.Append(t_second.ToString("D2"));
        }
        else
        {
            sb.Append(t_second + ReadonlyStrings.second);
        }

        text.text = sb.ToString();
    }
}

/// <summary>
/// Shows the remaining buff time as text, refreshed once per whole second, or INACTIVE while the
/// buff is off.
/// </summary>
public class BuffTimer : MonoBehaviour
{
    [SerializeField] private Buff buff;
    [SerializeField] private Text timerText;

    private StringBuilder sb;

    private DateTime buffEndTime;
    private TimeSpan currentTimeLeft, previousTimeLeft;

    private void Awake()
    {
        sb = new StringBuilder();
    }

    private void OnEnable()
    {
        Initialise();
        buff.Subscribe_OnBuffStateChanged(OnBuffStateChanged_Handler);
    }

    private void OnDisable()
    {
        buff.Unsubscribe_OnBuffStateChanged(OnBuffStateChanged_Handler);
    }

    private void Update()
    {
        if (!buff.IsActive) { return; }

        currentTimeLeft = buffEndTime - DateTime.UtcNow;
        // Same whole-second check as BuffBar; buffEndTime is the value cached by Initialise or the
        // state event.
        if ((int)currentTimeLeft.TotalSeconds != (int)previousTimeLeft.TotalSeconds)
        {
            TimerText.SetWithHourMinuteSecond(timerText, currentTimeLeft, sb);
        }
        previousTimeLeft = currentTimeLeft;
    }

    private void SetTimerTextForInactive()
    {
        timerText.text = "INACTIVE";
    }

    private void SetupBuffEndTime()
    {
        buffEndTime = buff.EndTime;
    }

    private void OnBuffStateChanged_Handler(object sender, OnBuffStateChangedArgs args)
    {
        if (args.isBuffActive)
        {
            SetupBuffEndTime();
        }
        else
        {
            SetTimerTextForInactive();
        }
    }

    public void Initialise()
    {
        if (!buff.IsActive)
        {
            SetTimerTextForInactive();
            return;
        }

        SetupBuffEndTime();
    }
}
#endregion

#region Double gold buff.

/// <summary>
/// The key must be set before base.Awake, which reads it.
/// </summary>
public class DoubleGoldBuff : Buff
{
    protected override void Awake()
    {
        buffEndTimeKey = MyPlayerPrefs.DoubleGoldBuffEndTimeKey;

        base.Awake();
    }
}

#endregion

#region Auto merge buff.

public class AutoMergeBuff : Buff
{
    protected override void Awake()
    {
        buffEndTimeKey = MyPlayerPrefs.AutoMergeBuffEndTimeKey;

        base.Awake();
    }
}
#endregion

#region Buff buttons.

/// <summary>
/// Rewarded-ad button shown only while the buff is inactive; earning the reward starts the buff.
/// </summary>
public class BuffWatchAdButton : ShowRewardedAd
{
    [SerializeField] private Buff buff;

    private void Awake()
    {
        // Subscribing in Awake, not OnEnable, keeps the handler attached after ToggleButton
        // deactivates this object, so the button can reappear when the buff ends.
        buff.Subscribe_OnBuffStateChanged(OnBuffStateChanged_Handler);
    }

    private void Start()
    {
        StartCheck();
    }

    private void OnBuffStateChanged_Handler(object sender, OnBuffStateChangedArgs args)
    {
        ToggleButton(!args.isBuffActive);
    }

    private void StartCheck()
    {
        ToggleButton(!buff.IsActive);
    }

    private void ToggleButton(bool toggle)
    {
        if(toggle)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    protected override void OnUserEarnedReward_Handler(object _sender, GoogleMobileAds.Api.Reward _args)
    {
        base.OnUserEarnedReward_Handler(_sender, _args);
        // AddBuffTime raises the active state, which hides this button through the handler.
        buff.AddBuffTime();
    }
}
#endregion
