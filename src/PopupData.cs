/*
 * Where a tutorial popup sits and what it says.
 */
using UnityEngine;

[System.Serializable]
public class PopupData
{
    public Vector2 anchoredPosition;
    public string description;
}
