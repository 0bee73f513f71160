/*
 * A box on a shelf slot that hides a prepared merger until it is opened. Initialise picks the
 * sprite for the box type and registers a spawn handler. Clicked spawns the merger at once for
 * normal boxes, or counts an opened box and hands this box to a gift panel for free and surprise
 * ones. SpawnMerger gives the merger to the slot, raises the spawn event and returns the box to
 * its pool.
 */
using UnityEngine;

public class MergerBoxBehaviour : MonoBehaviour
{
    [SerializeField] private SpriteRenderer boxImage = default;
    
	[SerializeField] private Sprite normalBoxSprite = default;
	[SerializeField] private Sprite freeBoxSprite = default;
	[SerializeField] private Sprite surpriseBoxSprite = default;

	public BoxType type;

    private System.EventHandler<OnMergedArgs> OnMergerSpawned;

    private ShelfSlotBehavior mySlot;
    private MergerBehavior mergerBehaviour;

    /// <summary>
    /// One args object per box, refilled on each spawn.
    /// </summary>
    private OnMergedArgs onMergeArgs = new OnMergedArgs();
    public void Initialise(BoxType _boxType, ShelfSlotBehavior mySlot, MergerBehavior mergerBehaviour, System.EventHandler<OnMergedArgs> OnMergerSpawnedHandler)
    {
        SetSlot(mySlot);
        type = _boxType;
		switch (type)
		{
			case BoxType.Normal:
				boxImage.sprite = normalBoxSprite;
				break;
			case BoxType.Free:
				boxImage.sprite = freeBoxSprite;
				break;
			case BoxType.Surprise:
				boxImage.sprite = surpriseBoxSprite;
				break;
		}
        
        this.mergerBehaviour = mergerBehaviour;
        // The merger stays hidden until SpawnMerger hands it to the slot.
        this.mergerBehaviour.gameObject.SetActive(false);

        // Any type other than Normal marks the spawn as coming from a special box.
        onMergeArgs.fromSpecialBox = _boxType != BoxType.Normal;
        // Handlers are added rather than replaced, so Release clears them to stop a reused box
        // from calling earlier owners' handlers.
        OnMergerSpawned += OnMergerSpawnedHandler;
    }

	public void SetSlot(ShelfSlotBehavior newSlot)
	{
		mySlot = newSlot;
	}

    public void Clicked()
    {
        switch (type)
        {
			case BoxType.Normal:
				SpawnMerger();
				break;
			case BoxType.Free:
				((AchievementDatabase)AchievementDatabase.Instance).IncreaseAchievementCount(Achievement.AchievementType.OpenBox, 1);
				GiftBoxPanel.Instance.ShowFreeBoxPanel(this);
				break;
			case BoxType.Surprise:
                ((AchievementDatabase)AchievementDatabase.Instance).IncreaseAchievementCount(Achievement.AchievementType.OpenBox, 1);
                GiftBoxPanel.Instance.ShowSurpriseBoxPanel(this);
                break;
		}
    }

    public void SpawnMerger()
    {
        GlobalParticleManager.Instance.PlayMergingParticle(transform.position);

        // Read now: an upgrade may have replaced the merger, and a swap the slot, since Initialise.
        onMergeArgs.resultMerger = mergerBehaviour.merger;
        onMergeArgs.CPSValueChange = mergerBehaviour.merger.GoldPerSecond;
        onMergeArgs.resultMergerPosition = mySlot.transform.position;
        mySlot.SpawnMergerFromBox(mergerBehaviour.gameObject);
        OnMergerSpawned?.Invoke(this, onMergeArgs);
        // Release runs after the event because it clears the handler list.
        Release();
    }

	public MergerBehavior GetBoxMerger()
	{
		return mergerBehaviour;
	}

    private void Release()//Garbage Removal
    {
        MergerBoxPool.Instance.Release(this);
        OnMergerSpawned = null;
        gameObject.SetActive(false);
    }
}
