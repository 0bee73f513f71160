/*
 * Keeps a buy button in step with one upgrade's stage: maxed, paid with gold, or paid through an
 * in-app purchase. UpdateButtonState sets the sprite, cost text, colour and text offset for the
 * stage, and it runs on enable and after each upgrade. Buy makes the same stage choice.
 */
using UnityEngine;
using UnityEngine.UI;
using MyBox;

public class UpgradeButton : MonoBehaviour
{
	[SerializeField] private Upgrade upgrade;
	[Separator("Button components.")]
	[SerializeField] private Button button;
	[SerializeField] private Image buttonImage;
	[SerializeField] private Text costText;
	[Separator("Sprites depending on button cost.")]
	[SerializeField] private Sprite iapButton;
	[SerializeField] private Sprite goldButton;
	[SerializeField] private Sprite goldNotEnoughButton;

	#region Constants.
	/// <summary>
	/// Cost text colours and left offsets for each stage.
	/// </summary>
	private readonly Color goldCostColor = new Color(255f / 255f, 255f / 255f, 255f / 255f);
	private readonly Color iapCostColor = new Color(124f / 255f, 104f / 255f, 89f / 255f);
	private readonly float goldCostLeft = 225f;
	private readonly float iapCostLeft = 62f;
	#endregion

	#region Instances.
	private IapProduct iapProduct;
	private LocalizedPrice localizedPrice;
	#endregion

	private void OnEnable()
	{
		UpdateButtonState();

		upgrade.Subscribe_OnUpgraded(OnUpgraded_Handler);
	}

	private void OnDisable()
	{
		upgrade.Unsubscribe_OnUpgraded(OnUpgraded_Handler);
	}

	private void OnUpgraded_Handler(object sender, Upgrade.OnUpgradedArgs args)
	{
		UpdateButtonState();
	}

	private void UpdateButtonState()
	{
		// Maxed reuses the IAP sprite but disables the button.
		if (upgrade.Maxed)
		{
			buttonImage.sprite = iapButton;
			button.interactable = false;
			costText.text = "MAXED";
			costText.color = iapCostColor;
			SetCostRect(iapCostLeft);
		}
		else if (upgrade.UseGoldToUpgrade)
		{
			// Affordability is checked only when the state is refreshed, which happens on enable
			// or after an upgrade.
			var hasEnoughGold = upgrade.CurrentGoldCost <= PlayerMoney.Value;
			buttonImage.sprite = hasEnoughGold ? goldButton : goldNotEnoughButton;
			button.interactable = hasEnoughGold;
			costText.text = upgrade.CurrentGoldCost.ToString_0GC(true);
			costText.color = goldCostColor;
			SetCostRect(goldCostLeft);
		}
		else
		{
			// The purchase helpers are added once and pointed at the current product key on every
			// refresh.
			if (iapProduct == null)
			{
				iapProduct = gameObject.AddComponent<IapProduct>();
			}
			if (localizedPrice == null)
			{
				localizedPrice = gameObject.AddComponent<LocalizedPrice>();
			}

			iapProduct.Initialise(upgrade.CurrentIapKey);
			localizedPrice.Initialise(upgrade.CurrentIapKey, "TEST", costText);

			buttonImage.sprite = iapButton;
			button.interactable = true;
			costText.color = iapCostColor;
			SetCostRect(iapCostLeft);
		}
	}

	private void SetCostRect(float left)
	{
		// offsetMin is a Vector2 value, so it is copied, changed and written back. Only the left
		// inset moves.
		var offsetMin = costText.GetComponent<RectTransform>().offsetMin;
		offsetMin.x = left;
		costText.GetComponent<RectTransform>().offsetMin = offsetMin;
	}

	public void Buy()
	{
		if (upgrade.Maxed) return;

		if (upgrade.UseGoldToUpgrade)
		{
			upgrade.IncreaseLevelWithGold();
		}
		else
		{
			// Relies on the IAP branch of UpdateButtonState having created iapProduct.
			iapProduct.BuyProduct();
		}
	}
}
