// Stand-in for the Unity engine, written for these scripts: the engine's components and services.
// Not the engine: renderers, cameras and animators only hold the values the scripts give them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        E
    }

    public enum CollisionDetectionMode2D
    {
        Discrete,
        Continuous
    }

    public enum RigidbodyInterpolation2D
    {
        None,
        Interpolate
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera
    }

    /// <summary>Game time: 50 fixed frames a second.</summary>
    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
        public static float time => (float)(Engine.FrameCount * 0.02);
    }

    /// <summary>What the host presses and holds.</summary>
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.KeysDown.Contains(key);

        public static float GetAxisRaw(string axisName)
        {
            return axisName == "Horizontal" ? Engine.horizontal : axisName == "Vertical" ? Engine.vertical : 0f;
        }
    }

    /// <summary>Writes log lines to standard output.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message, Object context = null) => Console.WriteLine("Warning: " + message);
    }

    public static class Application
    {
        public static bool isPlaying => true;

        public static void Quit() => Engine.QuitRequested = true;
    }

    /// <summary>Nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    /// <summary>Moves by its velocity each physics step; no collision response.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public bool freezeRotation;
        public CollisionDetectionMode2D collisionDetectionMode;
        public RigidbodyInterpolation2D interpolation;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public void MoveRotation(float angle) => transform.rotation = Quaternion.Euler(0f, 0f, angle);
    }

    /// <summary>A trigger area.</summary>
    public abstract class Collider2D : Component
    {
        public abstract Bounds bounds { get; }

        internal Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
    }

    /// <summary>A box of its size about the object's position plus offset.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        public Vector2 offset;

        public override Bounds bounds => new Bounds(transform.position + (Vector3)offset, size);
    }

    /// <summary>Art, named; missing art is a blank one.</summary>
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public int sortingOrder;
    }

    /// <summary>Keeps its parameters; there is no state machine.</summary>
    public class Animator : Component
    {
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>();
        private readonly Dictionary<int, bool> _parameters = new Dictionary<int, bool>();

        public static int StringToHash(string name)
        {
            int hash = name.Aggregate(17, (h, c) => h * 31 + c);
            Names[hash] = name;
            return hash;
        }

        public void SetBool(int id, bool value) => _parameters[id] = value;

        public void SetTrigger(string name) => _parameters[StringToHash(name)] = true;

        /// <summary>A bool's value, or whether a trigger was set.</summary>
        public bool GetBool(string name) => _parameters.TryGetValue(StringToHash(name), out bool value) && value;

        public override string ToString() => string.Join(", ", _parameters.Select(p => Names[p.Key] + "=" + p.Value));
    }

    public class Camera : Component
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;
    }

    public class Canvas : Component
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    /// <summary>With a null camera (an overlay canvas) world x and y are screen pixels.</summary>
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera camera, Vector3 worldPoint) => worldPoint;

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera camera, out Vector2 localPoint)
        {
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            localPoint = Quaternion.Inverse(rect.rotation) * (world - rect.position);
            return true;
        }
    }
}
