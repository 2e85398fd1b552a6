/*
 * Makes a world pickup of one item kind. While a Player-tagged collider overlaps it, the hint is
 * shown and pressing E tries to add the item to the Inventory found on that collider or its
 * parents. On success the pickup destroys itself; if the stack is full, it stays and logs why.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
    public enum ItemType
    {
        Board,
        Candle,
        Amulet,
        Axe
    }

    [Header("Item")]
    [SerializeField] private ItemType itemType;

    [Header("Interaction")]
    [SerializeField] private GameObject interactionHint;

    private bool _playerInside;
    private Inventory _inventoryInRange;

    private void Awake()
    {
        SetHintActive(false);
    }

    private void Update()
    {
        // Input is polled only while the player overlaps the pickup.
        if (!_playerInside) return;

        if (Input.GetKeyDown(KeyCode.E))
        {
            // A player object without an Inventory cannot pick anything up.
            if (_inventoryInRange == null)
            {
                return;
            }

            if (!_inventoryInRange.AddItem(itemType))
            {
                Debug.Log($"Cannot pick up {itemType}: max stack reached.");
                return;
            }

            Debug.Log($"Item picked up: {itemType}");
            Destroy(gameObject);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            _playerInside = true;
            // The search starts at the collider and goes up through its parents, so the collider
            // can sit on a child of the object holding the Inventory.
            _inventoryInRange = other.GetComponentInParent<Inventory>();
            SetHintActive(true);


        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            _playerInside = false;
            // Dropped on exit so that no stale inventory is used on the next press.
            _inventoryInRange = null;
            SetHintActive(false);
        }
    }

    private void SetHintActive(bool active)
    {
        if (interactionHint != null)
        {
            interactionHint.SetActive(active);
        }
    }
}
