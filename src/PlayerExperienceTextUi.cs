/*
 * Shows experience as "current / needed" for the current level, or MAXED at the cap, and refreshes
 * on start and on every experience change while enabled.
 */
using UnityEngine;

public class PlayerExperienceTextUi : MonoBehaviour
{
	[SerializeField] private UnityEngine.UI.Text uiText;

	#region Monobehaviours.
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
	#endregion

	private void UpdateUiToLatestExperienceValue()
	{
		// At the cap there is no needed amount to show, because the experience setter ignores all
		// changes there.
		if (!PlayerLevel.IsMaxed)
		{
			uiText.text = $"{PlayerExperience.Value} / {PlayerExperience.NeededValueToLevel(PlayerLevel.Value)}";
		}
		else
		{
			uiText.text = "MAXED";
		}
	}

	#region Subscribed events handler.
	private void OnValueChanged_Handler(int _valueChange)
	{
		UpdateUiToLatestExperienceValue();
	}
	#endregion
}
