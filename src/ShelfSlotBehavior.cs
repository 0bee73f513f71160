/*
 * Runs one shelf slot in a merge grid: it tracks whether the slot holds a merger object or a
 * merger box, and it resolves a drop onto the slot as a move, a swap or a merge. A merge levels up
 * this slot's merger, frees the source slot and raises the static OnMerged event with the
 * gold-per-second change. Slot membership is reported to ShelfController.Instance at each spawn,
 * move and free. Movement and scaling are animated by coroutines whose handles live in fields, so
 * starting one kind again stops the run of that kind already in flight.
 */
using System.Collections;
using UnityEngine;

public class ShelfSlotBehavior : MonoBehaviour
{
    /// <summary>
    /// Static and shared by every slot; subscribers receive the slot that merged as the sender.
    /// </summary>
    private static System.EventHandler<OnMergedArgs> OnMerged;

    [SerializeField] private int levelRequired;

    public MergerBoxBehaviour currentMergerBox;
    public GameObject currentMergerObj;

    /// <summary>
    /// True while the slot holds either a merger object or a box; ProcessInput branches on this
    /// first.
    /// </summary>
    public bool occupied;
    /// <summary>
    /// Set by DelayLevelUp and AutoMerging, and cleared at the end of their coroutines.
    /// </summary>
    public bool automating;
    public bool picking;

    Merger currentMerger;

    /// <summary>
    /// One handle per animation kind, so LevelUp, DelayLevelUp, Merging, AutoMerging and SnapPos
    /// each stop their own previous run before starting again.
    /// </summary>
    private Coroutine runningLevelUpCorou;
    private Coroutine runningDelayLevelUpCorou;
    private Coroutine runningMergingCorou;
    private Coroutine runningAutoMergingCorou;
    private Coroutine runningSnapPosCorou;

    private MergerDatabase mergerDb;
    /// <summary>
    /// A single args instance is created in Start and then overwritten on every raise, so a handler
    /// that keeps the reference sees later merges' values.
    /// </summary>
    private OnMergedArgs onMergedArgs;

    void Start()
    {
        mergerDb = (MergerDatabase)JsonDatabase<Merger>.Instance;
        onMergedArgs = new OnMergedArgs();
    }

    IEnumerator LevelUpCorou(int _newLevel)
    {
        // The scale is captured before shrinking so the object can grow back to it after its data
        // is swapped to the new level.
        Vector3 oriScale = currentMergerObj.transform.localScale;

        yield return StartCoroutine(SnapScale(currentMergerObj.transform, oriScale, new Vector3(0, 0, 0), 0.05f));

        Merger newMerger = mergerDb.GetMergerByLevel(_newLevel);

        SpawnMerger(currentMergerObj, newMerger);

        // Raised while the object is still at zero scale, after SpawnMerger has applied the new
        // level's data.
        Invoke_OnMerged(GetCpsChange(_newLevel), newMerger);

        yield return StartCoroutine(SnapScale(currentMergerObj.transform, new Vector3(0, 0, 0), oriScale, 0.1f));
    }

    IEnumerator DelayLevelUpCorou(int _newLevel, float delay = 0.5f)
    {
        Vector3 oriScale = currentMergerObj.transform.localScale;

        yield return new WaitForSeconds(delay);

        yield return StartCoroutine(SnapScale(currentMergerObj.transform, oriScale, new Vector3(0, 0, 0), 0.05f));

        GlobalParticleManager.Instance.PlayMergingParticle(transform.position);

        SpawnMerger(currentMergerObj, mergerDb.GetMergerByLevel(_newLevel));

        Invoke_OnMerged(GetCpsChange(_newLevel), mergerDb.GetMergerByLevel(_newLevel));

        yield return StartCoroutine(SnapScale(currentMergerObj.transform, new Vector3(0, 0, 0), oriScale, 0.1f));

        automating = false;
    }

    /// <summary>
    /// This runs on the source slot's coroutine host. That slot is freed and registered as open at
    /// once, before the shrink, so the grid can reuse it during the animation.
    /// </summary>
    IEnumerator MergingCorou(ShelfSlotBehavior _oldSlot, GameObject _mergerObj)
    {
        ShelfController.Instance.AddOpenSlot(_oldSlot);
        _oldSlot.OpenSlot();

        yield return StartCoroutine(SnapScale(_mergerObj.transform, _mergerObj.transform.localScale, new Vector3(0, 0, 0), 0.1f));

        _mergerObj.GetComponent<MergerBehavior>().Release();
    }

