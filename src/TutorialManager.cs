/*
 * Runs a chain of first-session tutorial steps over the shelf and idle box gameplay and records
 * completion in MyPlayerPrefs. When the merge tutorial is not done, Start hides extra bottom
 * buttons, zeroes the surprise roll chance and subscribes the step 1 handlers, while step 0 waits
 * for a camera resize. Each step shows a popup and sets Time.timeScale to 0; completion handlers
 * remove spent subscriptions and add the next ones, fixing the order greeting, press box, press
 * idle box, open another box, merge. The buy-merger step 5 starts only through the public
 * Tutorial5_Handler.
 */
using UnityEngine;
using UnityEngine.UI;
using MyBox;

public class TutorialManager : MonoBehaviour
{
    [SerializeField] private GameObject tutorialBlackBg;
    [SerializeField] private Image blackBgImage;
    [SerializeField] private TutorialPopup tutorialPopup;
    [SerializeField] private Camera worldCam;

    [Separator("Other references")]
    [SerializeField] IdleBox idleBox;
    [SerializeField] ShelfController shelfController;
    [SerializeField] GameCameraResizer cameraResizer;

    [Separator("Tutorial 0 - Greetings")]
    [SerializeField] PopupData t0_popupData;
    
    [Separator("Tutorial 1 - Press Box")]
    [SerializeField] PopupData t1_popupData;
    [SerializeField] RectTransform t1_hand;

    /// <summary>
    /// Viewport anchors of the box spawned in step 1, the end point of the step 4 hand sweep.
    /// </summary>
    private Vector2 firstMergerAnchorMin;
    private Vector2 firstMergerAnchorMax;

    [Separator("Tutorial 2 - Press Idle Box")]
    [SerializeField] PopupData t2_popupData;
    [SerializeField] RectTransform t2_hand;
    [SerializeField] GameObject t2_idleBox;
    [SerializeField] CanvasGroup bottomUiCanvasGroup;
    [SerializeField] CanvasGroup idleBoxCanvasGroup;
    [SerializeField] GameObject idleBoxDefaultHand;

    /// <summary>
    /// Hidden during the merge tutorial and shown again when step 4 completes.
    /// </summary>
    [SerializeField] GameObject[] bottomUiOtherButtons;

    [Separator("Tutorial 3 - Open Another Box")]
    [SerializeField] PopupData t3_popupData;

    /// <summary>
    /// Viewport anchors of the box spawned in step 3, the start point of that sweep.
    /// </summary>
    private Vector2 secondMergerAnchorMin;
    private Vector2 secondMergerAnchorMax;

    [Separator("Tutorial 4 - Merge Box")]
    [SerializeField] PopupData t4_popupData;
    [SerializeField] RectTransform t4_hand;
    [SerializeField] CanvasGroup topUiCanvasGroup;

    /// <summary>
    /// Sweep progress from 0 to just over 1, advanced in Update.
    /// </summary>
    private float lerpTimer;
    
    [Separator("Tutorial 5 - Buy Merger")]
    [SerializeField] PopupData t5_popupData;
    [SerializeField] RectTransform t5_hand;
    [SerializeField] Button shopButton;
    [SerializeField] CanvasGroup shopButtonCanvasGroup;
    [SerializeField] MergeInputManager mergeInputManager;



    private void Start()
    {
        // Merge done but buy-merger not done leaves this object active, waiting for
        // Tutorial5_Handler.
        if (MyPlayerPrefs.IsMergeTutorialDone)
        {
            // MERGE TUTORIAL DONE

            // BUY MERGER TUTORIAL ALSO DONE
            if (MyPlayerPrefs.IsBuyMergerTutorialDone)
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            // MERGE TUTORIAL NOT DONE

            shelfController.SetSurpriseRollChance(0);
            
            idleBox.SetTimer(9.4f);

            // Two handlers per event: one shows the popup and pauses, the other places the hand;
            // step 2 is queued on the same merger-spawn event that ends step 1.
            shelfController.Subscribe_OnBoxSpawn(Tutorial1_Handler);
            shelfController.Subscribe_OnBoxSpawn(Tutorial1HandPositioning_Handler);
            shelfController.Subscribe_OnMergerSpawned(Tutorial1Complete_Handler);
            shelfController.Subscribe_OnMergerSpawned(Tutorial2_Handler);

            for (int j = 0; j < bottomUiOtherButtons.Length; j++)
            {
                bottomUiOtherButtons[j].SetActive(false);
            }
            
            // Step 0 fires on a camera resize and stays subscribed until its close button is
            // pressed.
            cameraResizer.SubscribeOnCameraResized(Tutorial0_Handler);
        }
    }

