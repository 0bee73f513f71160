/*
 * Rewarded-ad button that, once the viewer earns the reward, upgrades the item in the gift box
 * panel. It follows the free or surprise path chosen by the last Initialise call.
 */
using GoogleMobileAds.Api;

public class GiftBoxUpgradeButton : ShowRewardedAd
{
  private GiftBoxPanel giftBoxPanel;
  private bool isFreeGift;

  public void Initialise(GiftBoxPanel giftBoxPanel, bool isFreeGift)
  {
    this.giftBoxPanel = giftBoxPanel;
    this.isFreeGift = isFreeGift;
    rewardedAdCaseId = (isFreeGift) ? "UPGRADE_FREE_GIFT" : "UPGRADE_SURPRISE_GIFT";
  }

  protected override void OnUserEarnedReward_Handler(object _sender, Reward _args)
  {
    base.OnUserEarnedReward_Handler(_sender, _args);

    if (isFreeGift) giftBoxPanel.UpgradeFreeBox();
    else giftBoxPanel.UpgradeSurpriseBox();
  }
}
