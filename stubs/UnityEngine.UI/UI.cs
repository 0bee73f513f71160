/*
 * Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): Text,
 * Image, Button and Toggle, whose interactability follows their canvas groups; UnityEvent with
 * inspector (persistent) listeners that Instantiate re-targets and RemoveAllListeners keeps; and an
 * EventSystem that tells whether the pointer is over a raycast-target Image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;

        /// <summary>False when it or a canvas group above it (up to one that ignores its parents)
        /// is not interactable.</summary>
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var group in t.gameObject.components.OfType<CanvasGroup>().Where(g => g.enabled))
                {
                    if (!group.interactable) return false;
                    if (group.ignoreParentGroups) return true;
                }
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;

        /// <summary>Raises onValueChanged only on a change.</summary>
        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> persistent = new List<Delegate>();
        internal readonly List<Delegate> runtime = new List<Delegate>();

        /// <summary>Removes the listeners added by code, not the inspector's.</summary>
        public void RemoveAllListeners() => runtime.Clear();

        protected IEnumerable<T> Calls<T>() where T : Delegate => persistent.Concat(runtime).Cast<T>().ToList();

        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var d in persistent)
                copy.persistent.Add(d.Target is Object o && map.TryGetValue(o, out var mapped)
                    ? Delegate.CreateDelegate(d.GetType(), mapped, d.Method) : d);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        /// <summary>A listener as the inspector sets it: kept by RemoveAllListeners and re-targeted by
        /// Instantiate when its target is a copied component.</summary>
        public void AddPersistentListener(UnityAction call) => persistent.Add(call);
        public void AddListener(UnityAction call) => runtime.Add(call);
        public void RemoveListener(UnityAction call) => runtime.Remove(call);
        public void Invoke() { foreach (var call in Calls<UnityAction>()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddPersistentListener(UnityAction<T0> call) => persistent.Add(call);
        public void AddListener(UnityAction<T0> call) => runtime.Add(call);
        public void RemoveListener(UnityAction<T0> call) => runtime.Remove(call);
        public void Invoke(T0 arg0) { foreach (var call in Calls<UnityAction<T0>>()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public bool used { get; private set; }
        public void Use() => used = true;
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable() => current = this;
        void OnDisable() { if (current == this) current = null; }

        /// <summary>True when the pointer is over an enabled raycast-target Image.</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            Vector2 point = Input.touch?.position ?? (Vector2)Input.mousePosition;
            return Engine.Live<UI.Image>().Any(image => image.enabled && image.raycastTarget
                && image.transform is RectTransform rt && rt.WorldRect.Contains(point));
        }
    }
}
