/*
 * Displays the money-per-second rate, doubled while the double-gold buff is active. It subscribes
 * in OnEnable and unsubscribes in OnDisable, redrawing on every rate or buff state change. Start
 * draws the first value.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerMoneyPerSecondTextUi : MonoBehaviour
{
    [SerializeField]
    private Buff doubleGoldBuff;
    [SerializeField]
    private Text uiText;
    private void OnEnable()
    {
        doubleGoldBuff.Subscribe_OnBuffStateChanged(OnBuffStateChanged_Handler);
        
        PlayerMoneyPerSecond.Subscribe_OnValueChanged(OnValueChanged_Handler);
    }
    private void OnDisable()
    {
        doubleGoldBuff.Unsubscribe_OnBuffStateChanged(OnBuffStateChanged_Handler);
        
        PlayerMoneyPerSecond.Unsubscribe_OnValueChanged(OnValueChanged_Handler);
    }
    private void Start()
    {
        Initialise();
    }
    private void Initialise()
    {
        UpdateUiToLatestMoneyValue();
    }
    private void UpdateUiToLatestMoneyValue()
    {
        // Only the displayed figure is doubled and PlayerMoneyPerSecond.Value stays unchanged; a
        // rate of 50 displays as 100.
        double moneyPerSecond = PlayerMoneyPerSecond.Value * (doubleGoldBuff.IsActive ? 2 : 1);
        uiText.text = moneyPerSecond.ToString_0GC(true);
    }
    
    private void OnBuffStateChanged_Handler(object sender, OnBuffStateChangedArgs args)
    {
        UpdateUiToLatestMoneyValue();
    }
    
    private void OnValueChanged_Handler(double _valueChange)
    {    
        UpdateUiToLatestMoneyValue();
    }
}