    IEnumerator AutoMergingCorou(ShelfSlotBehavior _oldSlot, GameObject _mergerObj, Vector3 _destination)
    {
        float lerpDuration = 0.5f;
        float scaleSpeed = 0.1f;

        // The object travels to _destination over 0.5 s and then shrinks over 0.1 s. The source
        // slot is freed only after both animations finish.
        yield return StartCoroutine(SnapPosCorou(_mergerObj.transform, _mergerObj.transform.position, _destination, lerpDuration));
        yield return StartCoroutine(SnapScale(_mergerObj.transform, _mergerObj.transform.localScale, new Vector3(0, 0, 0), scaleSpeed));

        ShelfController.Instance.AddOpenSlot(_oldSlot);
        _oldSlot.OpenSlot();

        automating = false;

        _mergerObj.GetComponent<MergerBehavior>().Release();
    }

    IEnumerator SnapPosCorou(Transform _transform, Vector3 _origin, Vector3 _destination, float _lerpDuration, System.Action _lerpDone = null)
    {
        float i = 0.0f;
        float rate = 1.0f / _lerpDuration;

        // i grows by unscaledDeltaTime / _lerpDuration each frame, so the tween ignores
        // Time.timeScale. For example, 0.1 s at 60 fps moves i by about 0.167 per frame, taking
        // about 6 frames. SmoothStep clamps i to 1, so the last frame lands exactly on
        // _destination.
        while (i < 1.0f)
        {
            i += Time.unscaledDeltaTime * rate;
            _transform.position = Vector3.Lerp(_origin, _destination, Mathf.SmoothStep(0, 1, i));
            yield return null;
        }

        _lerpDone?.Invoke();
    }

    IEnumerator SnapScale(Transform _transform, Vector3 _origin, Vector3 _destination, float _lerpDuration, System.Action _lerpDone = null)
    {
        float i = 0.0f;
        float rate = 1.0f / _lerpDuration;

        while (i < 1.0f)
        {
            i += Time.unscaledDeltaTime * rate;
            _transform.localScale = Vector3.Lerp(_origin, _destination, Mathf.SmoothStep(0, 1, i));
            yield return null;
        }

        _lerpDone?.Invoke();
    }

    double GetCpsChange(int newLevel)
    {
        // Multiplication binds first, so this is the new level's rate minus twice the old level's
        // rate. For example, level 4 at 10 and level 3 at 4 gives 10 - 4*2 = 2, the net gain from
        // replacing two level-3 mergers with one level-4.
        return mergerDb.GetMergerByLevel(newLevel).GoldPerSecond - mergerDb.GetMergerByLevel(newLevel - 1).GoldPerSecond * 2;
    }

    void Invoke_OnMerged(double cpsValueChange, Merger merger)
    {
        onMergedArgs.CPSValueChange = cpsValueChange;
        onMergedArgs.resultMerger = merger;
        onMergedArgs.resultMergerPosition = transform.position;
        OnMerged?.Invoke(this, onMergedArgs);
    }

    #region Sub/Unsub
    public static void Subscribe_OnMerged(System.EventHandler<OnMergedArgs> Handler)
    {
        OnMerged += Handler;
    }

    public static void Unsubscribe_OnMerged(System.EventHandler<OnMergedArgs> Handler)
    {
        OnMerged -= Handler;
    }
    #endregion

    #region Slot Counter
    /// <summary>
    /// Places an existing merger object on this slot, marks the slot occupied and reports it as
    /// closed.
    /// </summary>
    public void SpawnMerger(GameObject _mergerObj)
    {
        CloseSlot(_mergerObj);
        _mergerObj.transform.position = gameObject.transform.position;
        ShelfController.Instance.AddCloseSlot(this);
    }

    /// <summary>
    /// Used when a merger comes out of this slot's box. The box reference is cleared so later drops
    /// treat the slot as holding a merger, and the object is reset to unit scale and activated.
    /// </summary>
    public void SpawnMergerFromBox(GameObject _mergerObj)
    {
        CloseSlot(_mergerObj);

        currentMergerBox = null;

        currentMergerObj.transform.position = gameObject.transform.position;
        currentMergerObj.transform.localScale = new Vector3(1, 1, 1);
        currentMergerObj.SetActive(true);

        ShelfController.Instance.AddCloseSlot(this);
    }

