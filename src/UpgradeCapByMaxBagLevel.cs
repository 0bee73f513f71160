/*
 * Shows the better-box buy button only while the next upgrade stays below the highest level the
 * merger database allows for the best merger reached. Otherwise it shows the level still needed.
 * It refreshes on enable and after each upgrade.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only allows upgrading once the required bag level has been reached.
/// </summary>
public class UpgradeCapByMaxBagLevel : MonoBehaviour
{
	private readonly string noBuyingDescription = "Reach Level {0} bag to upgrade";
	[SerializeField] private Upgrade betterBoxUpgrade;
	[SerializeField] private MergerDatabase mergerDb;
	[SerializeField] private GameObject buyButtonGo;
	[SerializeField] private Text noBuyingTextGo;

	private void OnEnable()
	{
		CompareWithMaxBagLevel();

		betterBoxUpgrade.Subscribe_OnUpgraded(OnUpgraded_Handler);
	}
	private void OnDisable()
	{
		betterBoxUpgrade.Unsubscribe_OnUpgraded(OnUpgraded_Handler);
	}
	private void OnUpgraded_Handler(object sender, Upgrade.OnUpgradedArgs args)
	{
		CompareWithMaxBagLevel();
	}
	private void CompareWithMaxBagLevel()
	{
		// A maxed upgrade always shows the button area.
		if (betterBoxUpgrade.Maxed)
		{
			buyButtonGo.SetActive(true);
			noBuyingTextGo.gameObject.SetActive(false);
		}
		else
		{
			var maxLevelJsonOnDatabase = mergerDb.GetHighestAvailableMergerLevelToPurchase(MyPlayerPrefs.HighestMergerLevel);
			var maxLevelJsonAvailable = MyPlayerPrefs.BetterBoxUpgradeCount + 1;
			// A database result of -1 blocks buying. With 2 upgrades done the next is 3, so a
			// result of 5 allows buying, while a result of 3 shows the unlock level for 4.
			var canBuy = maxLevelJsonOnDatabase != -1 ? maxLevelJsonAvailable < maxLevelJsonOnDatabase : false;

			buyButtonGo.SetActive(canBuy);
			noBuyingTextGo.gameObject.SetActive(!canBuy);

			if (!canBuy)
			{
				noBuyingTextGo.text = string.Format(noBuyingDescription, mergerDb.GetMergerPurchaseUnlockLevel(maxLevelJsonAvailable + 1));
			}
		}
	}
}
