/*
 * Adds the given integer to the balance through PlayerMoney.ChangeValue, which also saves it.
 */
using UnityEngine;

public class PlayerMoneyTesting : MonoBehaviour
{
    public void IncreaseMoney(int value)
    {
        PlayerMoney.ChangeValue(value);
    }
}
