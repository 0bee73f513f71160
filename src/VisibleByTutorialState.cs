/*
 * Hides a canvas group and blocks its input until MyPlayerPrefs records the merge tutorial as
 * done, checked once at Start.
 */
using UnityEngine;

public class VisibleByTutorialState : MonoBehaviour
{
    [SerializeField] CanvasGroup canvasGroup;

    private void Start()
    {
        if (MyPlayerPrefs.IsMergeTutorialDone)
        {
            canvasGroup.alpha = 1;
            canvasGroup.interactable = true;
        }
        else
        {
            canvasGroup.alpha = 0;
            canvasGroup.interactable = false;
        }
    }
}
