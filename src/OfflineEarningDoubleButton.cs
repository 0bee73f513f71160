/*
 * Once the base reward handling has run, tells the panel passed to Initialise to show the doubled
 * result. OfflineEarningPanel.Show calls Initialise each time it opens.
 */
using GoogleMobileAds.Api;

public class OfflineEarningDoubleButton : ShowRewardedAd
{   
    private OfflineEarningPanel _offlineEarningPanel;
    
    public void Initialise(OfflineEarningPanel offlineEarningPanel)
    {
        _offlineEarningPanel = offlineEarningPanel;
    }
    
    protected override void OnUserEarnedReward_Handler(object _sender, Reward _args)
    {
        base.OnUserEarnedReward_Handler(_sender, _args);
        
        _offlineEarningPanel.ShowAfterDouble();
    }
}
