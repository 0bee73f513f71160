/*
 * Builds a Unity rich-text string giving each value its own color tag, reusing one static
 * StringBuilder.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public static class StringBuilderInstance
{
    private static StringBuilder stringBuilder = new StringBuilder();

    public static string StringWithColor(List<string> _values, List<string> _colors)
    {
        if (_values == null || _colors == null)
        {
            Debug.LogError("Given parameters is null.");
            return "";
        }

        // Empty values return "" before _colors is touched.
        if (_values.Count == 0)
            return "";

        // Mismatched counts are fixed by changing the caller's _colors list itself: extra colors
        // are removed from the end, and missing ones are filled with "Black".
        if (_colors.Count != _values.Count)
        {
            // Trim down
            if (_colors.Count > _values.Count)
            {
                while (_colors.Count > _values.Count)
                {
                    _colors.RemoveAt(_colors.Count-1);
                }
            }
            else // Pad
            {
                while(_colors.Count < _values.Count)
                {
                    _colors.Add("Black");
                }
            }
        }

        stringBuilder.Length = 0;

        // Values ["5", "x"] with colors ["red"] become
        // "<color=red>5</color><color=Black>x</color>".
        for (int i = 0; i < _colors.Count; i++)
        {
            stringBuilder.Append("<color=");
            stringBuilder.Append(_colors[i]);
            stringBuilder.Append(">");
            stringBuilder.Append(_values[i]);
            stringBuilder.Append("</color>");
        }

        return stringBuilder.ToString();
    }
}
