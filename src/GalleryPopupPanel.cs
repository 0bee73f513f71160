/*
 * Shows one merger model in a popup, spins it on its own, and lets the player drag to turn it, tap
 * to toggle it, and step to the next or previous unlocked merger. Show loads the database, sets
 * the viewing level (which finds the neighbours and toggles the arrows), fills the text and spawns
 * the model. The previous and next methods repeat those steps for the stored neighbours. Update
 * reads touch input each frame against a raycast limited to the layer the model is moved onto, and
 * Hide gives the gallery back its arrows, tabs and unlit state.
 */
using MyBox;
using UnityEngine;
using UnityEngine.UI;

public class GalleryPopupPanel : MonoBehaviour
{
    [SerializeField] private float                 autoRotationSpeed           = 60f;
    [SerializeField] private float                 dragThreshold               = 50f;
    /// <summary>
    /// A touch counts as a tap only when it is released within this many seconds and has not moved
    /// past dragThreshold.
    /// </summary>
    [SerializeField] private float                 maxHoldTimeToDetectAsClick  = 0.15f;
    /// <summary>
    /// Picks limitedModel and the LimitedModelUnlocked flag instead of model and NormalUnlocked,
    /// both for spawning and for finding neighbours.
    /// </summary>
    [SerializeField] private bool                  isSpecial;
    [SerializeField][Separator("Lighting")] private Light showLight;
    
    [SerializeField]
    [Separator("Panel Objects")] private Text      mergerNameText;
    [SerializeField] private              Text     mergerIndexText;
    [SerializeField]                      private GameObject levelText;
    [SerializeField]                      private Transform  mergerModelSpawnParent;
    [SerializeField] private GameObject m_LeftArrow;
    [SerializeField] private GameObject m_RightArrow;

    [SerializeField][Separator("Gallery Objects")] private GameObject          leftArrow;
    [SerializeField] private                               GameObject          rightArrow;
    [SerializeField] private                               GameObject          normalTab;
    [SerializeField] private                               GameObject          specialTab;

    /// <summary>
    /// The spawned model's whole hierarchy is moved to this layer, and Start turns it into the
    /// raycast mask.
    /// </summary>
    private readonly int                       detailMergerLayer = 10;
    /// <summary>
    /// The level is 1-based and read by both neighbour searches; it stays -1 until Show sets it.
    /// </summary>
    private          int                       viewingMergerLevel = -1;
    [SerializeField]
    [Separator("Interaction with Merger")] private Camera camera;
    
    private Vector2       touchStartPos;
    private Vector2       currentTouchPos;
    private Vector2       previousTouchPos;
    private float         touchDuration;
    private bool          manualRotation;
    private bool          touched;
    
    private int           detailMergerLayerBit;
    private GameObject    currentMergerModel;
    private GalleryDetailObjectBehaviour currentMergerModelBehaviour;
    private MergerDatabase mergerDb;
    private Merger        nextMerger;
    private Merger        previousMerger;

    private bool DragMoreThanThreshold => Vector2.Distance(TouchDetect.TouchPosition, touchStartPos) > dragThreshold;

    private Merger PreviousUnlockedMerger
    {
        get
        {
            if (viewingMergerLevel == 1)
                return null;

            var mergers = mergerDb.datas;
            // Array position i is treated as level i+1, so the scan starts one level below the
            // current one. For example, viewing level 5 checks indices 3, 2, 1 and 0 (levels 4 to
            // 1) and returns the nearest one that is unlocked.
            for (var i = viewingMergerLevel - 2; i >= 0; i--)
            {
                var merger = mergers[i];
                if (!isSpecial)
                {
                    if (merger.NormalUnlocked)
                        return merger;
                }
                else
                {
                    if (merger.LimitedModelUnlocked)
                        return merger;
                }
            }

            return null;
        }
    }

    private Merger NextUnlockedMerger
    {
        get
        {
            var mergers = mergerDb.datas;
            if (viewingMergerLevel == mergers.Length)
                return null;

            // Index viewingMergerLevel is the level just above the current one. For example,
            // viewing level 5 starts at index 5 (level 6) and walks upward.
            for (var i = viewingMergerLevel; i < mergers.Length; i++)
            {
                var merger = mergers[i];
                if (!isSpecial)
                {
                    if (merger.NormalUnlocked)
                        return merger;
                }
                else
                {
                    if (merger.LimitedModelUnlocked)
                        return merger;
                }
            }

            return null;
        }
    }

    private void Start()
    {
        detailMergerLayerBit = 1 << detailMergerLayer;
    }
    
