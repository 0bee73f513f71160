/*
 * Displays the current player level as text, set on start and refreshed on each level change while
 * the component is enabled.
 */
using UnityEngine;

public class PlayerLevelTextUi : MonoBehaviour
{
	[SerializeField] private UnityEngine.UI.Text uiText;

	#region Monobehaviours.
	/// <summary>
	/// Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled label from receiving
	/// updates.
	/// </summary>
	private void OnEnable()
	{
		PlayerLevel.OnValueChanged += OnValueChanged_Handler;
	}
	private void OnDisable()
	{
		PlayerLevel.OnValueChanged -= OnValueChanged_Handler;
	}
	private void Start()
	{
		Initialise();
	}
	private void Initialise()
	{
		UpdateUiToLatestLevelValue();
	}
	#endregion
	private void UpdateUiToLatestLevelValue()
	{
		uiText.text = PlayerLevel.Value.ToString();
	}

	#region Subscribed events handler.
	private void OnValueChanged_Handler(int _valueChange)
	{
		UpdateUiToLatestLevelValue();
	}
	#endregion
}
