/// <summary>
/// Holds the coin balance in one static field. ChangeValue adds a signed delta and saves through
/// MyPlayerPrefs unless save is false. It then raises OnValueChanged with the applied delta.
/// </summary>
public static class PlayerMoney
{
    private static double money;
    
    public static double Value => money;
    
    public static void ChangeValue(double ValueChange, bool save = true)
    {
        double oldMoney = money;
        money += ValueChange;
        if (save)
        {
            MyPlayerPrefs.SaveMoney(money);
        }
        OnValueChanged?.Invoke(money - oldMoney);
    }

    private static event DoubleValueChanged OnValueChanged;
    public static void Subscribe_OnValueChanged(DoubleValueChanged Handler) => OnValueChanged += Handler;
    public static void Unsubscribe_OnValueChanged(DoubleValueChanged Handler) => OnValueChanged -= Handler;
}
