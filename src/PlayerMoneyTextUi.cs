/*
 * Shows the current coin balance as text. While enabled, it redraws from PlayerMoney.Value on each
 * change event and ignores the delta. Start draws the first value.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerMoneyTextUi : MonoBehaviour
{
    [SerializeField]
    private Text uiText;

    private void OnEnable()
    {
        PlayerMoney.Subscribe_OnValueChanged(OnValueChanged_Handler);
    }
    private void OnDisable()
    {
        PlayerMoney.Unsubscribe_OnValueChanged(OnValueChanged_Handler);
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
        uiText.text = PlayerMoney.Value.ToString_0GC(true);
    }
    
    private void OnValueChanged_Handler(double _valueChange)
    {    
        UpdateUiToLatestMoneyValue();
    }
}
