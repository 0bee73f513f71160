/*
 * Restores the saved money-per-second rate in Awake. Start then subscribes to merger spawns and
 * merges and adds each event's CPSValueChange to the rate.
 */
using UnityEngine;


public class PlayerMoneyPerSecondManager : MonoBehaviour
{
    private void Awake()
    {
        PlayerMoneyPerSecond.Value = MyPlayerPrefs.MoneyPerSecondValue *
            System.Math.Pow(1000, MyPlayerPrefs.MoneyPerSecondNumberLevel);
    }
    private void Start()
    {
        ShelfController.Instance.Subscribe_OnMergerSpawned(OnMergerSpawned_Handler);

        ShelfSlotBehavior.Subscribe_OnMerged(OnMerged_Handler);

    }
    private void OnMergerSpawned_Handler(object sender, OnMergedArgs args)
    {
        PlayerMoneyPerSecond.Value += args.CPSValueChange;
    }

    private void OnMerged_Handler(object sender, OnMergedArgs args)
    {
        PlayerMoneyPerSecond.Value += args.CPSValueChange;
    }
}