    /// <summary>
    /// Reuses the same GameObject with new Merger data rather than creating one, which is how
    /// LevelUpCorou and DelayLevelUpCorou change level.
    /// </summary>
    void SpawnMerger(GameObject _mergerObj, Merger _merger)
    {
        currentMergerObj = _mergerObj;

        _mergerObj.transform.position = gameObject.transform.position;
        _mergerObj.GetComponent<MergerBehavior>().Setup(_merger);

        ShelfController.Instance.AddCloseSlot(this);

        CloseSlot(_mergerObj);
    }

    public void SpawnBox(MergerBoxBehaviour _mergerBox)
    {
        // Sets the box reference and the occupied flag but leaves currentMergerObj as it was.
        CloseSlotWithBox(_mergerBox);
        _mergerBox.transform.position = gameObject.transform.position;
        _mergerBox.gameObject.SetActive(true);

        ShelfController.Instance.AddCloseSlot(this);
    }
    #endregion

    public void ChangeSlot(ShelfSlotBehavior _oldSlot, ShelfSlotBehavior _newSlot, GameObject _mergerObj)
    {
        // ShelfController is told about the move first; then the new slot takes the object and the
        // old slot is emptied.
        ShelfController.Instance.ChangeSlot(_oldSlot, _newSlot);

        _newSlot.CloseSlot(_mergerObj);
        _oldSlot.OpenSlot();
    }

    /// <summary>
    /// Only merges: any drop that cannot merge is animated back to _objOriPos, and the method
    /// returns false. A merge needs this slot to hold a merger (not a box) of the same level, below
    /// the database's max level, coming from a different slot.
    /// </summary>
    public bool ProcessMergeOnly(ShelfSlotBehavior _oldSlot, GameObject _mergerObj, Vector3 _objOriPos)
    {
        Merger currentMerger = _mergerObj.GetComponent<MergerBehavior>().merger;

        if (occupied && currentMergerBox == null)
        {
            Merger occupiedMerger = currentMergerObj.GetComponent<MergerBehavior>().merger;

            if (currentMerger.level == occupiedMerger.level && currentMerger.level < mergerDb.GetMaxLevel() && _oldSlot != this)
            {
                int comingInLevel = _mergerObj.GetComponent<MergerBehavior>().merger.level;

                LevelUp(comingInLevel + 1);
                _oldSlot.Merging(_oldSlot, _mergerObj);

                GlobalParticleManager.Instance.PlayMergingParticle(transform.position);

                return true;
            }
            else
            {
                _oldSlot.SnapPos(_mergerObj.transform, _mergerObj.transform.position, _objOriPos, 0.1f);

                return false;
            }
        }
        else
            _oldSlot.SnapPos(_mergerObj.transform, _mergerObj.transform.position, _objOriPos, 0.1f);

        return false;
    }

