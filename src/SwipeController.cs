/*
 * Forwards drag events on this UI element to OnDragEvent together with its own rect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class SwipeController : MonoBehaviour, IDragHandler {

    public event Action<PointerEventData, Rect> OnDragEvent;
    private RectTransform _trs;
    void Awake() {
        _trs = GetComponent<RectTransform>();
    }
    public void OnDrag(PointerEventData data) {

        // The drag is marked used only when a listener and a RectTransform exist; otherwise it is
        // left untouched.
        if (OnDragEvent != null && _trs != null) {
            OnDragEvent(data, _trs.rect);
            data.Use();
        }
    }
}
