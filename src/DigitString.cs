/*
 * Maps a single digit 0 to 9 to a cached one-character string, returning the same string instance
 * each time; any other value logs a warning and gives an empty string.
 */
using System.Collections.Generic;

public static class DigitString
{
    private static Dictionary<int, string> charByIntegers;

    static DigitString()
    {
        charByIntegers = new Dictionary<int, string>
        {
            { 0, "0" },
            { 1, "1" },
            { 2, "2" },
            { 3, "3" },
            { 4, "4" },
            { 5, "5" },
            { 6, "6" },
            { 7, "7" },
            { 8, "8" },
            { 9, "9" }
        };
    }

    public static string GetIntegerChar(int digit)
    {
        if (digit >= 0 && digit <= 9)
        {
            return charByIntegers[digit];
        }
        else
        {
            MyDebug.LogWarning("Weird digit is requested. Digit should be within 0 and 9.");
            // DoubleExtension appends this, so an out-of-range digit simply adds nothing to its
            // text.
            return "";
        }
    }
}
