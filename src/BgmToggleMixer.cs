/*
 * Uses the music mute key, set before base Start reads it.
 */
using UnityEngine;

public class BgmToggleMixer : ToggleMixer
{
	protected override void Start()
	{
		mutedPlayerPrefKey = MyPlayerPrefs.IsBgmMutedKey;
		base.Start();
	}
}
