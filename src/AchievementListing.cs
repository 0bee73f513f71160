/*
 * One row of the achievement list: it shows an achievement's current tier title, description,
 * progress bar and reward merger icon, and its claim button forwards to ReceiveReward. After
 * Initialise it refreshes itself from the achievement's events. Count changes redraw the bar and
 * OnAchieved redraws the reward. A claim unlocks the cached reward merger, plays a sound and
 * redraws everything.
 */
using UnityEngine;
using MyBox;
using UnityEngine.UI;

public class AchievementListing : MonoBehaviour
{
    [SerializeField] UnityEngine.UI.Text titleText = default;
    [SerializeField] UnityEngine.UI.Text descriptionText = default;

    [Separator("Reward")]
    [SerializeField] UnityEngine.UI.Button claimRewardButton = default;
    [SerializeField] Image iconBg = default;
    [SerializeField] Sprite completeBg = default;
    [SerializeField] Sprite incompleteBg = default;
    [SerializeField] Image iconImage = default;
    [SerializeField] UnityEngine.UI.Text rewardText = default;

    [Separator("Bar")]
    [SerializeField] GameObject bar = default;
    [SerializeField] Image barFillingImage = default;
    [SerializeField] Sprite completeBar = default;
    [SerializeField] Sprite incompleteBar = default;
    [SerializeField] UnityEngine.UI.Text barText = default;
    [SerializeField] Color completeBarTextColor = Color.white;
    [SerializeField] Color incompleteBarTextColor = Color.white;

    [Separator("Audio")]
    [SerializeField] AudioSource audioSource = default;
    [SerializeField] AudioClip claimClip = default;

    Achievement achievement;
    /// <summary>
    /// Cached reward merger for the current tier; it is cleared after a claim so that the next
    /// tier's merger is looked up.
    /// </summary>
    Merger rewardMerger;

    public void Initialise(Achievement achievementRef)
    {
        achievement = achievementRef;

        // The row is drawn from current state first and then subscribes, so later changes arrive
        // as events.
        UpdateTitleAndDescription();
        UpdateBar();
        UpdateReward();

        //subscribe
        achievement.Subscribe_OnCountIncreased(OnCountIncreased_Handler);
        achievement.Subscribe_OnRewardClaimed(OnRewardClaimed_Handler);
        achievement.Subscribe_OnAchieved(OnAchieved_Handler);
    }


    /// <summary>
    /// ReceiveReward itself does nothing while the count is below the current requirement.
    /// </summary>
    public void ClaimReward()
    {
        achievement.ReceiveReward();
    }

    //**************************************
    //UI updaters

    void UpdateTitleAndDescription()
    {
        titleText.text = achievement.Name;
        descriptionText.text = achievement.Description;
    }

    void UpdateReward()
    {
        bool allRewardClaimed = achievement.AllRewardClaimed;

        // Looked up only when nothing is cached; after every tier is claimed, the last tier's
        // reward level is used.
        if (rewardMerger == null)
        {
            rewardMerger = ((MergerDatabase)MergerDatabase.Instance).GetMergerByLevel(allRewardClaimed ? achievement.LastRewardMergerLevel : achievement.CurrentRewardMergerLevel);
        }

        if (rewardMerger != null)
        {
            iconImage.sprite = rewardMerger.limitedSprite;
            iconImage.enabled = true;
        }
        else
        {
            iconImage.enabled = false;
        }
        

        if (!allRewardClaimed)
        {
            bool rewardAvailble = achievement.RewardIsPending;
            iconBg.sprite = rewardAvailble ? completeBg : incompleteBg;
            rewardText.text = rewardAvailble ? "Claim!" : "Reward";
        }
        else
        {
            iconBg.sprite = incompleteBg;
            rewardText.text = "";
            // Only the all-claimed state disables the button; before that it stays clickable even
            // when no reward is pending.
            claimRewardButton.interactable = false;
        }
    }

    void UpdateBar()
    {
        if (!achievement.AllRewardClaimed)
        {
            float achievedCount = achievement.AchievedCount;
            float requiredCount = achievement.RequiredCount;
            // With 7 of 10 the bar reads "7 / 10" at 0.7 fill; at 12 of 10 the proportion is 1.2,
            // so the complete sprite and colour are used.
            float proportion = achievedCount / requiredCount;

            barText.text = string.Format("{0} / {1}", achievedCount, requiredCount);
            barText.color = proportion >= 1 ? completeBarTextColor : incompleteBarTextColor;

            barFillingImage.fillAmount = proportion;
            barFillingImage.sprite = proportion >= 1 ? completeBar : incompleteBar;
        }
        else
        {
            bar.SetActive(false);
        }
    }

    //********************************************************
    //Event handler

    void OnAchieved_Handler(object sender, AchievementArg args)
    {
        UpdateReward();
    }

    void OnCountIncreased_Handler(object sender, AchievementArg args)
    {
        UpdateBar();
    }

    void OnRewardClaimed_Handler(object sender, AchievementArg args)
    {
        //unlock reward
        if (rewardMerger != null)
        {
            // The cached merger is the one unlocked, not the level carried in args; clearing it
            // makes UpdateReward fetch the next tier's merger.
            rewardMerger.UnlockLimitedModel();
            rewardMerger = null;
            audioSource.PlayOneShot(claimClip);
        }

        UpdateBar();
        UpdateTitleAndDescription();
        UpdateReward();
    }
}
