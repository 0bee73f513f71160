/*
 * Copies every level change into the ReachLevel achievement count, using the current level rather
 * than the size of the change.
 */
using UnityEngine;

public class PlayerLevelManager : MonoBehaviour
{
    private void Start()
    {
		PlayerLevel.OnValueChanged += OnValueChanged_Handler;
    }
	private void OnValueChanged_Handler(int changeValue)
	{
		((AchievementDatabase)AchievementDatabase.Instance).SetAchievementCount(Achievement.AchievementType.ReachLevel, PlayerLevel.Value);
	}
}
