/*
 * Sets a mixer parameter to -80 dB, the lowest mixer level, when muted, else 0 dB.
 */
using UnityEngine;
using UnityEngine.Audio;

public static class AudioMixerFunctions
{
    public static void ToggleMuteState(AudioMixer audioMixer, string volumeParamName, bool isMuted)
    {
        audioMixer.SetFloat(volumeParamName, isMuted ? -80 : 0);
    }
}
