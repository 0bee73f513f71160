/*
 * Shows the description entry that matches the upgrade's current level, refreshed on enable and
 * after each upgrade.
 */
using UnityEngine;
using UnityEngine.UI;
using MyBox;

/// <summary>
/// Manipulates a Text to change its text content based on the upgrade level.
/// </summary>
public class UpgradeDescription : MonoBehaviour
{
	[SerializeField] private Upgrade upgrade;
	[SerializeField] private Text descriptionText;
	[Separator("Descriptions based on level.")]
	[SerializeField] private string[] descriptions;
	private void OnEnable()
	{
		UpdateTextBasedOnUpgradeLevel();

		upgrade.Subscribe_OnUpgraded(OnUpgraded_Handler);
	}
	private void OnDisable()
	{
		upgrade.Unsubscribe_OnUpgraded(OnUpgraded_Handler);
	}
	private void OnUpgraded_Handler(object sender, Upgrade.OnUpgradedArgs args)
	{
		UpdateTextBasedOnUpgradeLevel();
	}
	private void UpdateTextBasedOnUpgradeLevel()
	{
		var curLevel = upgrade.CurrentLevel;
		// An empty array gives a fixed placeholder text.
		if (descriptions.Length == 0)
		{
			descriptionText.text = "No Description.";
		}
		else
		{
			// A level equal to the entry count shows the last entry. With three entries, levels 0
			// to 2 show entries 0 to 2, and level 3 shows entry 2 again.
			if (curLevel == descriptions.Length)
			{
				descriptionText.text = descriptions[curLevel - 1];
			}
			else
			{
				descriptionText.text = descriptions[curLevel];
			}
		}
	}
}
