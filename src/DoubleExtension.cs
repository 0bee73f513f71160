/*
 * Formats a double as short text with three digits, truncated not rounded, plus a magnitude
 * suffix, appending each digit from cached strings into one shared StringBuilder. From 1e27 up it
 * falls back to scientific notation.
 */
using System.Text;
using System;

public static class DoubleExtension
{
    /// <summary>
    /// Index is the thousand count minus one: K is 10^3 and each later suffix is 1000 times larger.
    /// </summary>
    public static readonly string[] LevelSuffixes = { "K", "M", "B", "T", "Qd", "Qt", "Sx", "Sp", "Ot" };

    /// <summary>
    /// Initial capacity 6, maximum 9, so formatted output must stay within 9 characters; it is
    /// cleared and reused on every ToString_0GC call, so take the returned string before the next
    /// call.
    /// </summary>
    private static StringBuilder sb = new StringBuilder(6, 9);

    private static void AppendForMoreThanHundred(StringBuilder sb, double number)
    {
        int numInt = (int)number;
        sb.Append(DigitString.GetIntegerChar(numInt.GetDigitAtNPosition(3)));
        sb.Append(DigitString.GetIntegerChar(numInt.GetDigitAtNPosition(2)));
        sb.Append(DigitString.GetIntegerChar(numInt.GetDigitAtNPosition(1)));
    }

    private static void AppendForMoreThanTen(StringBuilder sb, double number)
    {
        int numInt = (int)number;
        sb.Append(DigitString.GetIntegerChar(numInt.GetDigitAtNPosition(2)));
        sb.Append(DigitString.GetIntegerChar(numInt.GetDigitAtNPosition(1)));
        sb.Append('.');
        // 45.67 gives 45 and decimal 6, so "45.6".
        int numDecimal = number.GetFirstNDecimal(1);
        sb.Append(DigitString.GetIntegerChar(numDecimal.GetDigitAtNPosition(1)));
    }

    private static void AppendForLessThanTen(StringBuilder sb, double number)
    {
        int numInt = (int)number;
        sb.Append(DigitString.GetIntegerChar(numInt.GetDigitAtNPosition(1)));
        sb.Append('.');
        // 3.456 gives decimal 45, appended as 4 then 5: "3.45".
        int numDecimal = number.GetFirstNDecimal(2);
        sb.Append(DigitString.GetIntegerChar(numDecimal.GetDigitAtNPosition(2)));
        sb.Append(DigitString.GetIntegerChar(numDecimal.GetDigitAtNPosition(1)));
    }

    private static void SetupSbBasedOnValue(StringBuilder sb, double number)
    {
        if (number >= 100)
            AppendForMoreThanHundred(sb, number);
        else if (number >= 10)
            AppendForMoreThanTen(sb, number);
        else
            AppendForLessThanTen(sb, number);
    }

    public static string ToString_0GC(this double d, bool useSuffix = true)
    {
        sb.Clear();

        if (d < 1000)
        {
            SetupSbBasedOnValue(sb, d);
        }
        else
        {
            // 12345: exponent 4, thousandCount 1, thousandExponent 3, so 12.345 is formatted as "12.3K".
            int exponent = d.Exponent();
            int thousandCount = exponent / 3;

            // From exponent 27 the suffix table runs out and scientific notation is used.
            if (thousandCount < LevelSuffixes.Length)
            {
                // The exponent rounded down to a multiple of 3.
                int thousandExponent = exponent - exponent % 3;
                double numberInThousand = d / Math.Pow(10, thousandExponent);
                SetupSbBasedOnValue(sb, numberInThousand);

                if (useSuffix)
                    sb.Append(LevelSuffixes[thousandCount - 1]);
            }
            else
            {
                sb.AppendFormat("{0:0.00E+0}", d);
            }
        }

        return sb.ToString();
    }

    public static string Suffix(this double d)
    {
        int numberLevel = d.NumberLevel();
        if (numberLevel > 0 && numberLevel <= LevelSuffixes.Length)
            return LevelSuffixes[numberLevel - 1];
        return "";
    }

    public static int NumberLevel(this double d)
    {
        return d.Exponent() / 3;
    }

    public static int Exponent(this double d)
    {
        // Floor of log10 of the magnitude: 999 gives 2, 1000 gives 3.
        return (int)Math.Floor(Math.Log10(Math.Abs(d)));
    }

    public static int GetFirstNDecimal(this double d, int n)
    {
        if(n > 0)
        {
            // The decimal cast rounds to 15 significant digits, so a double stored as 0.28999…98
            // still yields 29 for n = 2 instead of truncating to 28.
            return (int)((decimal)d % 1 * (int)UnityEngine.Mathf.Pow(10f, n));
        }
        else
        {
            MyDebug.LogWarning("N cannot be less than 1.");
            return 0;
        }
    }
}
