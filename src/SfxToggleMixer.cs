/*
 * Uses the sound-effect mute key, set before base Start reads it.
 */
using UnityEngine;

public class SfxToggleMixer : ToggleMixer
{
    protected override void Start()
	{
		mutedPlayerPrefKey = MyPlayerPrefs.IsSfxMutedKey;
		base.Start();
	}
}
