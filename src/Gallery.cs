using MyBox;
using UnityEngine;
using UnityEngine.UI;

using System;

/// <summary>
/// Shows the mergers from MergerDatabase in pages of nine, in normal or special mode, each mode
/// with its own icons, arrows and popup. Grid slot g on page p shows merger p·9+g. Slots past the
/// end get null and hide. In special mode, when the Facebook limited merger has a silhouette
/// sprite, it fills the slot just after the last database entry. Icon clicks come back here to open
/// the matching popup. The rack-limited toggle is stored in prefs and broadcast through a static
/// event.
/// </summary>
public class Gallery : MonoBehaviour
{
    /// <summary>
    /// Static, so listeners can subscribe without a Gallery reference. Handlers stay attached until
    /// unsubscribed.
    /// </summary>
    private static EventHandler<bool> OnLimitedBagOnRackToggled;

    private readonly int gridCountPerPage = 9;

    #region Common 

    [Separator("Limited Rack Toggle", true)]

    [SerializeField]
    private Toggle limitedDisplayOnRack;

    #endregion

    #region Normal Gallery References

    [Separator("Arrows", true)]

    [SerializeField]
    private GameObject normalGalleryLeftArrow;

    [SerializeField]
    private GameObject normalGalleryRightArrow;

    [SerializeField]
    private GameObject specialGalleryLeftArrow;

    [SerializeField]
    private GameObject specialGalleryRightArrow;

    [Separator("Pop up", true)]

    [SerializeField]
    private GalleryPopupPanel normalPopup;

    [SerializeField]
    private GalleryPopupPanel specialPopup;

    [Separator("Grid Icons", true)]

    [SerializeField]
    private GalleryIcon[] normalIcons;

    [SerializeField]
    private GalleryIcon[] specialIcons;

    #endregion
    #region References

    [Separator("Merger Database", true)]

    [SerializeField]
    private MergerDatabase mergerDb;

    [Separator("Limited Facebook Merger", true)]

    [SerializeField]
    private Merger limitedFacebookMerger;

    #endregion
    #region Private Variable

    private Merger[] allMergers;

    private bool isViewingSpecial = false;

    private int currentPage;
    private int maxPage;

    #endregion

    #region Awake and Start
    private void Awake()
    {
        allMergers = mergerDb.datas;
        // Integer division. With 20 mergers maxPage is 2, giving pages 0 to 2, and page 2 shows
        // indexes 18 and 19. With 18 mergers page 2 starts at index 18, so only the Facebook slot
        // in special mode can appear on it.
        maxPage = allMergers.Length / gridCountPerPage;

        int a = 0;

        // Every icon in both grids reports clicks to the same handler. The event arguments tell
        // the handler which popup to open.
        for(a = 0; a < normalIcons.Length; a++)
        {
            normalIcons[a].Subscribe_OnClicked(Icon_OnClicked_Handler);
        }

        for (a = 0; a < specialIcons.Length; a++)
        {
            specialIcons[a].Subscribe_OnClicked(Icon_OnClicked_Handler);
        }
    }

    private void Start()
    {
        limitedDisplayOnRack.isOn = MyPlayerPrefs.IsRackLimitedOn;
    }
    #endregion

    #region Private Functions

    private void OnEnable()
    {
        // Each time the gallery is enabled it returns to the first page of the current mode.
        SetPage(0);
    }

    private void InitialiseGrids()
    {
        if (isViewingSpecial)
        {
            // The Facebook slot is added only when the limited merger has a silhouette sprite
            // assigned.
            bool containsFacebookLimitedEdition = limitedFacebookMerger.silhouetteSprite != null;

            SetupIconsMerger(specialIcons, containsFacebookLimitedEdition);
        }
        else
        {
            SetupIconsMerger(normalIcons);
        }
    }

    // Whether is viewing normal or special, the setup logic basically is the same.
    private void SetupIconsMerger(GalleryIcon[] icons, bool getFacebookMerger = false)
    {
        for (int a = 0; a < icons.Length; a++)
        {
            // The getter should considers the current page and nullchecking
            Merger merger = GetMergerByPageAndIndex(a, getFacebookMerger);

            // The Facebook flag comes from reference equality with limitedFacebookMerger, so the
            // icon shows the silhouette or FB label only for that object.
            icons[a].Initialise(merger, merger == limitedFacebookMerger);
        }
    }

