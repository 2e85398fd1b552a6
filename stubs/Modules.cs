// Stand-in for the Unity engine, written for these scripts: the URP 2D light, scene loading, uGUI,
// the event system, UnityEvent and TextMeshPro's text. Not the engine: nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A list of listeners called in order.</summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in _listeners.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in _listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    /// <summary>A 2D light's values; nothing is lit.</summary>
    public class Light2D : Component
    {
        public enum LightType
        {
            Point,
            Global
        }

        public float intensity = 1f;
        public Color color = Color.white;
        public LightType lightType = LightType.Point;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame the scene goes and the one registered under the name is built and started.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color = Color.white;
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
        public Image targetGraphic;
    }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerEnter,
        PointerExit
    }

    public class BaseEventData
    {
    }

    /// <summary>Entries the host's pointer runs on the object.</summary>
    public class EventTrigger : Component
    {
        public List<Entry> triggers = new List<Entry>();

        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text = "";
    }
}
