/*
 * Drives one merger on the rack. After Setup it pays out the merger's gold every interval, shows a
 * pooled coin indicator and plays a sound, and it redraws its icon on gallery and achievement
 * events. Release undoes Setup and returns the object to its pool, so Setup must run before the
 * object updates and Release must run before it is reused.
 */
using UnityEngine;

public class MergerBehavior : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer = default;
    [SerializeField] private SpriteRenderer outlineSpriteRenderer = default;
     
    public Merger merger;

    [Header("Audio")]
    [SerializeField] private AudioSource audioSource = default;
    [SerializeField] private AudioClip generateCoinClip = default;

    /// <summary>
    /// Time.time at which the next payout happens.
    /// </summary>
    private float tick;
    private CoinIndicatorObject coinIndicator;
    /// <summary>
    /// Guards against subscribing twice when a pooled instance is set up again.
    /// </summary>
    private bool subscribedToLimitedBagOnRack;

    private void Update()
    {
        if (Time.time > tick)
        {
			// Pays double while the saved buff end time differs from its default value, so a
			// merger with gold 10 then gives 20.
			var gold = merger.gold * (string.Compare(MyPlayerPrefs.DoubleGoldBuffEndTime, MyPlayerPrefs.BuffEndTimeDefaultValue) != 0 ? 2 : 1);
			coinIndicator.Show(transform.position, gold);
			PlayerMoney.ChangeValue(gold, false);
            
            audioSource.PlayOneShot(generateCoinClip);
            
            // Schedules the next payout one interval after this one.
            tick = Time.time + merger.Interval;
        }
    }
    private void UpdateMergerIconSprite()
    {
        spriteRenderer.sprite = merger.SpriteOnRack;
        outlineSpriteRenderer.sprite = merger.SpriteOnRack;
    }

    private void OnLimitedBagOnRackToggled_Handler(object sender, bool toggleState)
    {
        UpdateMergerIconSprite();
    }
    private void OnPostRewardClaimed_Handler(object sender, System.EventArgs args)
    {
        UpdateMergerIconSprite();
    }

    public void Setup(Merger _merger)
    {
        if (!subscribedToLimitedBagOnRack)
        {
            subscribedToLimitedBagOnRack = true;
            Gallery.Subscribe_OnLimitedBagOnRackToggled(OnLimitedBagOnRackToggled_Handler);
            Achievement.Subscribe_PostRewardClaimed(OnPostRewardClaimed_Handler);
        }
        merger = _merger;
        gameObject.name = merger.level.ToString();

        UpdateMergerIconSprite();

        // The first payout comes one full interval after setup, not at once.
        tick = Time.time + merger.Interval;

        if (coinIndicator == null)
        {
            // Keeps the indicator taken earlier if this instance is set up again without a Release
            // in between.
            coinIndicator = CoinIndicatorObjectPool.Instance.Use();
        }
    }

    public void Release()
    {
        if (coinIndicator != null)
        {
            CoinIndicatorObjectPool.Instance.Release(coinIndicator);
            coinIndicator = null;
        }

        if(subscribedToLimitedBagOnRack)
        {
            Gallery.Unsubscribe_OnLimitedBagOnRackToggled(OnLimitedBagOnRackToggled_Handler);
            Achievement.Unsubscribe_PostRewardClaimed(OnPostRewardClaimed_Handler);
            subscribedToLimitedBagOnRack = false;
        }
        MergerPool.Instance.Release(this);
        gameObject.SetActive(false);
    }

    public void Highlight(bool _active)
    {
        outlineSpriteRenderer.gameObject.SetActive(_active);
    }
}