    private void Update()
    {
        if (TouchDetect.TouchStart())
        {
            var ray = TouchDetect.RayFromScreenToTouchPosition(camera);
            // Only touches that land on the model start an interaction, so taps on other UI do not
            // rotate or toggle it.
            if (Physics.Raycast(ray, out var hit, Mathf.Infinity, detailMergerLayerBit))
            {
                touchStartPos = TouchDetect.TouchPosition;
                currentTouchPos = touchStartPos;
                touched = true;
                touchDuration = 0;
            }
        }

        if (touched && TouchDetect.Touching())
        {
            touchDuration += Time.deltaTime;

            if (!manualRotation)
            {
                // A drag turns into rotation only after it crosses the threshold. previousTouchPos
                // is set at that point so the first delta is measured from there, with no jump
                // from the start point.
                if (DragMoreThanThreshold)
                {
                    manualRotation = true;
                    previousTouchPos = TouchDetect.TouchPosition;
                }
            }
            else
            {
                currentTouchPos = TouchDetect.TouchPosition;
                var delta = currentTouchPos - previousTouchPos;
                // Horizontal movement in screen units is used directly as degrees around the world
                // Y axis. For example, a 20-unit move gives a -20 degree turn.
                mergerModelSpawnParent.Rotate(new Vector3(0, -delta.x), Space.World);
                previousTouchPos = currentTouchPos;
            }
        }

        if (touched && TouchDetect.TouchEnd())
        {
            //Detect object or rotation
            if (touchDuration < maxHoldTimeToDetectAsClick && !DragMoreThanThreshold)
            {
                currentMergerModelBehaviour.ToggleObjectState();
            }
            //Stop touching
            touched = false;
            // Clearing manualRotation lets the automatic spin in the next block resume.
            manualRotation = false;
        }
        
        // At the default 60 the model turns 60 degrees per second. The spin pauses only while a
        // drag rotation is active.
        if (!manualRotation)
            mergerModelSpawnParent.Rotate(new Vector3(0, autoRotationSpeed * Time.deltaTime), Space.World);
    }

    /// <summary>
    /// The whole hierarchy is changed so that colliders on child objects also match the raycast
    /// mask.
    /// </summary>
    private void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (null == obj)
            return;

        obj.layer = newLayer;
        
        foreach (Transform tr in obj.transform)
        {
            if (null == tr)
                continue;
            SetLayerRecursively(tr.gameObject,newLayer);
        }
    }

    private void CreateMergerModel(Merger merger)
    {
        if (currentMergerModel != null)
            Destroy(currentMergerModel);

        currentMergerModel = Instantiate(isSpecial ? merger.limitedModel : merger.model, mergerModelSpawnParent);
        // The model is spawned slightly below the parent's pivot, and the parent is what gets
        // rotated.
        currentMergerModel.transform.localPosition = new Vector3(0, -0.075f, 0);
        SetLayerRecursively(currentMergerModel, detailMergerLayer);
        var animator = currentMergerModel.GetComponent<Animator>();
        if (animator == null)
            animator = currentMergerModel.AddComponent<Animator>();
        animator.runtimeAnimatorController = merger.animatorController;
        // A new behaviour is added to every new model, and the tap in Update toggles only the
        // current one.
        currentMergerModelBehaviour = currentMergerModel.AddComponent<GalleryDetailObjectBehaviour>();
    }

    private void ToggleArrow()
    {
        m_LeftArrow.SetActive(previousMerger != null);
        m_RightArrow.SetActive(nextMerger != null);
    }

    private void FindNextAndPreviousMerger()
    {
        previousMerger = PreviousUnlockedMerger;
        nextMerger = NextUnlockedMerger;
        ToggleArrow();
    }

    /// <summary>
    /// The level must be stored before the neighbour properties run, because both of them read
    /// viewingMergerLevel.
    /// </summary>
    private void SetViewingLevel(int level)
    {
        viewingMergerLevel = level;
        FindNextAndPreviousMerger();
    }

    private void UpdateTextUi(Merger merger, bool isFacebookLimited = false)
    {
        levelText.SetActive(!isFacebookLimited);
        // In the limited case the level label is hidden and the index shows "FB" instead of the
        // level number.
        mergerIndexText.text = !isFacebookLimited ? merger.level.ToString() : "FB";
        mergerNameText.text = merger.name;
    }

    public void Show(Merger merger, bool isFacebookLimited = false)
    {
        // The database is loaded lazily here, before the null check, because the neighbour
        // searches in SetViewingLevel depend on it.
        if(mergerDb == null)
            mergerDb = (MergerDatabase)JsonDatabase<Merger>.Instance;

        if (merger == null)
            return;
        
        gameObject.SetActive(true);
        // The gallery's own arrows and tabs are hidden while the popup is open, and Hide turns
        // them back on.
        leftArrow.SetActive(false);
        rightArrow.SetActive(false);
        normalTab.SetActive(false);
        specialTab.SetActive(false);
        showLight.gameObject.SetActive(true);
        SetViewingLevel(merger.level);
        UpdateTextUi(merger, isFacebookLimited);
        CreateMergerModel(merger);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        leftArrow.SetActive(true);
        rightArrow.SetActive(true);
        normalTab.SetActive(true);
        specialTab.SetActive(true);
        showLight.gameObject.SetActive(false);
    }

    public void ShowPreviousMerger()
    {
        if (previousMerger != null)
        {
            CreateMergerModel(previousMerger);
            // Navigating always passes false, so the level label and number come back even if the
            // popup was first opened in the limited mode.
            UpdateTextUi(previousMerger, false);
            SetViewingLevel(previousMerger.level);
        }
    }

    public void ShowNextMerger()
    {
        if (nextMerger != null)
        {
            CreateMergerModel(nextMerger);
            UpdateTextUi(nextMerger, false);
            SetViewingLevel(nextMerger.level);
        }
    }
}
