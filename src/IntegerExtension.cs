/// <summary>
/// Returns the n-th digit from the right: 4567 with n = 2 gives 4567 % 100 = 67, then 67 / 10 = 6.
/// </summary>
public static class IntegerExtension
{
    public static int GetDigitAtNPosition(this int i, int n)
    {
        if (n > 0)
        {
            return i % (int)UnityEngine.Mathf.Pow(10f, n) / (int)UnityEngine.Mathf.Pow(10f, n - 1);
        }
        else
        {
            MyDebug.LogWarning("N cannot be less than 1.");
            return 0;
        }
    }
}
