using UnityEngine;

/// <summary>
/// Inherited class can be upgraded each with:
/// - Gold
/// - Real dollars
/// </summary>
public abstract class Upgrade : MonoBehaviour
{
	/// <summary>
	/// Event args when <see cref="Upgrade.OnUpgraded"/> is Invoked.
	/// </summary>
	public class OnUpgradedArgs : System.EventArgs
	{
		public int newLevel;
	}
	private System.EventHandler<OnUpgradedArgs> OnUpgraded;
    /// <summary>
    /// Child must provide this reference key.
    /// </summary>
    protected string upgradeKey;
    /// <summary>
    /// Reference to Child's upgradeKey.
    /// </summary>
    public string UpgradeKey
    {
        get
        {
            return upgradeKey;
        }
    }
    /// <summary>
    /// Gets the current upgrade level. Mostly used by the Button to determine the logic.
    /// </summary>
    public int CurrentLevel
    {
        get
        {
            return MyPlayerPrefs.GetBoxUpgradeCount(upgradeKey);
        }
    }
    /// <summary>
    /// Returns whether or not can use gold to upgrade the box.
    /// </summary>
    public bool UseGoldToUpgrade
    {
        get
        {
            return CurrentLevel < goldCost.Length;
        }
    }
    /// <summary>
    /// Whether or not can no longer upgrade.
    /// </summary>
    public bool Maxed
    {
        get
        {
            return CurrentLevel == goldCost.Length + iapKeys.Length;
        }
    }
    /// <summary>
    /// Child must override this with their own.
    /// </summary>
    protected double[] goldCost = new double[] { };
    /// <summary>
    /// Current gold cost based on current upgrade level.
    /// </summary>
    public double CurrentGoldCost
    {
        get
        {
            if (!UseGoldToUpgrade) return -1;
            return goldCost[CurrentLevel];
        }
    }
    /// <summary>
    /// Child must override this with their own.
    /// </summary>
    protected Purchaser.ProductKey[] iapKeys = new Purchaser.ProductKey[] { };
    /// <summary>
    /// Current iap key based on current upgrade level.
    /// </summary>
    public Purchaser.ProductKey CurrentIapKey
    {
        get
        {
            if (UseGoldToUpgrade) return Purchaser.ProductKey.None;
            return iapKeys[CurrentLevel - goldCost.Length];
        }
    }
    private OnUpgradedArgs args;
    protected void Start()
    {
        foreach (var key in iapKeys)
        {
            Purchaser.Instance.OnProductPurchasedEvents.Subscribe(key, OnProductPurchasedHandler);
        }
        args = new OnUpgradedArgs();
    }
    private void UpgradeSuccess()
    {
        var curLevel = CurrentLevel;
        MyPlayerPrefs.SaveBoxUpgraded(upgradeKey, curLevel + 1);
        args.newLevel = CurrentLevel;
        OnUpgraded?.Invoke(this, args);
    }
    /// <summary>
    /// Subscribe to Purchaser's OnPurchaseProductFromIap.
    /// </summary>
    private void OnProductPurchasedHandler(object sender, PurchaseEventArgs args)
    {
        IncreaseLevelByIap();
    }
    /// <summary>
    /// Increase Upgrade level by IAP. Always success as long not maxed.
    /// </summary>
    public bool IncreaseLevelByIap()
    {
        if (Maxed)
        {
            return false;
        }
        else
        {
            UpgradeSuccess();
            return true;
        }
    }
    /// <summary>
    /// Increase Upgrade level using gold.
    /// </summary>
    public bool IncreaseLevelWithGold()
    {
        if (Maxed)
        {
            return false;
        }
        var cost = CurrentGoldCost;
        if (PlayerMoney.Value >= cost)
        {
            PlayerMoney.ChangeValue(-cost, true);
            UpgradeSuccess();
            return true;
        }
        return false;
    }
    #region Observer methods.
    public void Subscribe_OnUpgraded(System.EventHandler<OnUpgradedArgs> Handler)
    {
        OnUpgraded += Handler;
    }
    public void Unsubscribe_OnUpgraded(System.EventHandler<OnUpgradedArgs> Handler)
    {
        OnUpgraded -= Handler;
    }
    #endregion
}
