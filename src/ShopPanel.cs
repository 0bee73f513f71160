/*
 * Fills the shop list once at start-up: one listing prefab per merger entry after index 0 whose
 * unlockLevel does not exceed the database's max level. Each listing is handed its merger and the
 * shared enabled and disabled button sprites. Instance is set only by the first ShopPanel to wake.
 */
using UnityEngine;

public class ShopPanel : MonoBehaviour
{
    [SerializeField] private Transform listingParent;
    [SerializeField] private GameObject listingPrefabs;

    [SerializeField] private Sprite buttonEnabledSprite;
    [SerializeField] private Sprite buttonDisabledSprite;

    public static ShopPanel Instance { get; private set; }

    private Merger[] mergers;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    void Start()
    {
        mergers = JsonDatabase<Merger>.Instance.datas;

        // Starts at 1, so the first database entry never gets a listing.
        for (int i = 1; i < mergers.Length; i++)
        {
            if (mergers[i].unlockLevel <= ((MergerDatabase)JsonDatabase<Merger>.Instance).GetMaxLevel())
            {
                GameObject _listing = Instantiate(listingPrefabs, listingParent);
                _listing.GetComponent<ShopPanelListing>().Spawn(mergers[i], buttonEnabledSprite, buttonDisabledSprite);
            }
        }
    }
}
