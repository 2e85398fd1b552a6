/*
 * Lets the player hide in a wardrobe by pressing E inside its trigger, which deactivates the
 * player object; pressing E again restores it. The static ActiveWadrobe holds the wardrobe
 * currently occupied, so IsPlayerInAnyWadrobe can be checked from anywhere. It is cleared when the
 * player comes out, or when that wardrobe is disabled.
 */
using UnityEngine;

public class Wadrobe : MonoBehaviour
{
    [SerializeField]
    private GameObject interactionHint;

    private bool _playerInZone;
    private GameObject _playerObject;

    public static Wadrobe ActiveWadrobe { get; private set; }
    public static bool IsPlayerInAnyWadrobe => ActiveWadrobe != null && ActiveWadrobe.InsideWadrobe;
    public bool InsideWadrobe { get; private set; }

    private void Awake()
    {
        SetHintActive(false);
        InsideWadrobe = false;
    }

    private void OnDisable()
    {
        if (ActiveWadrobe == this)
        {
            ActiveWadrobe = null;
        }
    }

    private void Update()
    {
        // Input is still read while hidden, even after the zone flag has gone false, so the player
        // can leave from inside.
        if (!_playerInZone && !InsideWadrobe)
        {
            return;
        }

        if (!Input.GetKeyDown(KeyCode.E))
        {
            return;
        }

        ToggleWardrobeState();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        _playerInZone = true;
        _playerObject = other.gameObject;

        if (!InsideWadrobe)
        {
            SetHintActive(true);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        _playerInZone = false;

        // After the player leaves the zone, the hint stays visible only while someone is hidden
        // here.
        SetHintActive(InsideWadrobe);
    }

    private void ToggleWardrobeState()
    {
        // _playerObject is set only by a trigger entry, so E does nothing until the player has
        // first entered the zone.
        if (_playerObject == null)
        {
            return;
        }

        if (!InsideWadrobe)
        {
            _playerObject.SetActive(false);
            InsideWadrobe = true;
            ActiveWadrobe = this;
            SetHintActive(true);
            return;
        }

        _playerObject.SetActive(true);
        InsideWadrobe = false;

        // This check keeps leaving from clearing the static slot when another wardrobe holds it.
        if (ActiveWadrobe == this)
        {
            ActiveWadrobe = null;
        }

        SetHintActive(_playerInZone);
    }

    private void SetHintActive(bool active)
    {
        if (interactionHint != null)
        {
            interactionHint.SetActive(active);
        }
    }
}
