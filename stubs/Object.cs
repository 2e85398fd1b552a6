// Stand-in for the Unity engine, written for these scripts: objects, components and coroutines.
// Not the engine: only the members the scripts call, written from how they call them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FindObjectsInactive
    {
        Exclude,
        Include
    }

    public enum FindObjectsSortMode
    {
        None
    }

    /// <summary>The base of every engine object; a destroyed one compares equal to null.</summary>
    public class Object
    {
        private static int _lastId;

        internal readonly int id = ++_lastId;
        internal bool destroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => id;

        /// <summary>
        /// Gives just the name; Unity's Object.ToString adds the type in brackets after it.
        /// </summary>
        public override string ToString() => name;

        /// <summary>The object, its children and components go at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // Only a GameObject is destroyed here, and a Component passed in is left in place;
            // Unity removes that component from its object.
            if (obj is GameObject gameObject)
            {
                Engine.Destroy(gameObject);
            }
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            return Engine.Instantiate(original, position, rotation);
        }

        public static T FindObjectOfType<T>() where T : Object => FindFirstObjectByType<T>();

        public static T FindFirstObjectByType<T>() where T : Object => Engine.Find<T>(false).FirstOrDefault();

        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            return Engine.Find<T>(findObjectsInactive == FindObjectsInactive.Include).ToArray();
        }
    }

    /// <summary>A scene object: a transform and its components.</summary>
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Transform transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.Register(this);
            foreach (Type type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }

        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform => (Transform)components[0];

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool live => inScene && !destroyed && Engine.SceneStarted;

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }

            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (!live || wasActive == activeInHierarchy)
            {
                return;
            }

            if (value)
            {
                Engine.Enable(this);
            }
            else
            {
                Engine.Disable(this);
            }
        }

        public bool CompareTag(string value) => tag == value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!components.Any(require.type.IsInstanceOfType))
                {
                    AddComponent(require.type);
                }
            }

            Component component = Attach((Component)Activator.CreateInstance(type));
            if (live && activeInHierarchy)
            {
                Engine.Enable(this);
            }

            return component;
        }

        internal Component Attach(Component component)
        {
            component.attachedTo = this;
            components.Add(component);
            return component;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined just gives null here; Unity throws for a tag missing from
            // the tag list.
            return Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.CompareTag(tag));
        }
    }

    /// <summary>A part of a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject attachedTo;

        public GameObject gameObject => attachedTo;
        public Transform transform => attachedTo.transform;

        public override string name
        {
            get => attachedTo.name;
            set => attachedTo.name = value;
        }

        public bool CompareTag(string tag) => attachedTo.CompareTag(tag);

        public T GetComponent<T>() => attachedTo.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }

            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        /// <summary>This object's components first, then each child's, depth first.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.Subtree()
                .Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components.OfType<T>())
                .ToArray();
        }
    }

    /// <summary>Position, rotation and parent; children follow the parent's position and rotation.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get => _parent;
            set
            {
                // The local position and rotation are kept, so the object's world position moves
                // with the new parent; Unity's parent setter keeps the world position and rotation
                // instead.
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 TransformPoint(Vector3 point) => position + rotation * point;

        internal IEnumerable<Transform> Subtree() => new[] { this }.Concat(children.ToArray().SelectMany(c => c.Subtree()));
    }

    /// <summary>A UI transform: anchoredPosition is the local x and y; rect is the size about the pivot.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }

    /// <summary>A script: its messages are found by name and called by the engine.</summary>
    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool enabledNow;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.stopped = true;
            }
        }
    }

    /// <summary>A running routine: a stack of enumerators, waiting for a frame or for game time.</summary>
    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal bool stopped;
        internal int lastFrame;
        internal float resumeTime;
    }

    /// <summary>Yielded by a coroutine to wait that much game time.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is ignored; Unity draws it as a heading above the field in the
        /// Inspector.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MinAttribute : Attribute
    {
        /// <summary>
        /// The minimum is ignored, so nothing clamps the field; Unity clamps values entered in the
        /// Inspector.
        /// </summary>
        public MinAttribute(float min)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The range is ignored; Unity shows the field as a slider between min and max in the
        /// Inspector.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }
}
