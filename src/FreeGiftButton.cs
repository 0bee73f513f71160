/*
 * Keeps the shop's free-gift button in step with FreeGiftInShop. While the gift is available, the
 * button is interactable, shows the active sprite, runs its animator and plays the icon's Shake
 * state. Otherwise it shows the inactive sprite, stops the animator and plays Idle. It subscribes
 * in Awake, so it catches the availability event that FreeGiftInShop raises in its Start.
 */
using MyBox;
using UnityEngine;
using UnityEngine.UI;

public class FreeGiftButton : MonoBehaviour
{
    [Separator("Button Component Reference")]

    [SerializeField]    
    private Animator anim;

    [SerializeField]
    private Button button;

    [SerializeField]
    private Image buttonImage;

    [Separator("Free Gift Reference")]

    [SerializeField]
    private FreeGiftInShop freeGift;

    [SerializeField]
    private Animator iconAnim;

    [Separator("Sprites For Button State.")]

    [SerializeField]
    private Sprite activeSprite;

    [SerializeField]
    private Sprite inactiveSprite;

    #region Initial Check

    private void Awake()
    {
        // Scene objects all run Awake before any Start, so these handlers are attached before
        // FreeGiftInShop.Start can invoke the availability event.
        freeGift.Subscribe_OnGiftBecomesAvailable(OnGiftBecomesAvailable_Handler);
        freeGift.Subscribe_OnGiftClaimed(OnGiftClaimed_Handler);
    }

    private void Start()
    {
        StartCheck();
    }

    private void StartCheck()
    {
        // IsAvailable is set in FreeGiftInShop.Awake, so this reads the right state whichever
        // Start runs first.
        ToggleButton(freeGift.IsAvailable);
    }

    #endregion

    #region Event Handler

    private void OnGiftClaimed_Handler(object sender, System.EventArgs args)
    {
        ToggleButton(false);
    }

    private void OnGiftBecomesAvailable_Handler(object sender, System.EventArgs args)
    {
        ToggleButton(true);
    }

    #endregion

    private void ToggleButton(bool toggle)
    {
        if (toggle)
        {
            button.interactable = true;
            buttonImage.sprite = activeSprite;
            anim.enabled = true;
            // A normalized time of 0 restarts the state from its beginning even if it is already
            // playing.
            iconAnim.Play("Shake", 0, 0f);
        }
        else
        {
            button.interactable = false;
            buttonImage.sprite = inactiveSprite;
            anim.enabled = false;
            iconAnim.Play("Idle", 0, 0f);
        }
    }
}
