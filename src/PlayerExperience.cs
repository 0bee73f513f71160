/*
 * Holds the player's experience in saved prefs, levels the player up once enough has been gained,
 * and tells listeners about each change. The bar component fills an image with experience divided
 * by the amount needed for the current level.
 */
using UnityEngine;

public static class PlayerExperience
{
	private static int experience; //Actual value. Can use the [Value] variable to read this.

	private static event IntValueChanged OnValueChanged;

	public static int Value
	{
		get
		{
			return MyPlayerPrefs.Experience;
		}
		set
		{
			// No experience is recorded once the level cap is reached.
			if (PlayerLevel.IsMaxed) return;
			var oldValue = Value;
			experience = value;

			var change = experience - oldValue;

			var neededValue = NeededValueToLevel(PlayerLevel.Value);
			// At most one level is gained per assignment. Level 1 needs 35, so going from 30 to 40
			// stores 5 and moves the player to level 2.
			if (experience >= neededValue)
			{
				experience -= neededValue;
				PlayerLevel.Value++;
			}
			MyPlayerPrefs.SaveExperience(experience);
			// Listeners get the raw difference from the old value, 10 in that case, taken before
			// the level-up subtraction.
			OnValueChanged?.Invoke(change);
		}
	}
	private static readonly int[] experienceNeededToLevel = new int[] { 35, 50, 72, 104, 140, 189, 255, 344, 464, 580, 725 };
	public static int NeededValueToLevel(int currentLevel)
	{
		// Levels 1 to 10 read the table. From level 11 on, the last entry grows by 1.25 per level,
		// so level 11 needs 725 and level 12 needs 906.
		if (currentLevel < experienceNeededToLevel.Length)
		{
			return experienceNeededToLevel[currentLevel - 1];
		}
		else
		{
			var level = currentLevel - experienceNeededToLevel.Length;
			return (int)(experienceNeededToLevel[experienceNeededToLevel.Length - 1] * Mathf.Pow(1.25f, level));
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

public class PlayerExperienceBarUi : MonoBehaviour
{
	[SerializeField] private UnityEngine.UI.Image uiImage;

	private void OnEnable()
	{
		PlayerExperience.Subscribe_OnValueChanged(OnValueChanged_Handler);
	}
	private void OnDisable()
	{
		PlayerExperience.Unsubscribe_OnValueChanged(OnValueChanged_Handler);
	}
	private void Start()
	{
		Initialise();
	}
	private void Initialise()
	{
		UpdateUiToLatestExperienceValue();
	}
	private void UpdateUiToLatestExperienceValue()
	{
		uiImage.fillAmount = (float)PlayerExperience.Value / (float)PlayerExperience.NeededValueToLevel(PlayerLevel.Value);
	}
	private void OnValueChanged_Handler(int _valueChange)
	{
		UpdateUiToLatestExperienceValue();
	}
}
