/*
 * Plays the particle system whenever PlayerExperience reports a value change, subscribing in Awake
 * and unsubscribing in OnDestroy.
 */
using UnityEngine;

public class ExperienceParticle : MonoBehaviour
{
    [SerializeField] private ParticleSystem experienceParticle;

    private void Awake()
    {
        PlayerExperience.Subscribe_OnValueChanged(PlayerExperience_OnValueChanged_Handler);
    }

    private void OnDestroy()
    {
        PlayerExperience.Unsubscribe_OnValueChanged(PlayerExperience_OnValueChanged_Handler);
    }

    private void Play()
    {
        experienceParticle.Play();
    }

    private void PlayerExperience_OnValueChanged_Handler(int valueChanged)
    {
        Play();
    }
}
