/*
 * Positions and fills a tutorial popup from PopupData and shows its close button only when a close
 * action is given.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialPopup : MonoBehaviour
{
    [SerializeField] RectTransform rect;
    [SerializeField] Text description;
    [SerializeField] Button closeButton;

    public void Show(PopupData popupData, UnityEngine.Events.UnityAction closeButtonAction)
    {
        // Clearing listeners first keeps a previous step's close action from firing on this popup.
        closeButton.onClick.RemoveAllListeners();

        rect.anchoredPosition = popupData.anchoredPosition;

        description.text = popupData.description;

        if (closeButtonAction != null)
        {
            closeButton.onClick.AddListener(closeButtonAction);
        }

        closeButton.gameObject.SetActive(closeButtonAction != null);

        gameObject.SetActive(true);
    }

    public void Hide() => gameObject.SetActive(false);
}
