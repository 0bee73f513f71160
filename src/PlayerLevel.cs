/*
 * Keeps the player level in saved prefs, capped at 37, and raises an event with the size of each
 * increase.
 */
using UnityEngine;

public static class PlayerLevel
{
	private static int level; //Actual value. Can use the [Value] variable to read this.
	private static readonly int maxLevel = 37;
	public static event IntValueChanged OnValueChanged;

	public static bool IsMaxed
	{
		get
		{
			return Value == maxLevel;
		}
	}
	/// <summary>
	/// Gets the current player level.
	/// </summary>
	public static int Value
	{
		get
		{
			return MyPlayerPrefs.Level;
		}
		set
		{
			// Once level 37 is reached, every assignment is ignored.
			if (IsMaxed) return;
			// A value below the last one set here is refused with a warning, so the level only
			// rises through this setter.
			if (value < level)
			{
				Debug.LogWarning("Level is decreased. Unwanted behaviour.");
				return;
			}
			var oldValue = Value;
			level = value;
			MyPlayerPrefs.SaveLevel(level);
			OnValueChanged?.Invoke(level - oldValue);
		}
	}
	#region Observer methods.
	public static void Subscribe_OnValueChanged(IntValueChanged Handler)
	{
		OnValueChanged += Handler;
	}
	public static void Unsubscribe_OnValueChanged(IntValueChanged Handler)
	{
		OnValueChanged -= Handler;
	}
	#endregion
}
