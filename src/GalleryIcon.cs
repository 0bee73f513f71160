/*
 * One cell of the gallery grid. Initialise binds a merger, or null for an empty slot, picks the
 * sprite from the icon's mode, the Facebook login state and the unlock state, and shows the level
 * or "FB". Clicked plays a sound and raises OnClicked only when the bound merger may be viewed.
 * The arguments object is one reused instance that is refilled on every Initialise and passed with
 * every click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MyBox;

public class GalleryIcon : MonoBehaviour
{
    /// <summary>
    /// There is a subscribe method but no unsubscribe method, so handlers stay attached for the
    /// icon's lifetime.
    /// </summary>
    private EventHandler<OnClickedArg> OnClicked;

    [SerializeField]
    private bool isSpecial;

    #region UI

    [Separator("UI", true)]

    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private Text iconLevel;

    #endregion

    #region Audio

    [Separator("Audio", true)]

    [SerializeField]
    private AudioSource audioSource;

    [SerializeField]
    private AudioClip clickedClip;

    #endregion
    #region Private Variables

    private Merger merger;

    private bool isFacebookLimited;
    private bool showModel;

    /// <summary>
    /// A single instance is reused. A handler that keeps it will see its fields change when the
    /// icon is bound to another merger.
    /// </summary>
    private OnClickedArg onClickedArg = new OnClickedArg();

    #endregion
    #region Public Methods

    public void Initialise (Merger mergerRef, bool isFacebookLimited = false)
    {
        merger = mergerRef;

        // The arguments are refreshed even for a null merger, but Clicked returns before raising
        // the event in that case.
        onClickedArg.iconIsSpecial = isSpecial;
        onClickedArg.mergerIsFacebookLimited = isFacebookLimited;
        onClickedArg.merger = merger;
        
        this.isFacebookLimited = isFacebookLimited;

        if (merger != null)
        {
            iconImage.enabled = true;
            iconLevel.enabled = true;

            if (isSpecial)
            {
                if (isFacebookLimited)
                {
                    // The Facebook limited merger shows its full limited sprite only when the
                    // player is logged in to Facebook, otherwise its silhouette.
                    iconImage.sprite = MyPlayerPrefs.IsFacebookLoggedIn ? merger.limitedSprite : merger.silhouetteSprite;
                }
                else
                {
                    iconImage.sprite = merger.LimitedEditionSpriteByUnlockState;
                }
            }
            else
            {
                iconImage.sprite = merger.NormalSpriteByUnlockState;
            }

            // The Facebook limited entry shows the label "FB" in place of a level number.
            iconLevel.text = !isFacebookLimited ? merger.level.ToString() : "FB";
        }
        else
        {
            // An empty slot hides both the image and the level text. Clicked then returns at once.
            iconImage.enabled = false;
            iconLevel.enabled = false;
        }
    }
    #endregion

    #region Event Subscribe
    public void Subscribe_OnClicked(EventHandler<OnClickedArg> Handler)
    {
        OnClicked += Handler;
    }

    #endregion

    public void Clicked()
    {
        if (merger == null) return;

        // The sound plays for any bound merger, even a locked one that opens no popup.
        audioSource.PlayOneShot(clickedClip);

        bool showPopup = false;

        // If this icon is special gallery icon,
        // check if it's a facebook limited merger
        if (isSpecial)
        {
            // If this icon is the facebook limited one, we need to check if player is logged in
            if (isFacebookLimited)
            {
                // The Facebook entry depends only on login and ignores LimitedModelUnlocked.
                if (MyPlayerPrefs.IsFacebookLoggedIn == true)
               {
                    showPopup = true;
                }
            }
            else
            {
                if (merger.LimitedModelUnlocked == true)
                {
                    showPopup = true;
                }
            }
        }
        else
        {
            // Other wise, we need to check if it is already unlocked
            if (merger.NormalUnlocked == true)
            {
                showPopup = true;
            }
        }

        if (showPopup == true)
        {
            // Show popup logic.
            OnClicked?.Invoke(this, onClickedArg);
        }
    }

    /// <summary>
    /// Carries the icon's mode, the Facebook flag and the merger, so Gallery can choose and fill
    /// the right popup.
    /// </summary>
    public class OnClickedArg : EventArgs
    {
        public bool iconIsSpecial;
        public bool mergerIsFacebookLimited;
        public Merger merger;
    }
}
