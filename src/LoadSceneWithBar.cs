/*
 * Loads the configured scene in the background while a bar and percentage text fill toward the
 * load progress, then lets the scene activate once the bar is full.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using MyBox;

public class LoadSceneWithBar : MonoBehaviour
{
	[SerializeField] private string sceneName = "";
	[Separator("UI")]
	[SerializeField] private Image barFilling;
	[SerializeField] private Text barFillingPercentageText;

	private float fakeFillAmount;
	private float fakeFillAmountIncreaseSpeed = 0.5f;

	private void Start()
	{
		fakeFillAmount = 0;
		LoadScene();
	}

	private void LoadScene()
	{
		StartCoroutine(LoadSceneCorou());
	}

	private IEnumerator LoadSceneCorou()
	{
		var asyncLoad = SceneManager.LoadSceneAsync(sceneName);
		// Holding activation keeps Unity's reported progress at 0.9 until it is released, so the
		// scene waits for the bar to finish.
		asyncLoad.allowSceneActivation = false;

		while (fakeFillAmount < 1)
		{
			// Rescales the 0 to 0.9 range to 0 to 1, so progress 0.45 gives 0.5.
			float progress = asyncLoad.progress / 0.9f;
			if (fakeFillAmount < progress)
			{
				// The shown fill climbs 0.5 per second but never past the real progress, so a full
				// bar takes at least two seconds and means loading is ready.
				fakeFillAmount = Mathf.Min(fakeFillAmount + fakeFillAmountIncreaseSpeed * Time.deltaTime, 1f);
			}

			barFilling.fillAmount = fakeFillAmount;
			barFillingPercentageText.text = (fakeFillAmount * 100).ToString("0") + "%";
			yield return null;
		}
		barFillingPercentageText.text = "Entering Game";
		asyncLoad.allowSceneActivation = true;
	}
}
