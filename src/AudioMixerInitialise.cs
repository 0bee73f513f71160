/*
 * At Start, applies the saved mute settings for sound effects and music to the mixer's sfxVolume
 * and bgmVolume parameters.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioMixerInitialise : MonoBehaviour
{
    [SerializeField] AudioMixer mixer = default;

    void Start()
    {
        AudioMixerFunctions.ToggleMuteState(mixer, "sfxVolume", MyPlayerPrefs.IsMuted(MyPlayerPrefs.IsSfxMutedKey));
        AudioMixerFunctions.ToggleMuteState(mixer, "bgmVolume", MyPlayerPrefs.IsMuted(MyPlayerPrefs.IsBgmMutedKey));
    }
}
