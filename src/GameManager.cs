/*
 * Runs the night cycle and the home-defense response. Each frame it polls the day/night transition
 * component; when that reports a night phase and no night is running, it starts a timed night and
 * spawns one enemy. The enemy appears at a random point inside a collider's bounds, or inside a
 * fallback rectangle if there is no collider. During the night it reads the shared in-home flag.
 * On the first frame the player is inside, the enemy is deactivated and the player counts as
 * defending, which is the only time the h2Objects are shown. When the timer runs out, the night
 * ends: the day count goes up, the enemy is destroyed and the transition is told to continue.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    [Header("Day/Night")]
    [SerializeField] private DayNightTransition dayNightTransition;
    /// <summary>
    /// Guards BeginNight so that it runs once per night phase: it is set in BeginNight and cleared
    /// only in EndNight.
    /// </summary>
    [SerializeField] private bool IsNight;

    [Header("Enemy Spawn")]
    [SerializeField] private GameObject enemyPrefab;
    [SerializeField] private BoxCollider2D enemySpawnArea;
    [Min(0f)]
    [SerializeField] private float spawnPadding = 0.5f;
    [SerializeField] private Vector2 fallbackSpawnMin = new Vector2(-10f, -10f);
    [SerializeField] private Vector2 fallbackSpawnMax = new Vector2(10f, 10f);

    [Header("Home Defense")]
    [SerializeField] private GameObject[] h2Objects;

    [SerializeField] private int Day = 1;

    [Min(0.1f)]
    [SerializeField] private float nightDuration = 10f;

    private float nightTimer;
    private GameObject activeNightEnemy;

    public bool IsPlayerDefending { get; private set; }
    /// <summary>
    /// Drives h2Objects visibility. It is true only at night while the player is inside a home.
    /// </summary>
    public bool IsHomeDefenseActive => IsNight && IsPlayerDefending;

    private bool h2Enabled = true;
    private InHome inHome;

    private void Awake()
    {
        if (dayNightTransition == null)
        {
            dayNightTransition = FindFirstObjectByType<DayNightTransition>();
        }

        // Used only as a presence check. The inside state is read from the static
        // InHome.IsPlayerInAnyHome, so if the scene has no InHome, defending never becomes true.
        inHome = FindObjectOfType<InHome>();
        SetH2ObjectsActive(false);
    }

    private void Update()
    {
        // Begins a night only when the phase becomes night, not on every night frame.
        if (dayNightTransition != null && dayNightTransition.IsNightPhase && !IsNight)
        {
            BeginNight();
        }

        if (!IsNight)
        {
            SetH2ObjectsActive(false);
            return;
        }

        // DefendHome runs first so that the visibility call uses this frame's defending state.
        DefendHome();
        SetH2ObjectsActive(IsHomeDefenseActive);

        // For example, with nightDuration 10 at 60 frames per second, the night ends on about the
        // 600th frame, the first one where the timer reaches zero or below.
        nightTimer -= Time.deltaTime;

        if (nightTimer <= 0f)
        {
            EndNight();
        }
    }

    private void BeginNight()
    {
        IsNight = true;
        nightTimer = nightDuration;
        SpawnNightEnemy();
    }

    private void EndNight()
    {
        IsNight = false;
        Day++;
        // Clearing this means that on the next night, the player's first entry counts as a new
        // defense again.
        IsPlayerDefending = false;
        SetH2ObjectsActive(false);

        if (activeNightEnemy != null)
        {
            Destroy(activeNightEnemy);
            activeNightEnemy = null;
        }

        if (dayNightTransition != null)
        {
            dayNightTransition.ContinueAfterNightTrigger();
        }
    }

    private void SpawnNightEnemy()
    {
        if (enemyPrefab == null)
        {
            Debug.LogWarning("GameManager: Enemy prefab is not assigned.", this);
            return;
        }

        // Replaces any earlier enemy, so that at most one enemy is tracked.
        if (activeNightEnemy != null)
        {
            Destroy(activeNightEnemy);
        }

        Vector3 spawnPosition = GetRandomSpawnPosition();
        activeNightEnemy = Instantiate(enemyPrefab, spawnPosition, Quaternion.identity);
    }

    private Vector3 GetRandomSpawnPosition()
    {
        if (enemySpawnArea != null)
        {
            Bounds bounds = enemySpawnArea.bounds;

            // Padding shrinks the area on each side. For example, bounds x from -5 to 5 with
            // padding 0.5 give a range of -4.5 to 4.5.
            float minX = bounds.min.x + spawnPadding;
            float maxX = bounds.max.x - spawnPadding;
            float minY = bounds.min.y + spawnPadding;
            float maxY = bounds.max.y - spawnPadding;

            // If the box is narrower than twice the padding, the axis collapses to its center. For
            // example, x from -0.3 to 0.3 with padding 0.5 gives min 0.2 and max -0.2, so x
            // becomes the center, 0.
            if (minX > maxX)
            {
                maxX = minX = bounds.center.x;
            }

            if (minY > maxY)
            {
                maxY = minY = bounds.center.y;
            }

            return new Vector3(
                Random.Range(minX, maxX),
                Random.Range(minY, maxY),
                0f
            );
        }

        // Used when no spawn collider is assigned; z is always 0.
        return new Vector3(
            Random.Range(fallbackSpawnMin.x, fallbackSpawnMax.x),
            Random.Range(fallbackSpawnMin.y, fallbackSpawnMax.y),
            0f
        );
    }

    private void DefendHome()
    {
        // The count is shared by every InHome, so being inside any home counts.
        bool isPlayerInsideHome = inHome != null && InHome.IsPlayerInAnyHome;

        // True only on the frame the player enters. The enemy is deactivated rather than
        // destroyed, so EndNight still destroys it.
        if (isPlayerInsideHome && !IsPlayerDefending)
        {
            Debug.Log("Player is defending the home!");

            if (activeNightEnemy != null && activeNightEnemy.activeSelf)
            {
                activeNightEnemy.SetActive(false);
            }
        }

        IsPlayerDefending = isPlayerInsideHome;
    }

    private void SetH2ObjectsActive(bool active)
    {
        // Caches the last requested state so the objects are toggled only on a change, not every
        // frame. It starts true so that the first request, Awake's hide, is applied to the scene.
        if (h2Enabled == active)
        {
            return;
        }

        h2Enabled = active;

        // The cached state has already changed here, even if there are no objects to toggle.
        if (h2Objects == null)
        {
            return;
        }

        for (int i = 0; i < h2Objects.Length; i++)
        {
            if (h2Objects[i] == null)
            {
                continue;
            }

            // Objects with an H2 component fade through SetVisible; any other object is switched
            // on or off directly.
            H2 h2Effect = h2Objects[i].GetComponent<H2>();
            if (h2Effect != null)
            {
                h2Effect.SetVisible(active);
            }
            else
            {
                h2Objects[i].SetActive(active);
            }
        }
    }

}
