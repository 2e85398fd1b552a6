// Stand-in for the Unity engine, written for these scripts: the player loop, scenes, physics
// triggers and the host's controls (keys, axes, clicks, the pointer, serialized fields by name).
// Not the engine: nothing is drawn, and colliders are only triggers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Runs the loaded scene 50 frames a second and is driven by the host: the start or a test.
    /// </summary>
    public static class Engine
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
        private static readonly List<GameObject> SceneObjects = new List<GameObject>();
        private static readonly List<Coroutine> Routines = new List<Coroutine>();
        private static readonly List<GameObject> Doomed = new List<GameObject>();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
        private static List<(Collider2D, Collider2D)> _contacts = new List<(Collider2D, Collider2D)>();
        private static string _sceneToLoad;
        private static Action _pointerEvents;

        internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        internal static float horizontal;
        internal static float vertical;

        internal static int FrameCount { get; private set; }
        internal static bool SceneStarted { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static string SceneName { get; private set; }

        /// <summary>The loaded scene's objects, active or not, in build order.</summary>
        public static IReadOnlyList<GameObject> Objects => SceneObjects;

        public static void RegisterScene(string name, Action build)
        {
            SceneBuilders[name] = build;
        }

        /// <summary>
        /// Unloads the scene and builds the named one: its builder creates the objects and sets their
        /// fields, then Awake and OnEnable run object by object in build order.
        /// </summary>
        public static void LoadScene(string name)
        {
            Doomed.AddRange(SceneObjects.Where(o => o.transform.parent == null));
            DestroyDoomed();
            Routines.Clear();
            _contacts.Clear();
            _sceneToLoad = null;
            QuitRequested = false;
            SceneStarted = false;
            SceneName = name;
            // Unlike Unity's SceneManager.LoadScene, which finishes at the end of the frame, this
            // builds the scene at once; RequestLoad is the deferred path, applied at the end of
            // Frame.
            SceneBuilders[name]();
            SceneStarted = true;
            foreach (GameObject gameObject in SceneObjects.ToArray())
            {
                if (gameObject.activeInHierarchy)
                {
                    Enable(gameObject, false);
                }
            }
        }

        internal static void RequestLoad(string name)
        {
            _sceneToLoad = name;
        }

        /// <summary>Takes a built object out of the scene, to be copied by Instantiate.</summary>
        public static GameObject Prefab(GameObject gameObject)
        {
            foreach (Transform t in gameObject.transform.Subtree())
            {
                t.gameObject.inScene = false;
                SceneObjects.Remove(t.gameObject);
            }

            return gameObject;
        }

        /// <summary>One frame: Start where due, FixedUpdate, physics, Update, coroutines, LateUpdate, destroys, scene load.</summary>
        public static void Frame()
        {
            FrameCount++;
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.enabledNow && !behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }

            // Exactly one FixedUpdate runs per frame, since the fixed step equals the frame time;
            // Unity may run none or several in a frame.
            Broadcast("FixedUpdate");
            StepPhysics();
            _pointerEvents?.Invoke();
            _pointerEvents = null;
            Broadcast("Update");
            foreach (Coroutine routine in Routines.ToArray())
            {
                if (!routine.stopped && routine.lastFrame < FrameCount && Time.time >= routine.resumeTime - 1e-4f)
                {
                    Step(routine);
                }
            }

            Routines.RemoveAll(r => r.stopped);
            Broadcast("LateUpdate");
            KeysDown.Clear();
            DestroyDoomed();
            if (_sceneToLoad != null)
            {
                LoadScene(_sceneToLoad);
            }
        }

        /// <summary>Runs frames for that much game time, or until Quit.</summary>
        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0 && !QuitRequested; i--)
            {
                Frame();
            }
        }

        /// <summary>Holds the key down for one frame and runs it.</summary>
        public static void Press(KeyCode key)
        {
            KeysDown.Add(key);
            Frame();
        }

        /// <summary>Holds the raw axes until changed.</summary>
        public static void Axes(float h, float v)
        {
            horizontal = h;
            vertical = v;
        }

        /// <summary>Runs a frame in which the object's Button is clicked, before Update.</summary>
        public static void Click(GameObject gameObject)
        {
            // The click reaches onClick even when the Button is not interactable, unlike Unity's
            // Button, which ignores clicks then.
            _pointerEvents = () => gameObject.GetComponent<Button>().onClick.Invoke();
            Frame();
        }

        /// <summary>Runs a frame in which the pointer moves onto or off the object: its EventTrigger entries run before Update.</summary>
        public static void Pointer(GameObject gameObject, bool enter)
        {
            EventTriggerType type = enter ? EventTriggerType.PointerEnter : EventTriggerType.PointerExit;
            _pointerEvents = () =>
            {
                foreach (EventTrigger.Entry entry in gameObject.components.OfType<EventTrigger>().SelectMany(t => t.triggers).Where(e => e.eventID == type).ToArray())
                {
                    entry.callback.Invoke(new BaseEventData());
                }
            };
            Frame();
        }

        /// <summary>Sets fields by name, private ones too, as a scene file does: name, value, name, value...</summary>
        public static T Set<T>(T target, params object[] namesAndValues)
        {
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                FieldInfo field = Field(target.GetType(), (string)namesAndValues[i]);
                object value = namesAndValues[i + 1];
                field.SetValue(target, value is IConvertible && field.FieldType.IsPrimitive ? Convert.ChangeType(value, field.FieldType) : value);
            }

            return target;
        }

        /// <summary>Reads a field by name, private ones too, as the Inspector does.</summary>
        public static object Get(object target, string name)
        {
            return Field(target.GetType(), name).GetValue(target);
        }

        /// <summary>The fields the Inspector shows: public or [SerializeField], the script's own first.</summary>
        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != typeof(MonoBehaviour) && type != typeof(Component) && type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                {
                    // Public fields marked [NonSerialized] and readonly fields are listed too,
                    // unlike Unity, which serializes neither.
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                    {
                        yield return field;
                    }
                }
            }
        }

        private static FieldInfo Field(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, AnyInstance | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return field;
                }
            }

            throw new MissingFieldException(type.Name, name);
        }

        internal static void Register(GameObject gameObject)
        {
            SceneObjects.Add(gameObject);
        }

        internal static IEnumerable<T> Find<T>(bool includeInactive)
        {
            return SceneObjects
                .Where(o => !o.destroyed && (includeInactive || o.activeInHierarchy))
                .SelectMany(o => o.components.OfType<T>())
                .ToArray();
        }

        /// <summary>Awake where due, then OnEnable, on the object and (if asked) its active children.</summary>
        internal static void Enable(GameObject gameObject, bool children = true)
        {
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!gameObject.activeInHierarchy || behaviour.enabledNow)
                {
                    continue;
                }

                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Send(behaviour, "Awake");
                }

                if (gameObject.activeInHierarchy && !behaviour.enabledNow)
                {
                    behaviour.enabledNow = true;
                    Send(behaviour, "OnEnable");
                }
            }

            foreach (Transform child in children ? gameObject.transform.children.ToArray() : new Transform[0])
            {
                if (child.gameObject.activeInHierarchy)
                {
                    Enable(child.gameObject);
                }
            }
        }

        /// <summary>OnDisable on the object's and its children's enabled scripts, and their coroutines stop.</summary>
        internal static void Disable(GameObject gameObject)
        {
            foreach (MonoBehaviour behaviour in gameObject.transform.Subtree().SelectMany(t => t.gameObject.components.OfType<MonoBehaviour>()).ToArray())
            {
                if (behaviour.enabledNow)
                {
                    behaviour.enabledNow = false;
                    Send(behaviour, "OnDisable");
                    Routines.Where(r => r.owner == behaviour).ToList().ForEach(r => r.stopped = true);
                }
            }
        }

        internal static void Destroy(GameObject gameObject)
        {
            if (!Doomed.Contains(gameObject))
            {
                Doomed.Add(gameObject);
            }
        }

        /// <summary>Copies the original and its children with their serialized fields, pointing references into the original at the copy.</summary>
        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Clone(original, copies);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (KeyValuePair<Object, Object> pair in copies.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                foreach (FieldInfo field in SerializedFields(pair.Key.GetType()))
                {
                    object value = field.GetValue(pair.Key);
                    // A list or array field ends up as the same instance in the copy and the
                    // original, whereas Unity's Instantiate gives the copy its own list.
                    field.SetValue(pair.Value, value is Object o && copies.TryGetValue(o, out Object mapped) ? mapped : value);
                }
            }

            if (copy.live && copy.activeInHierarchy)
            {
                Enable(copy);
            }

            return copy;
        }

        private static GameObject Clone(GameObject original, Dictionary<Object, Object> copies)
        {
            GameObject copy = original.transform is RectTransform ? new GameObject(original.name, typeof(RectTransform)) : new GameObject(original.name);
            copy.tag = original.tag;
            copy.activeSelf = original.activeSelf;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component component in original.components.Skip(1))
            {
                copies[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
            }

            foreach (Transform child in original.transform.children)
            {
                Clone(child.gameObject, copies).transform.parent = copy.transform;
            }

            return copy;
        }

        private static void DestroyDoomed()
        {
            foreach (GameObject gameObject in Doomed.ToArray())
            {
                if (gameObject.destroyed)
                {
                    continue;
                }

                if (gameObject.live && gameObject.activeInHierarchy)
                {
                    Disable(gameObject);
                }

                // Destroyed scripts get no OnDestroy message here, unlike Unity, which sends it
                // after OnDisable.
                foreach (Transform t in gameObject.transform.Subtree())
                {
                    t.gameObject.destroyed = true;
                    t.gameObject.components.ForEach(c => c.destroyed = true);
                    SceneObjects.Remove(t.gameObject);
                }

                gameObject.transform.parent = null;
            }

            Doomed.Clear();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            Routines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        /// <summary>Runs the routine to its next yield; a yielded IEnumerator runs to its end first.</summary>
        private static void Step(Coroutine routine)
        {
            routine.lastFrame = FrameCount;
            while (routine.stack.Count > 0 && !routine.stopped)
            {
                IEnumerator top = routine.stack.Peek();
                if (!top.MoveNext())
                {
                    routine.stack.Pop();
                    continue;
                }

                if (top.Current is IEnumerator nested)
                {
                    routine.stack.Push(nested);
                    continue;
                }

                // Any other yielded value, WaitForFixedUpdate included, resumes after Update in
                // the next frame, unlike Unity, where WaitForFixedUpdate resumes after the next
                // FixedUpdate.
                routine.resumeTime = top.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
                return;
            }

            routine.stopped = true;
        }

        /// <summary>Moves each body by its velocity, then sends trigger enter and exit for the boxes that start or stop overlapping.</summary>
        private static void StepPhysics()
        {
            foreach (Rigidbody2D body in Find<Rigidbody2D>(false))
            {
                body.transform.position += (Vector3)(body.linearVelocity * Time.fixedDeltaTime);
            }

            Collider2D[] colliders = Find<Collider2D>(false).ToArray();
            List<(Collider2D, Collider2D)> overlapping = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    // Here every collider acts as a trigger and rotation is ignored; Unity sends
                    // trigger messages only when one of the pair is marked isTrigger, and it also
                    // sends OnTriggerStay2D, which this never does.
                    if (a.gameObject != b.gameObject && (a.attachedRigidbody != null || b.attachedRigidbody != null) && Overlap(a.bounds, b.bounds))
                    {
                        overlapping.Add(a.id < b.id ? (a, b) : (b, a));
                    }
                }
            }

            foreach ((Collider2D a, Collider2D b) in _contacts.Except(overlapping).ToArray())
            {
                Tell(a, b, "OnTriggerExit2D");
                Tell(b, a, "OnTriggerExit2D");
            }

            foreach ((Collider2D a, Collider2D b) in overlapping.Except(_contacts).ToArray())
            {
                Tell(a, b, "OnTriggerEnter2D");
                Tell(b, a, "OnTriggerEnter2D");
            }

            _contacts = overlapping;
        }

        private static bool Overlap(Bounds a, Bounds b)
        {
            return Math.Abs(a.center.x - b.center.x) * 2f < a.size.x + b.size.x
                && Math.Abs(a.center.y - b.center.y) * 2f < a.size.y + b.size.y;
        }

        private static void Tell(Collider2D target, Collider2D other, string message)
        {
            if (!target.gameObject.live || !target.gameObject.activeInHierarchy)
            {
                return;
            }

            foreach (MonoBehaviour behaviour in target.gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                // Only enabled scripts get trigger messages here; Unity also sends them to
                // disabled ones.
                if (behaviour.enabledNow)
                {
                    Send(behaviour, message, other);
                }
            }
        }

        private static MonoBehaviour[] Behaviours()
        {
            return SceneObjects.ToArray().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.enabledNow && behaviour.started && !behaviour.destroyed)
                {
                    Send(behaviour, message);
                }
            }
        }

        private static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            (Type, string) key = (behaviour.GetType(), message);
            if (!Messages.TryGetValue(key, out MethodInfo method))
            {
                Messages[key] = method = behaviour.GetType().GetMethod(message, AnyInstance);
            }

            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }
}
