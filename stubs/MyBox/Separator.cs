/*
 * Stand-in for MyBox's Separator inspector attribute: it only draws a titled line in the editor.
 */
using UnityEngine;

namespace MyBox
{
    public sealed class SeparatorAttribute : PropertyAttribute
    {
        public SeparatorAttribute(string title = "", bool withOffset = false) { }
    }
}
