/*
 * Lets callers add experience or levels through the normal setters, so caps and level-ups still
 * apply.
 */
using UnityEngine;

public class TestLevelExperience : MonoBehaviour
{
    
    public void IncreaseExperience(int amount)
	{
		PlayerExperience.Value += amount;
	}

	public void IncreaseLevel(int amount)
	{
		PlayerLevel.Value += amount;

		((AchievementDatabase)AchievementDatabase.Instance).SetAchievementCount(Achievement.AchievementType.ReachLevel, PlayerLevel.Value);
	}
}
