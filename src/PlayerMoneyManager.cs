/*
 * In Awake, adds the saved balance, rebuilt as value times 1000 to the number level, to
 * PlayerMoney. It then re-saves the balance every five seconds.
 */
using UnityEngine;

public class PlayerMoneyManager : MonoBehaviour
{
    private void Awake()
    {
        PlayerMoney.ChangeValue(MyPlayerPrefs.MoneyValue * System.Math.Pow(1000,
            MyPlayerPrefs.MoneyNumberLevel));
        
        Ticker.Subscribe_OnEveryFiveSecond(OnEveryFiveSeconds_Handler);
    }
    private void OnEveryFiveSeconds_Handler(object sender, TimeElapsedEventArgs args)
    {
        MyPlayerPrefs.SaveMoney(PlayerMoney.Value);
    }
}
