/*
 * Makes a tree that a player can chop down. When a Player-tagged collider enters the trigger, the
 * tree registers itself with any Axe on the player's parents, sets its sprite to the inside
 * sorting order, and shows a hint only if the player's Inventory holds an axe. Leaving the trigger
 * reverses all three. TryChop lowers health, and once health reaches zero it starts FallTree.
 * FallTree waits, spawns a stump and boards, rotates the tree over time and then destroys it.
 */
using System.Collections;
using UnityEngine;

public class Trees : MonoBehaviour
{
    [SerializeField]
    private int sortingLayerOutside;

    /// <summary>
    /// Sorting order used while the player is in the trigger, and the outside value is restored on
    /// exit. The two values only matter relative to the player's own sorting order.
    /// </summary>
    [Header("Tree Render")]
    [SerializeField]
    private int sortingLayerInside = 1;

    // You can assign this manually; if left empty, it will be found at runtime.
    [SerializeField]
    private SpriteRenderer treeSpriteRenderer;

    [SerializeField]
    private GameObject interactionHint;

    [Header("Tree Interaction")]
    [Min(1)]
    [SerializeField]
    private int health = 3;

    [Header("Tree Fall")]
    [Min(0.01f)]
    [SerializeField]
    private float fallDuration = 0.35f;

    [SerializeField]
    private float fallAngle = -90f;

    [Min(0f)]
    [SerializeField]
    private float destroyDelayAfterFall = 0.1f;

    [SerializeField]
    private Transform StumpSpawnPoint;

    [SerializeField]
    private GameObject StumpPrefab;

    [Header("Drops")]
    [SerializeField]
    private GameObject boardPrefab;

    [Min(0f)]
    [SerializeField]
    private int boardDropCount = 1;

    [Min(0f)]
    [SerializeField]
    private float boardSpawnRadius = 0.5f;

    private void Awake()
    {
        // Falls back to the first SpriteRenderer on this object or its children. If none exists,
        // the trigger callbacks skip the sorting changes.
        if (treeSpriteRenderer == null)
        {
            treeSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }

        SetHintActive(false);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        // The Axe is looked up on the player's parents, so the player's collider may sit on a
        // child object.
        Axe axe = other.GetComponentInParent<Axe>();
        if (axe != null)
        {
            axe.SetCurrentTree(this);
        }

        if (treeSpriteRenderer != null)
        {
            treeSpriteRenderer.sortingOrder = sortingLayerInside;
        }

        // The hint appears only when the player's Inventory reports at least one axe. A player
        // without an Inventory gets no hint.
        SetHintActive(PlayerHasAxe(other));
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        Axe axe = other.GetComponentInParent<Axe>();
        if (axe != null)
        {
            axe.ClearCurrentTree(this);
        }

        if (treeSpriteRenderer != null)
        {
            treeSpriteRenderer.sortingOrder = sortingLayerOutside;
        }

        SetHintActive(false);
    }

    /// <summary>
    /// Returns true when the hit was applied. With health 3 and damage 1, the third call brings
    /// health to 0 and starts the fall, and any later call returns false. Damage larger than the
    /// remaining health simply drives it negative.
    /// </summary>
    public bool TryChop(int damage)
    {
        if (damage <= 0 || health <= 0)
        {
            return false;
        }

        health -= damage;
        Debug.Log($"Tree hit. Remaining HP: {health}");

        if (health <= 0)
        {
            SetHintActive(false);
            StartCoroutine(FallTree());
        }

        return true;
    }

    private void SetHintActive(bool active)
    {
        if (interactionHint != null)
        {
            interactionHint.SetActive(active);
        }
    }

    private bool PlayerHasAxe(Collider2D playerCollider)
    {
        Inventory inventory = playerCollider.GetComponentInParent<Inventory>();
        return inventory != null && inventory.AxeCount > 0;
    }

    private IEnumerator FallTree()
    {
        // Fixed pause before the stump and boards appear and the rotation begins. The tree stays
        // upright during it.
        yield return new WaitForSeconds(0.8f);


        // The stump needs both a prefab and a spawn point. Without either, no stump is made, but
        // boards still drop.
        if (StumpPrefab != null && StumpSpawnPoint != null)
        {
            Instantiate(StumpPrefab, StumpSpawnPoint.position, StumpSpawnPoint.rotation);
        }

        SpawnBoardsNearStump();

        Quaternion startRotation = transform.rotation;
        // The angle is applied around Z relative to the current rotation, so the default -90 tips
        // the tree a quarter turn from however it already stands.
        Quaternion endRotation = startRotation * Quaternion.Euler(0f, 0f, fallAngle);
        float elapsed = 0f;

        while (elapsed < fallDuration)
        {
            elapsed += Time.deltaTime;
            // Clamping keeps t at 1 on the last frame even when elapsed overshoots, and Min(0.01)
            // on fallDuration keeps the division finite. At 60 fps the default 0.35 s takes about
            // 21 frames.
            float t = Mathf.Clamp01(elapsed / fallDuration);
            transform.rotation = Quaternion.Slerp(startRotation, endRotation, t);
            yield return null;
        }

        transform.rotation = endRotation;

        if (destroyDelayAfterFall > 0f)
        {
            yield return new WaitForSeconds(destroyDelayAfterFall);
        }

        Destroy(gameObject);
    }

    private void SpawnBoardsNearStump()
    {
        if (boardPrefab == null || boardDropCount <= 0)
        {
            return;
        }

        // Boards gather around the stump point when it is set, otherwise around the tree's own
        // position with no rotation.
        Vector3 spawnBase = StumpSpawnPoint != null ? StumpSpawnPoint.position : transform.position;
        Quaternion spawnRotation = StumpSpawnPoint != null ? StumpSpawnPoint.rotation : Quaternion.identity;

        for (int i = 0; i < boardDropCount; i++)
        {
            // Each board gets its own random offset within boardSpawnRadius on the XY plane, while
            // Z stays at the base's Z. With radius 0, all boards land on the base point.
            Vector2 randomOffset2D = Random.insideUnitCircle * boardSpawnRadius;
            Vector3 spawnPosition = spawnBase + new Vector3(randomOffset2D.x, randomOffset2D.y, 0f);
            Instantiate(boardPrefab, spawnPosition, spawnRotation);
        }
    }
}
