/*
 * Shows the welcome-back offline earnings and credits them to PlayerMoney as soon as the panel is
 * displayed. Show stores the amount and points the double button at this panel. After a rewarded
 * ad, ShowAfterDouble credits the same amount again and switches to the doubled layout.
 */
using UnityEngine;
using UnityEngine.UI;

public class OfflineEarningPanel : MonoBehaviour
{
    public static OfflineEarningPanel Instance
    {
        get;
        private set;
    }
    
    [SerializeField]
    private GameObject panelObj;
    
    [SerializeField]
    private OfflineEarningDoubleButton upgradeButtonAdScript;
    [SerializeField]
    private Text amount;
    [SerializeField]
    private RectTransform panelRectTransform;
    [SerializeField]
    private Text title;
    [SerializeField]
    private GameObject doubleItText;
    [SerializeField]
    private GameObject letsGoButton;
    
    private double money;
    
    private void Awake()
    {
        // Keeps the first instance; later instances do not replace it.
        if (Instance == null)
        {
            Instance = this;
        }
    }
    
    public void Show(double _money)
    {
        money = _money;
        amount.text = _money.ToString_0GC(true);
        upgradeButtonAdScript.Initialise(this);
        
        title.text = "Welcome Back!";
        doubleItText.SetActive(true);
        letsGoButton.SetActive(true);
        panelRectTransform.sizeDelta = new Vector2(1500, 2000);
        
        // Credited immediately, before any ad is involved, so closing the panel still keeps the
        // earnings.
        PlayerMoney.ChangeValue(money);
        panelObj.SetActive(true);
    }

    public void ShowAfterDouble()
    {
        amount.text = (money * 2).ToString_0GC(true);
        title.text = "You've doubled your coins!";
        doubleItText.SetActive(false);
        letsGoButton.SetActive(false);
        panelRectTransform.sizeDelta = new Vector2(1500, 1450);
        
        // Adds the stored amount a second time, so the total credit is twice the original; for
        // example, 500 becomes 1,000.
        PlayerMoney.ChangeValue(money);
    }
}
