/*
 * Cycles a global 2D light through Day, Evening, Night and Morning in a coroutine, fading
 * intensity and colour linearly into each phase over that phase's duration. Once Night is reached
 * the loop holds until ContinueAfterNightTrigger is called, then fades on to Morning. Awake finds
 * a global light when none is assigned and applies the starting phase at once. Start runs the loop
 * when playOnStart is set, and StartCycle and StopCycle restart or halt it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class DayNightTransition : MonoBehaviour
{

    /// <summary>
    /// Light values for one phase; the Inspector limits intensity to 0 to 2.
    /// </summary>
    [System.Serializable]
    private struct PhaseSettings
    {
        [Range(0f, 2f)]
        public float intensity;
        public Color color;
    }

    private enum DayPhase
    {
        Day,
        Evening,
        Night,
        Morning
    }

    [Header("Target")]
    [SerializeField] private Light2D globalLight;

    [Header("Transition")]
    [Min(0.1f)] [SerializeField] private float dayDuration = 8f;
    [Min(0.1f)] [SerializeField] private float eveningDuration = 8f;
    [Min(0.1f)] [SerializeField] private float nightDuration = 8f;
    [Min(0.1f)] [SerializeField] private float morningDuration = 8f;
    [SerializeField] private bool playOnStart = true;

    [Header("Phases")]
    [SerializeField]
    private PhaseSettings day = new PhaseSettings
    {
        intensity = 1f,
        color = new Color(1f, 0.97f, 0.9f, 1f)
    };

    [SerializeField]
    private PhaseSettings evening = new PhaseSettings
    {
        intensity = 0.65f,
        color = new Color(1f, 0.7f, 0.45f, 1f)
    };

    [SerializeField]
    private PhaseSettings night = new PhaseSettings
    {
        intensity = 0.2f,
        color = new Color(0.35f, 0.45f, 0.9f, 1f)
    };

    [SerializeField]
    private PhaseSettings morning = new PhaseSettings
    {
        intensity = 0.75f,
        color = new Color(1f, 0.82f, 0.62f, 1f)
    };

    /// <summary>
    /// Starts as Day, the enum's first value, so the first fade runs from Day to Evening.
    /// </summary>
    private DayPhase _currentPhase;
    private Coroutine _transitionRoutine;
    /// <summary>
    /// True only while the loop waits at Night; ContinueAfterNightTrigger ignores calls outside
    /// this window.
    /// </summary>
    private bool _isWaitingForNightTrigger;
    private bool _nightTriggerReceived;

    /// <summary>
    /// True while the light holds Night, until the continue trigger is taken; not during the fade
    /// into Morning that follows.
    /// </summary>
    public bool IsNightPhase => _isWaitingForNightTrigger;

    private void Awake()
    {
        if (globalLight == null)
        {
            globalLight = FindGlobalLightOnScene();
        }

        ApplyPhaseImmediate(_currentPhase);
    }

    private void Start()
    {
        if (playOnStart)
        {
            StartCycle();
        }
    }

    public void StartCycle()
    {
        if (globalLight == null)
        {
            Debug.LogWarning("DayNightTransition: Global Light 2D not assigned and not found on scene.", this);
            return;
        }

        if (_transitionRoutine != null)
        {
            // Stopping the running loop first keeps two coroutines from writing to the light. The
            // new loop continues from the stored phase rather than from Day.
            StopCoroutine(_transitionRoutine);
        }

        _transitionRoutine = StartCoroutine(TransitionLoop());
    }

    public void StopCycle()
    {
        if (_transitionRoutine == null)
        {
            return;
        }

        StopCoroutine(_transitionRoutine);
        _transitionRoutine = null;
    }

    public void ContinueAfterNightTrigger()
    {
        if (!_isWaitingForNightTrigger)
        {
            return;
        }

        // Only sets a flag; the waiting loop sees it on its next frame.
        _nightTriggerReceived = true;
    }

    private IEnumerator TransitionLoop()
    {
        while (true)
        {
            DayPhase nextPhase = GetNextPhase(_currentPhase);
            float transitionDuration = GetDuration(nextPhase);

            PhaseSettings from = GetSettings(_currentPhase);
            PhaseSettings to = GetSettings(nextPhase);

            float elapsed = 0f;
            // Example: over an 8 s fade with 0.02 s frames, t rises by 0.0025 per frame. Clamp01
            // keeps the last step at 1 when elapsed passes the duration.
            while (elapsed < transitionDuration)
            {
                elapsed += Time.deltaTime;
                float t = Mathf.Clamp01(elapsed / transitionDuration);

                globalLight.intensity = Mathf.Lerp(from.intensity, to.intensity, t);
                globalLight.color = Color.Lerp(from.color, to.color, t);

                yield return null;
            }

            _currentPhase = nextPhase;
            ApplyPhaseImmediate(_currentPhase);

            if (_currentPhase == DayPhase.Night)
            {
                _isWaitingForNightTrigger = true;
                // Clears any earlier flag so that only a call made during this wait releases it.
                _nightTriggerReceived = false;

                while (!_nightTriggerReceived)
                {
                    yield return null;
                }

                _isWaitingForNightTrigger = false;
                _nightTriggerReceived = false;
            }
        }
    }

    private void ApplyPhaseImmediate(DayPhase phase)
    {
        if (globalLight == null)
        {
            return;
        }

        PhaseSettings settings = GetSettings(phase);
        globalLight.intensity = settings.intensity;
        globalLight.color = settings.color;
    }

    private PhaseSettings GetSettings(DayPhase phase)
    {
        switch (phase)
        {
            case DayPhase.Day:
                return day;
            case DayPhase.Evening:
                return evening;
            case DayPhase.Night:
                return night;
            case DayPhase.Morning:
                return morning;
            // Values outside the four phases fall back to Day; GetDuration and GetNextPhase do the
            // same.
            default:
                return day;
        }
    }

    private float GetDuration(DayPhase phase)
    {
        switch (phase)
        {
            case DayPhase.Day:
                return dayDuration;
            case DayPhase.Evening:
                return eveningDuration;
            case DayPhase.Night:
                return nightDuration;
            case DayPhase.Morning:
                return morningDuration;
            default:
                return dayDuration;
        }
    }

    /// <summary>
    /// Fixed order: Day to Evening to Night to Morning, then back to Day.
    /// </summary>
    private static DayPhase GetNextPhase(DayPhase phase)
    {
        switch (phase)
        {
            case DayPhase.Day:
                return DayPhase.Evening;
            case DayPhase.Evening:
                return DayPhase.Night;
            case DayPhase.Night:
                return DayPhase.Morning;
            case DayPhase.Morning:
                return DayPhase.Day;
            default:
                return DayPhase.Day;
        }
    }

    private static Light2D FindGlobalLightOnScene()
    {
        // Inactive lights are excluded, and the first global light is returned. With several,
        // which one comes first is not defined, since the results are unsorted.
        Light2D[] lights = FindObjectsByType<Light2D>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);
        for (int i = 0; i < lights.Length; i++)
        {
            if (lights[i].lightType == Light2D.LightType.Global)
            {
                return lights[i];
            }
        }

        return null;
    }
}
