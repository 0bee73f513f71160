/*
 * Stand-in for the Unity engine's object model (UnityEngine): Object with Unity's null for
 * destroyed objects, GameObject, Component, Transform, Behaviour and MonoBehaviour with
 * coroutines and Invoke, and the inspector attributes. The life cycle itself runs in Engine.cs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        /// <summary>
        /// Internal here, while Unity's GetInstanceID is public; the runtime identity hash it
        /// returns is not guaranteed to differ between two live objects, unlike Unity's instance
        /// IDs.
        /// </summary>
        internal int GetInstanceID() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        static bool Dead(Object o) => o is null || o.destroyed;
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && Dead(this);
        public override int GetHashCode() => GetInstanceID();
        public override string ToString() => name;

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.destroyQueue.Add(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        /// <summary>Copies the whole hierarchy with its components and serialized fields; references
        /// inside it point at the copies.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            Engine.suspend++;
            var copy = Cloner.CloneTree(source, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c) Cloner.CopyFields(c, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            Engine.suspend--;
            Engine.Sync(copy);
            return original is GameObject ? (T)(Object)copy : (T)map[original];
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true, keepOnLoad, isAsset;
        public int layer;
        public string tag = "Untagged";

        public GameObject(string name, params Type[] types) : this(name, false, types) { }

        internal GameObject(string name, bool asset, params Type[] types)
        {
            this.name = name;
            isAsset = asset;
            var t = types.Any(typeof(RectTransform).IsAssignableFrom) ? new RectTransform() : new Transform();
            Attach(t);
            if (!asset) Engine.roots.Add(this);
            foreach (var type in types)
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            Engine.Register(c);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy =>
            !destroyed && !isAsset && activeSelfFlag && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            Engine.Sync(this);
        }

        public bool CompareTag(string t) => tag == t;

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.Sync(this);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string t) => gameObject.CompareTag(t);
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set { if (enabledFlag == value) return; enabledFlag = value; Engine.Sync(gameObject); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine { routine = routine, owner = this };
            coroutines.Add(c);
            Engine.coroutines.Add(c);
            Engine.StepCoroutine(c);
            return c;
        }

        public void StopCoroutine(Coroutine c)
        {
            if (c != null) Engine.EndCoroutine(c, false);
        }

        public void Invoke(string methodName, float time) =>
            Engine.invokes.Add((this, methodName, Time.time + time));
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal object waitingFor;
        internal float resumeAt;
        internal int lastFrame;
        internal Coroutine waiter;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public enum Space { World, Self }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class PropertyAttribute : Attribute { }
    /// <summary>
    /// These attribute constructors keep none of their arguments, whereas Unity's HeaderAttribute,
    /// SpaceAttribute, TooltipAttribute and TextAreaAttribute store them in public fields.
    /// </summary>
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
