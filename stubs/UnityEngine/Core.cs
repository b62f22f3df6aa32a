// Stand-in for the Unity engine's object model (Object, GameObject, Component, MonoBehaviour, Transform,
// RectTransform and the serialization attributes): only what the project's files call, behaving as they expect.
// EngineLoop.cs runs the lifecycle; every transform is a RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public class Object
    {
        internal bool destroyed;
        private string _name;
        public virtual string name { get => _name; set => _name = value; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;

        /// <summary>Destroys at the end of the frame.</summary>
        public static void Destroy(Object obj) => EngineLoop.destroyQueue.Add(obj);

        internal Object CloneFields() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        /// <summary>Clones the object's whole hierarchy; references that point inside it are pointed at the copies.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var component in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                Remap(component, map);
            copy.transform.SetParent(parent);
            EngineLoop.Awaken(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { activeSelfField = source.activeSelf };
            map[source] = copy;
            var from = source.rectTransform;
            var to = copy.rectTransform;
            to.localPosition = from.localPosition;
            to.rotation = from.rotation;
            to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta;
            map[from] = to;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                // MemberwiseClone copies every field, unserialized private ones included. Unity's
                // Instantiate copies only serialized fields and leaves the rest at their initial
                // values.
                var clone = (Component)component.CloneFields();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour) behaviour.ResetLifecycle();
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in from.children)
                CloneTree(child.gameObject, map).transform.SetParent(to);
            return copy;
        }

        static void Remap(Component component, Dictionary<object, object> map)
        {
            for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(component);
                    if (value == null || value is string) continue;
                    if (map.TryGetValue(value, out var mapped))
                        field.SetValue(component, mapped);
                    else if (value is Events.UnityEventBase)
                        field.SetValue(component, Activator.CreateInstance(value.GetType()));
                    else if (value is IList list)
                    {
                        var copy = value is Array array
                            ? Array.CreateInstance(array.GetType().GetElementType(), array.Length)
                            : (IList)Activator.CreateInstance(value.GetType());
                        for (int i = 0; i < list.Count; i++)
                        {
                            var item = list[i] != null && map.TryGetValue(list[i], out var m) ? m : list[i];
                            if (copy is Array) copy[i] = item; else copy.Add(item);
                        }
                        field.SetValue(component, copy);
                    }
                }
            }
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            EngineLoop.objects.Where(o => includeInactive || o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<T>()).ToArray();

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>(false).FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool activeSelfField = true;

        public GameObject(string name = "New Game Object", params Type[] componentTypes)
        {
            this.name = name;
            components.Add(new RectTransform { gameObject = this });
            EngineLoop.objects.Add(this);
            foreach (var type in componentTypes) AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        internal RectTransform rectTransform => (RectTransform)components[0];
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Runs OnEnable or OnDisable on the behaviours whose active state changes.</summary>
        public void SetActive(bool value)
        {
            if (value == activeSelfField) return;
            var behaviours = GetComponentsInChildren<MonoBehaviour>(true);
            var before = behaviours.Select(b => b.isActiveAndEnabled).ToArray();
            activeSelfField = value;
            for (int i = 0; i < behaviours.Length; i++)
                if (before[i] != behaviours[i].isActiveAndEnabled) EngineLoop.ActiveChanged(behaviours[i]);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.type) == null) AddComponent(required.type);
            Component component;
            try { Application.constructing = true; component = (Component)Activator.CreateInstance(type, true); }
            finally { Application.constructing = false; }
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour && behaviour.isActiveAndEnabled) EngineLoop.ActiveChanged(behaviour);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponentInParent<T>()
        {
            // This object and its parents are searched even when inactive, unlike Unity, whose
            // default GetComponentInParent skips components on inactive GameObjects.
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>Depth first, this object included.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            void Walk(GameObject o)
            {
                if (!includeInactive && !o.activeInHierarchy) return;
                found.AddRange(o.components.OfType<T>());
                foreach (var child in o.rectTransform.children) Walk(child.gameObject);
            }
            Walk(this);
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        public bool isActiveAndEnabled => _enabled && !destroyed && gameObject.activeInHierarchy;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (value == _enabled) return;
                var before = isActiveAndEnabled;
                _enabled = value;
                if (before != isActiveAndEnabled && this is MonoBehaviour behaviour) EngineLoop.ActiveChanged(behaviour);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;

        internal void ResetLifecycle() => awoken = onEnabled = started = false;

        /// <summary>Runs the routine to its first yield now; EngineLoop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
        public void StopAllCoroutines() => EngineLoop.StopCoroutines(this);
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        /// <summary>
        /// Rotation is kept per transform here and never combined with the parent's. In Unity,
        /// rotation is the world rotation built from the parents' too.
        /// </summary>
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value); }

        /// <summary>Keeps the local values.</summary>
        public void SetParent(Transform newParent)
        {
            // Here the local values stay, so the world position moves with the new parent. Unity's
            // one-argument SetParent and its parent setter instead keep the world position by
            // changing the local values.
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        /// <summary>World position, which is also the screen point (no rotation is applied).</summary>
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
            set
            {
                if (parent == null) { localPosition = value; return; }
                var offset = value - parent.position;
                var scale = parent.lossyScale;
                localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
            }
        }

        /// <summary>
        /// Only a direct child's exact name matches here, so a path such as a/b finds nothing;
        /// Unity follows such a path down the hierarchy.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    /// <summary>Its rect is sizeDelta around a centred pivot; anchoredPosition is the local position.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
