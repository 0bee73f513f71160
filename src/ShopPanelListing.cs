/*
 * Drives one shop row for one merger type. The price is the merger's base price times
 * purchaseCountMultiplier raised to the number of times it has been bought; for example, 100 at
 * multiplier 1.2 after 2 buys costs 144. CheckAvailability hides the row's image and price until
 * the player's highest merger level reaches unlockLevel, and it enables the button only when money
 * covers the price. While enabled, the row re-checks on every money change and merger unlock.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopPanelListing : MonoBehaviour
{
    [SerializeField] private GameObject mergerImageObj;
    [SerializeField] private GameObject mergerHideImageObj;

    [SerializeField] private GameObject priceObj;
    [SerializeField] private GameObject priceHideObj;

    [SerializeField] private Image mergerImage;
    [SerializeField] private Image buttonBackground;
    [SerializeField] private Text priceText;
    [SerializeField] private Button purchaseButton;

    [SerializeField] private float purchaseCountMultiplier;    //increasing the price for user buy alot

    [Header("Audio")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip purchaseClip;

    private double price;

    private Sprite buttonEnabledSprite;
    private Sprite buttonDisabledSprite;

    Merger merger;

    private bool EnoughMoney
    {
        get
        {
            return PlayerMoney.Value >= price;
        }
    }

    int highestMergerLevel;

    void OnEnable()
    {
        PlayerMoney.Subscribe_OnValueChanged(Money_OnValueChanged_Handler);
        CheckOnNewMergerAppear.Subscribe_OnNewMergerUnlocked(OnNewMergerUnlocked_Handler);

        // The highest level is read on each enable, so Spawn's check uses the value loaded here.
        highestMergerLevel = MyPlayerPrefs.HighestMergerLevel;

        // OnEnable can run during Instantiate, before Spawn has assigned the merger, so the UI
        // refresh is skipped until a merger exists.
        if (merger == null) return;
        CheckAvailability();
        UpdateMergerIconSprite();
    }

    void OnDisable()
    {
        PlayerMoney.Unsubscribe_OnValueChanged(Money_OnValueChanged_Handler);
        CheckOnNewMergerAppear.Unsubscribe_OnNewMergerUnlocked(OnNewMergerUnlocked_Handler);
    }

    void UpdateMergerIconSprite()
    {
        mergerImage.sprite = merger.SpriteOnRack;
    }

    private void Money_OnValueChanged_Handler(double _valueChange)
    {
        CheckAvailability();
    }

    void OnNewMergerUnlocked_Handler(object sender, OnNewMergerUnlockedArgs args)
    {
        highestMergerLevel = args.newMerger.level;
        CheckAvailability();
    }

    public void Spawn(Merger _merger, Sprite _buttonEnableSprite, Sprite _buttonDisableSprite)
    {
        merger = _merger;

        UpdateMergerIconSprite();

        buttonEnabledSprite = _buttonEnableSprite;
        buttonDisabledSprite = _buttonDisableSprite;

        // The exponent is the saved purchase count for this merger level, so prices persist across
        // sessions.
        price = _merger.price * Mathf.Pow(purchaseCountMultiplier, MyPlayerPrefs.LoadShopData(merger.level));
        priceText.text = price.ToString_0GC(true);
        CheckAvailability();
    }

    public void CheckAvailability()
    {
        // A merger that is still locked shows the hidden image and price placeholders regardless
        // of money.
        if (highestMergerLevel >= merger.unlockLevel)
        {
            if (EnoughMoney)
            {
                buttonBackground.sprite = buttonEnabledSprite;
                purchaseButton.interactable = true;
            }
            else
            {
                buttonBackground.sprite = buttonDisabledSprite;
                purchaseButton.interactable = false;
            }

            mergerImageObj.SetActive(true);
            mergerHideImageObj.SetActive(false);

            priceObj.SetActive(true);
            priceHideObj.SetActive(false);
        }
        else
        {
            mergerImageObj.SetActive(false);
            mergerHideImageObj.SetActive(true);

            priceObj.SetActive(false);
            priceHideObj.SetActive(true);
        }
    }

    public void Purchase()
    {
        if (EnoughMoney)
        {
            // Money is charged, the sound played and the count saved only when SpawnMergerBox
            // reports success.
            if (ShelfController.Instance.SpawnMergerBox(merger.level, false))
            {
                PlayerMoney.ChangeValue(-price, true);
                audioSource.PlayOneShot(purchaseClip);

                ((AchievementDatabase)JsonDatabase<Achievement>.Instance)
                    .IncreaseAchievementCount(Achievement.AchievementType.BuyBag, 1);

                //auto add by one
                int _count = MyPlayerPrefs.LoadShopData(merger.level);
                // The count is incremented and saved before repricing, so the next price uses the
                // new count.
                MyPlayerPrefs.SaveShopData(merger.level, ++_count);

                price = merger.price * Mathf.Pow(purchaseCountMultiplier, _count);
                priceText.text = price.ToString_0GC(true);
            }
        }
    }
}
