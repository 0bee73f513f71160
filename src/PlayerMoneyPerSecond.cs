/*
 * Holds the current money-per-second figure in memory, saves it on every assignment and tells
 * listeners how much it changed.
 */
using UnityEngine;

public static class PlayerMoneyPerSecond
{
    private static double moneyPerSecond;

    private static event DoubleValueChanged OnValueChanged;

    public static double Value
    {
        get
        {
            // Returns the last value assigned here, not a value read back from prefs.
            return moneyPerSecond;
        }
        set
        {
            var oldValue = moneyPerSecond;
            moneyPerSecond = value;

            MyPlayerPrefs.SaveMoneyPerSecond(moneyPerSecond);

            // The event receives the difference, so going from 4 to 10 reports 6.
            OnValueChanged?.Invoke(moneyPerSecond - oldValue);
        }
    }

    #region Observer methods.
    public static void Subscribe_OnValueChanged(DoubleValueChanged Handler)
    {
        OnValueChanged += Handler;
    }
    public static void Unsubscribe_OnValueChanged(DoubleValueChanged Handler)
    {
        OnValueChanged -= Handler;
    }
    #endregion
}
