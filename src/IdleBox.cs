/*
 * Runs a countdown box that fills over a fixed interval and raises OnIntervalReached each time it
 * completes. Update advances the timer every frame unless the shelf is full. Taps add one second.
 * The interval comes from the Faster Box upgrade count and is reread whenever that upgrade
 * changes. Shelf slot changes switch the box between its running state and its full state, in
 * which it freezes at zero and shows a dash.
 */
using System;
using CalmeZaGame;
using UnityEngine;
using UnityEngine.UI;

public class IdleBox : MonoBehaviour
{
    private EventHandler OnIntervalReached;
    private EventHandler OnFastenTimerButtonClicked;

    /// <summary>
    /// The cached text shown whenever ten or more seconds remain, so a new string is not built each
    /// time.
    /// </summary>
    private readonly string ten = "10";

    [SerializeField] private Image filingImage;
    [SerializeField] private Text timeLeftText;
    [SerializeField] private Text fullText;
    [SerializeField] private GameObject handClickIndicator;

    [SerializeField] private FasterBoxUpgrade fasterBoxUpgrade;

    [SerializeField, Header("Audio")] private AudioSource audioSource;
    [SerializeField] private AudioClip tapIdleBoxClip;

    private Animator filingAnim;

    /// <summary>
    /// The timer counts up from 0 to interval and is clamped to interval. The interval is one of
    /// 10, 5 or 2.5 and is never zero, so the fill division is always defined.
    /// </summary>
    private float interval, timer;
    private bool isRackFull, clicked;
    private int currentValueOnTimerUi;
    private AchievementDatabase achievementDb;

    #region MonoBehaviour Function
    private void Awake()
    {
        filingAnim = filingImage.GetComponent<Animator>();

        timer = 0;
        isRackFull = false;
        SetBoxIntervalBasedOnUpgrade();
        UpdateTimerText();

        // Added in Awake, so handlers subscribed later run after this one and already see the
        // timer reset to 0.
        OnIntervalReached += OnIntervalReached_Handler;
    }

    private void Start()
    {
        achievementDb = (AchievementDatabase)JsonDatabase<Achievement>.Instance;
        ShelfController.Instance.Subscribe_OnSlotChanged(OnSlotChanged_Handler);
        fasterBoxUpgrade.Subscribe_OnUpgraded(OnFasterBoxUpgraded_Handler);
    }

    private void Update()
    {
        if(isRackFull)
        { 
            return;
        }

        IncreaseTimer(Time.deltaTime);

        UpdateFilingImage();
        UpdateTimerText();
    }
    #endregion
    #region Helper Method
    /// <summary>
    /// With interval 10 and timer 9.5, a tap adds 1 and gives 10.5. That is clamped to 10, the
    /// event fires, and the reset handler sets the timer back to 0. The hand indicator is judged on
    /// the cycle that just ended, so a tap during it keeps the indicator hidden. After that,
    /// clicked is cleared for the next cycle.
    /// </summary>
    private void IncreaseTimer(float amount)
    {
        if(timer < interval)
        {
            timer += amount;
        }

        if(timer >= interval)
        {
            timer = interval;
            OnIntervalReached?.Invoke(this, EventArgs.Empty);
            CheckHandIndicatorActivation();
            clicked = false;
        }
    }

    private void CheckHandIndicatorActivation()
    {
        if(!clicked && !isRackFull)
        {
            handClickIndicator.SetActive(true);
        }
        else
        {
            handClickIndicator.SetActive(false);
        }
    }

    private void UpdateFilingImage()
    {
        filingImage.fillAmount = timer / interval;
    }

    private void UpdateTimerText()
    {
        if(!isRackFull)
        {
            // With interval 10 and timer 3.2, this gives ceil(6.8) = 7. The text is rewritten only
            // when the whole number changes. A value of 10 is only reached at timer 0 with the
            // 10-second interval.
            int newValue = Mathf.CeilToInt(interval - timer);

            if(currentValueOnTimerUi != newValue)
            {
                currentValueOnTimerUi = newValue;

                if(currentValueOnTimerUi < 10)
                {
                    timeLeftText.text = DigitString.GetIntegerChar(currentValueOnTimerUi);
                }
                else
                {
                    timeLeftText.text = ten;
                }
            }
        }
        else
        {
            // While the shelf is full, the time display shows a dash instead of a count.
            timeLeftText.text = "-";
        }
    }

    private void SetBoxIntervalBasedOnUpgrade()
    {
        // Counts above 2, or below 0, fall to the default of 2.5 seconds.
        switch (MyPlayerPrefs.FasterBoxUpgradeCount)
        {
            case 2:
                interval = 2.5f;
                break;
            case 1:
                interval = 5;
                break;
            case 0:
                interval = 10;
                break;
            default:
                interval = 2.5f;
                break;
        }
    }
    #endregion
    #region Event Handler
    private void OnIntervalReached_Handler(object sender, EventArgs args)
    {
        if(!isRackFull)
        {
            timer = 0;
            UpdateFilingImage();
        }
    }

    /// <summary>
    /// Only a change of state acts. On entering full, the timer resets to 0 and the full label
    /// appears. On leaving full, the label is hidden and counting resumes from 0.
    /// </summary>
    private void OnSlotChanged_Handler(object sender, OnSlotStateChangedArgs args)
    {
        if(!isRackFull && args.slotLeft == 0)
        {
            isRackFull = true;
            fullText.gameObject.SetActive(true);

            timer = 0;
            UpdateFilingImage();
            UpdateTimerText();
            CheckHandIndicatorActivation();
        }
        else if(isRackFull && args.slotLeft > 0)
        {
            isRackFull = false;
            fullText.gameObject.SetActive(false);
            CheckHandIndicatorActivation();
        }
    }

    private void OnFasterBoxUpgraded_Handler(object sender, Upgrade.OnUpgradedArgs args)
    {
        // The current timer is not rescaled. If it already exceeds a shorter new interval, the
        // next IncreaseTimer clamps it and fires the event.
        SetBoxIntervalBasedOnUpgrade();
    }
    #endregion
    #region Helper Public Method
    public void FastenTimer()
    {
        // Each tap moves the countdown forward by one second, plays the animation and sound, and
        // adds to the TapIdleBox achievement.
        IncreaseTimer(1);
        filingAnim.Play("Clicked");
        audioSource.PlayOneShot(tapIdleBoxClip);

        achievementDb.IncreaseAchievementCount(Achievement.AchievementType.TapIdleBox, 1);

        if(!clicked)
        {
            clicked = true;

            if(handClickIndicator.activeSelf)
            {
                handClickIndicator.SetActive(false);
            }
        }

        OnFastenTimerButtonClicked?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The value is not clamped here. A value at or above interval is clamped, and the event
    /// raised, on the next IncreaseTimer call.
    /// </summary>
    public void SetTimer(float timer)
    {
        this.timer = timer;
    }

    public void Unsubscribe_OnIntervalReached(EventHandler Handler)
    {
        OnIntervalReached -= Handler;
    }

    public void Subscribe_OnIntervalReached(EventHandler Handler)
    {
        OnIntervalReached += Handler;
    }

    public void Unsubscribe_OnFastenTimerButtonClicked(EventHandler Handler)
    {
        OnFastenTimerButtonClicked -= Handler;
    }

    public void Subscribe_OnFastenTimerButtonClicked(EventHandler Handler)
    {
        OnFastenTimerButtonClicked += Handler;
    }
    #endregion
}