    public bool ProcessInput(ShelfSlotBehavior _oldSlot, GameObject _mergerObj, Vector3 _objOriPos)
    {
        Merger currentMerger = _mergerObj.GetComponent<MergerBehavior>().merger;

        // An empty slot takes the object: it slides here and the slot bookkeeping moves with it.
        if (!occupied) //Empty
        {
            _oldSlot.SnapPos(_mergerObj.transform, _mergerObj.transform.position, transform.position, 0.1f);
            ChangeSlot(_oldSlot, this, _mergerObj);
            return false;
        }
        else
        {
            // Dropping onto a box swaps the two: the dragged object slides here and the box slides
            // back to _objOriPos. The source slot inherits this slot's object and box references,
            // and the box is told its new slot. Both slots stay occupied, so their flags are
            // unchanged.
            if (currentMergerBox != null) //Merger Box
            {
                _oldSlot.SnapPos(_mergerObj.transform, _mergerObj.transform.position, transform.position, 0.1f);
                SnapPos(currentMergerBox.transform, currentMergerBox.transform.position, _objOriPos, 0.1f);

                _oldSlot.currentMergerObj = currentMergerObj;
                _oldSlot.currentMergerBox = currentMergerBox;
                currentMergerBox.SetSlot(_oldSlot);

                currentMergerObj = _mergerObj;
                currentMergerBox = null;

                return false;
            }
            else
            {
                Merger occupiedMerger = currentMergerObj.GetComponent<MergerBehavior>().merger;

                // Different levels, or a merger already at max level, swap places the same way as
                // with a box, without notifying ShelfController.
                if (currentMerger.level != occupiedMerger.level || currentMerger.level >= mergerDb.GetMaxLevel())
                {
                    _oldSlot.SnapPos(_mergerObj.transform, _mergerObj.transform.position, transform.position, 0.1f);
                    SnapPos(currentMergerObj.transform, currentMergerObj.transform.position, _objOriPos, 0.1f);

                    _oldSlot.currentMergerObj = currentMergerObj;

                    currentMergerObj = _mergerObj;

                    return false;
                }
                else
                {
                    // Equal levels merge only across two slots; dropping a merger back on its own
                    // slot just returns it to _objOriPos.
                    if (_oldSlot != this)
                    {
                        int comingInLevel = _mergerObj.GetComponent<MergerBehavior>().merger.level;

                        // For example, two level-3 mergers leave this slot at level 4, while the
                        // dragged object is shrunk and released by its source slot.
                        LevelUp(comingInLevel + 1);
                        _oldSlot.Merging(_oldSlot, _mergerObj);

                        GlobalParticleManager.Instance.PlayMergingParticle(transform.position);

                        return true;
                    }

                    _oldSlot.SnapPos(_mergerObj.transform, _mergerObj.transform.position, _objOriPos, 0.1f);

                    return false;
                }
            }
        }
    }

    #region Corou
    public void LevelUp(int _level)
    {
        if (runningLevelUpCorou != null)
            StopCoroutine(runningLevelUpCorou);

        runningLevelUpCorou = StartCoroutine(LevelUpCorou(_level));
    }

    public void DelayLevelUp(int _level, float _delay = 0.5f)
    {
        // Set before the delay starts, so the slot reads as automating for the whole wait and
        // animation.
        automating = true;

        if (runningDelayLevelUpCorou != null)
            StopCoroutine(runningDelayLevelUpCorou);

        runningDelayLevelUpCorou = StartCoroutine(DelayLevelUpCorou(_level, _delay));
    }

    public void Merging(ShelfSlotBehavior _oldSlot, GameObject _mergerObj)
    {
        if (runningMergingCorou != null)
            StopCoroutine(runningMergingCorou);

        runningMergingCorou = StartCoroutine(MergingCorou(_oldSlot, _mergerObj));
    }

    public void AutoMerging(ShelfSlotBehavior _oldSlot, GameObject _mergerObj, Vector3 _destination)
    {
        automating = true;

        if (runningAutoMergingCorou != null)
            StopCoroutine(runningAutoMergingCorou);

        runningAutoMergingCorou = StartCoroutine(AutoMergingCorou(_oldSlot, _mergerObj, _destination));
    }

    public void SnapPos(Transform _transform, Vector3 _origin, Vector3 _destination, float _lerpDuration, System.Action _lerpDone = null)
    {
        // Only one position tween runs per slot; a new call stops the one in flight and leaves its
        // transform wherever it had reached.
        if (runningSnapPosCorou != null)
            StopCoroutine(runningSnapPosCorou);

        runningSnapPosCorou = StartCoroutine(SnapPosCorou(_transform, _origin, _destination, _lerpDuration, _lerpDone));
    }
    #endregion

    public void UpdateShelf()
    {
        // The slot is shown only once the player's level reaches levelRequired.
        if (PlayerLevel.Value >= levelRequired)
            gameObject.SetActive(true);
        else
            gameObject.SetActive(false);
    }

    #region Slot Open/Close
    public void CloseSlot(GameObject _merger)
    {
        currentMergerObj = _merger;
        occupied = true;
    }

    public void CloseSlotWithBox(MergerBoxBehaviour _mergerBox)
    {
        currentMergerBox = _mergerBox;
        occupied = true;
    }

    public void OpenSlot()
    {
        // Only the object reference and the flag are reset; currentMergerBox is cleared by
        // SpawnMergerFromBox and ProcessInput instead.
        currentMergerObj = null;
        occupied = false;
    }
    #endregion
}