    private void Update()
    {
        // Sweeps the step 4 hand from the second box to the first using unscaled time, so it moves
        // while Time.timeScale is 0. Dividing by 1.5 makes one sweep last 1.5 seconds: at 60 fps
        // each frame adds about 0.011, and after about 90 frames lerpTimer passes 1 and wraps to
        // 0.
        if (t4_hand.gameObject.activeInHierarchy)
        {
            lerpTimer += Time.unscaledDeltaTime / 1.5f;
            
            t4_hand.anchorMin = Vector2.Lerp(secondMergerAnchorMin, firstMergerAnchorMin, lerpTimer);
            t4_hand.anchorMax = Vector2.Lerp(secondMergerAnchorMax, firstMergerAnchorMax, lerpTimer);
            t4_hand.anchoredPosition = new Vector2(0, 0);

            if (lerpTimer > 1.0f)
            {
                lerpTimer = 0;
            }
        }
    }

    private void ShowTutorial(PopupData popupData, UnityEngine.Events.UnityAction action)
    {
        tutorialPopup.Show(popupData, action);
        tutorialBlackBg.SetActive(true);
        // The dark image is drawn only for popups with a close action; the others end through
        // gameplay events, with the background object active but its image off.
        blackBgImage.enabled = action != null;
    }

    // Utilities
    private void SetUiBasedOnWorldObject(RectTransform uiRect, Transform worldObject, Camera cam)
    {
        // Assigning to Vector2 drops z. Viewport points run from (0,0) bottom-left to (1,1)
        // top-right, so using one as both anchors with a zero offset pins the UI over the object;
        // an object at screen centre gives anchors (0.5,0.5).
        Vector2 worldPos = worldObject.position;
        Vector2 screenPos = cam.WorldToViewportPoint(worldPos);
                            
        uiRect.anchorMin = screenPos;
        uiRect.anchorMax = screenPos;
        uiRect.anchoredPosition = new Vector2(0, 0);
    }

    // Tutorial Event Methods
    private void Tutorial0_Handler(object sender, System.EventArgs args)
    {
        ShowTutorial(t0_popupData, Tutorial0Complete_Handler);

        Time.timeScale = 0;
    }

    private void Tutorial0Complete_Handler()
    {
        cameraResizer.UnsubscribeOnCameraResized(Tutorial0_Handler);

        Time.timeScale = 1;
    }

    private void Tutorial1_Handler(object sender, System.EventArgs args)
    {
        ShowTutorial(t1_popupData, action: null);
        t1_hand.gameObject.SetActive(true);
        Time.timeScale = 0;
    }

    /// <summary>
    /// Runs on each box spawn while step 1 is subscribed; the last spawn before the merger sets the
    /// anchors the step 4 sweep ends on.
    /// </summary>
    private void Tutorial1HandPositioning_Handler(object sender, OnBoxSpawnedArgs args)
    {
        SetUiBasedOnWorldObject(t1_hand, args.spawnedSlot.transform, worldCam);

        firstMergerAnchorMin = t1_hand.anchorMin;
        firstMergerAnchorMax = t1_hand.anchorMax;
    }

    /// <summary>
    /// Removes all four step 1 subscriptions, including Tutorial2_Handler, so neither reacts to
    /// later spawns.
    /// </summary>
    private void Tutorial1Complete_Handler(object sender, OnMergedArgs args)
    {
        t1_hand.gameObject.SetActive(false);

        shelfController.Unsubscribe_OnBoxSpawn(Tutorial1_Handler);
        shelfController.Unsubscribe_OnBoxSpawn(Tutorial1HandPositioning_Handler);
        shelfController.Unsubscribe_OnMergerSpawned(Tutorial1Complete_Handler);
        shelfController.Unsubscribe_OnMergerSpawned(Tutorial2_Handler);
    }



    /// <summary>
    /// Lets the idle box ignore the bottom UI group so it stays usable, hides its default hand, and
    /// waits for the fasten-timer button.
    /// </summary>
    private void Tutorial2_Handler(object sender, OnMergedArgs args)
    {
        ShowTutorial(t2_popupData, action: null);
        t2_hand.gameObject.SetActive(true);

        t2_idleBox.gameObject.SetActive(true);
        bottomUiCanvasGroup.alpha = 1;
        idleBoxCanvasGroup.ignoreParentGroups = true;
        idleBoxDefaultHand.SetActive(false);

        idleBox.Subscribe_OnFastenTimerButtonClicked(Tutorial2Complete_Handler);

        Time.timeScale = 0;
    }

    /// <summary>
    /// Queues step 3 on the next box spawn and step 4 on the next merger spawn, then resumes time.
    /// </summary>
    private void Tutorial2Complete_Handler(object sender, System.EventArgs args)
    {
        t2_hand.gameObject.SetActive(false);
        t2_idleBox.gameObject.SetActive(false);

        idleBox.Unsubscribe_OnFastenTimerButtonClicked(Tutorial2Complete_Handler);

        shelfController.Subscribe_OnBoxSpawn(Tutorial3_Handler);
        shelfController.Subscribe_OnBoxSpawn(Tutorial3HandPositioning_Handler);
        shelfController.Subscribe_OnMergerSpawned(Tutorial3Complete_Handler);
        shelfController.Subscribe_OnMergerSpawned(Tutorial4_Handler);

        Time.timeScale = 1;
    }