    private Merger GetMergerByPageAndIndex(int gridIndex, bool getFacebookMerger = false)
    {
        // The index of this grid's merger in the whole merger list
        int total = currentPage * gridCountPerPage + gridIndex;

        // Setup value
        Merger merger = null;

        // For example, page 1 and grid index 4 give index 13.
        if (total < allMergers.Length)
        {
            merger = allMergers[total];
        }

        // Even though the grid contains facebook merger,
        // It's still need to be the last grid in the merger grid
        else if (getFacebookMerger && total == allMergers.Length)
        {
            // Only the one index equal to the database length can hold the Facebook merger. Later
            // slots on that page stay empty.
            merger = limitedFacebookMerger;
        }

        return merger;
    }

    private void OpenNormalPopup(Merger merger)
    {
        normalPopup.Show(merger, false);
    }

    private void OpenSpecialPopup(Merger merger, bool isFacebookLimited)
    {
        specialPopup.Show(merger, isFacebookLimited);
    }

    /// <summary>
    /// Only the arrows of the current mode are changed. The other mode's arrows keep whatever state
    /// they had.
    /// </summary>
    private void ToggleLeftArrow(bool isFirstPage)
    {
        if(!isViewingSpecial)
        {
            normalGalleryLeftArrow.SetActive(!isFirstPage);
        }
        else
        {
            specialGalleryLeftArrow.SetActive(!isFirstPage);
        }
    }

    private void ToggleRightArrow(bool isLastPage)
    {
        if (!isViewingSpecial)
        {
            normalGalleryRightArrow.SetActive(!isLastPage);
        }
        else
        {
            specialGalleryRightArrow.SetActive(!isLastPage);
        }
    }

    private void SetPage(int index)
    {
        // Out-of-range pages are ignored, leaving the page and arrows unchanged.
        if (index > maxPage || index < 0) return;

        currentPage = index;

        ToggleLeftArrow(currentPage == 0);
        // With a single page (maxPage 0) both arrows are hidden.
        ToggleRightArrow(currentPage == maxPage);

        InitialiseGrids();
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Null mergers are ignored, although GalleryIcon already refuses to raise clicks for empty
    /// slots.
    /// </summary>
    private void Icon_OnClicked_Handler(object sender, GalleryIcon.OnClickedArg args)
    {
        if (args.merger != null)
        {
            if (args.iconIsSpecial)
            {
                OpenSpecialPopup(args.merger, args.mergerIsFacebookLimited);
            }
            else
            {
                OpenNormalPopup(args.merger);
            }
        }
    }

    #endregion
    #region Public Methods

    /// <summary>
    /// changeIndex is relative, such as -1 or +1. It uses the same bounds as SetPage, so a step
    /// past either end does nothing.
    /// </summary>
    public void ChangePage(int changeIndex)
    {
        // Change index = next or previous page
        if (currentPage + changeIndex > maxPage || currentPage + changeIndex < 0) return;

        currentPage += changeIndex;

        ToggleLeftArrow(currentPage == 0);
        ToggleRightArrow(currentPage == maxPage);

        InitialiseGrids();
    }

    public void ToggleIsViewingSpecial(bool state)
    {
        if(isViewingSpecial != state)
        {
            // Switching mode always returns to page 0. Requesting the mode already shown keeps the
            // current page.
            isViewingSpecial = state;
            SetPage(0);
        }
    }

    public void Invoke_OnLimitedBagOnRack(bool toggle)
    {
        // The preference is saved before broadcasting, so listeners that read MyPlayerPrefs see
        // the new value.
        MyPlayerPrefs.SetRackLimitedOn(toggle);

        OnLimitedBagOnRackToggled?.Invoke(this, toggle);
    }
    #endregion
    public static void Subscribe_OnLimitedBagOnRackToggled(EventHandler<bool> Handler)
    {
        OnLimitedBagOnRackToggled += Handler;
    }

    public static void Unsubscribe_OnLimitedBagOnRackToggled(EventHandler<bool> Handler)
    {
        OnLimitedBagOnRackToggled -= Handler;
    }
}
