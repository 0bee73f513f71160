using UnityEngine;

public class ExperienceFlyingObjectManager : MonoBehaviour
{
    [SerializeField] private Sprite starSprite;

    [SerializeField] private RectTransform experienceBarRectTransform;

    [SerializeField] private Canvas canvas;

    private void Start()
    {
        ShelfController.Instance.Subscribe_OnMergerSpawned(OnMergerSpawned_Handler);
        ShelfSlotBehavior.Subscribe_OnMerged(ShelfSlot_OnMerged_Handler);
    }

    private void OnDestroy()
    {
        ShelfSlotBehavior.Unsubscribe_OnMerged(ShelfSlot_OnMerged_Handler);
    }

    #region Event Handler.

    private void OnMergerSpawned_Handler(object sender, OnMergedArgs args)
    {
        if(args.fromSpecialBox)
        {
            // Fly UI effect.
            FlyingObjectPool.Instance.FlyBezier(WorldToUIPoint(canvas, args.resultMergerPosition), experienceBarRectTransform.position, 1, new Vector2(150f, 150f), starSprite, args.resultMerger.level, true);
        }
    }

    private void ShelfSlot_OnMerged_Handler(object sender, OnMergedArgs args)
    {
        // Fly UI effect.
        FlyingObjectPool.Instance.FlyBezier(WorldToUIPoint(canvas, args.resultMergerPosition), experienceBarRectTransform.position, 1, new Vector2(150f, 150f), starSprite, args.resultMerger.level, true);
    }

    #endregion

    /// <summary>
    /// Convert the world point to a UI point by using UI canvas as the reference.
    /// </summary>
    /// <param name="parentCanvas">UI canvas as reference.</param>
    /// <param name="worldPos">The world position to be converted.</param>
    /// <returns>The UI canvas point that represents the given world position.</returns>
    public Vector3 WorldToUIPoint(Canvas parentCanvas, Vector3 worldPos)
    {
        var parent = parentCanvas.transform as RectTransform;
        Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, screenPos, parentCanvas.worldCamera, out localPoint);
        return parentCanvas.transform.TransformPoint(localPoint);
    }
}