    /// <summary>
    /// Points both hands at the new box; t1_hand guides step 3, and its anchors become the start of
    /// the step 4 sweep.
    /// </summary>
    private void Tutorial3HandPositioning_Handler(object sender, OnBoxSpawnedArgs args)
    {
        SetUiBasedOnWorldObject(t1_hand, args.spawnedSlot.transform, worldCam);
        SetUiBasedOnWorldObject(t4_hand, args.spawnedSlot.transform, worldCam);

        secondMergerAnchorMin = t1_hand.anchorMin;
        secondMergerAnchorMax = t1_hand.anchorMax;
    }

    private void Tutorial3_Handler(object sender, System.EventArgs args)
    {
        ShowTutorial(t3_popupData, action: null);
        t1_hand.gameObject.SetActive(true);

        // Returns the idle box to the bottom group's settings.
        idleBoxCanvasGroup.ignoreParentGroups = false;

        Time.timeScale = 0;
    }

    private void Tutorial3Complete_Handler(object sender, OnMergedArgs args)
    {
        t1_hand.gameObject.SetActive(false);

        shelfController.Unsubscribe_OnBoxSpawn(Tutorial3_Handler);
        shelfController.Unsubscribe_OnBoxSpawn(Tutorial3HandPositioning_Handler);
        shelfController.Unsubscribe_OnMergerSpawned(Tutorial3Complete_Handler);
        shelfController.Unsubscribe_OnMergerSpawned(Tutorial4_Handler);
    }


    private void Tutorial4_Handler(object sender, System.EventArgs args)
    {
        ShowTutorial(t4_popupData, action: null);
        t4_hand.gameObject.SetActive(true);

        // Static merge event on ShelfSlotBehavior; Tutorial4Complete_Handler unsubscribes it.
        ShelfSlotBehavior.Subscribe_OnMerged(Tutorial4Complete_Handler);

        Time.timeScale = 0;
    }

    /// <summary>
    /// Ends the merge tutorial: restores top and bottom UI, sets the surprise roll chance to 5,
    /// brings back the hidden buttons and records completion before resuming time.
    /// </summary>
    private void Tutorial4Complete_Handler(object sender, OnMergedArgs args)
    {
        t4_hand.gameObject.SetActive(false);
        tutorialPopup.Hide();

        bottomUiCanvasGroup.interactable = true;
        topUiCanvasGroup.alpha = 1;
        topUiCanvasGroup.interactable = true;
        shelfController.SetSurpriseRollChance(5);

        for (int j = 0; j < bottomUiOtherButtons.Length; j++)
        {
            bottomUiOtherButtons[j].SetActive(true);
        }

        ShelfSlotBehavior.Unsubscribe_OnMerged(Tutorial4Complete_Handler);
        MergeTutorialCompleted();

        Time.timeScale = 1;
    }

    /// <summary>
    /// Undoes each change made by Tutorial5_Handler and removes its own click listener so later
    /// shop clicks don't run it again.
    /// </summary>
    private void Tutorial5Complete_Handler()
    {
        t5_hand.gameObject.SetActive(false);
        tutorialPopup.Hide();

        topUiCanvasGroup.interactable = true;
        bottomUiCanvasGroup.interactable = true;
        mergeInputManager.enabled = true;

        shopButtonCanvasGroup.ignoreParentGroups = false;

        shopButton.onClick.RemoveListener(Tutorial5Complete_Handler);

        BuyMergerTutorialCompleted();

        Time.timeScale = 1;
    }

    private void MergeTutorialCompleted()
    {
        MyPlayerPrefs.SetMergeTutorialDone(true);
    }

    private void BuyMergerTutorialCompleted()
    {
        MyPlayerPrefs.SetBuyMergerTutorialDone(true);
        // Deactivating the object also stops Update.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Marks the merge tutorial done on any quit, so a session that quits mid-tutorial skips those
    /// steps at the next Start.
    /// </summary>
    private void OnApplicationQuit()
    {
        MyPlayerPrefs.SetMergeTutorialDone(true);
    }

    /// <summary>
    /// Public entry for step 5. Top and bottom groups and merge input are disabled while the shop
    /// button's group ignores its parents, so the shop button is not disabled with them; its click
    /// runs Tutorial5Complete_Handler.
    /// </summary>
    public void Tutorial5_Handler()
    {
        ShowTutorial(t5_popupData, action: null);
        t5_hand.gameObject.SetActive(true);

        topUiCanvasGroup.interactable = false;
        bottomUiCanvasGroup.interactable = false;
        mergeInputManager.enabled = false;

        shopButtonCanvasGroup.ignoreParentGroups = true;

        shopButton.onClick.AddListener(Tutorial5Complete_Handler);

        Time.timeScale = 0;
    }
}
