/*
 * Links a mute toggle to a saved preference and a mixer volume parameter; each toggle change is
 * saved and applied.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class ToggleMixer : MonoBehaviour
{
	[SerializeField] private Toggle toggle;
	[SerializeField] private AudioMixer audioMixer;
	[SerializeField] private string volumeParamName = "";

	protected string mutedPlayerPrefKey;

	private void OnEnable()
	{
		toggle.onValueChanged.AddListener(OnToggled_Handler);
	}

	private void OnDisable()
	{
		toggle.onValueChanged.RemoveListener(OnToggled_Handler);
	}

	protected virtual void Start()
	{
		StartCheck();
	}

	private void OnToggled_Handler(bool toggleState)
	{
		MyPlayerPrefs.SetIsMuted(mutedPlayerPrefKey, toggleState);
		AudioMixerFunctions.ToggleMuteState(audioMixer, volumeParamName, toggleState);
	}

	private void StartCheck()
	{
		// Setting isOn raises onValueChanged only if the value changes, which then saves and
		// applies it.
		toggle.isOn = MyPlayerPrefs.IsMuted(mutedPlayerPrefKey);
	}
}
