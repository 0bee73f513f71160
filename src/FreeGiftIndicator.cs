/*
 * Keeps this object active only while the free gift is available, following FreeGiftInShop's
 * events and its IsAvailable value at Start.
 */
using UnityEngine;

public class FreeGiftIndicator : MonoBehaviour
{
    [SerializeField]
    private FreeGiftInShop freeGift;

    private void Awake()
    {
        // The handlers are added in Awake and never removed, so they still run while the object is
        // inactive. That is what lets the availability event reactivate it.
        freeGift.Subscribe_OnGiftBecomesAvailable(OnGiftBecomesAvailable_Handler);
        freeGift.Subscribe_OnGiftClaimed(OnGiftClaimed_Handler);
    }

    private void Start()
    {
        StartCheck();
    }

    private void StartCheck()
    {
        ToggleButton(freeGift.IsAvailable);
    }

    private void OnGiftClaimed_Handler(object sender, System.EventArgs args)
    {
        ToggleButton(false);
    }

    private void OnGiftBecomesAvailable_Handler(object sender, System.EventArgs args)
    {
        ToggleButton(true);
    }

    private void ToggleButton(bool available)
    {
        if(available)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
