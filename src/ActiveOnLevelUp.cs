/*
 * Keeps a target hidden from Awake until the player level changes, then shows it whatever the new
 * value.
 */
using UnityEngine;

public class ActiveOnLevelUp : MonoBehaviour
{
    [SerializeField] GameObject objectToActive = default;

    void Awake()
    {
        PlayerLevel.OnValueChanged += OnValueChanged_Handler;
        objectToActive.SetActive(false);
    }

    void OnDestroy()
    {
        PlayerLevel.OnValueChanged -= OnValueChanged_Handler;
    }

    void OnValueChanged_Handler(int value)
    {
        objectToActive.SetActive(true);
    }
}
