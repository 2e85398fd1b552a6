/*
 * Shows a closed door object by default. When the player presses E inside the trigger it shows one
 * of two open objects, chosen by the static InHome.IsPlayerInAnyHome flag. A hint is shown while
 * the player is in range, and leaving the trigger closes the door again.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    [SerializeField] private GameObject DoorClosed;
    [SerializeField] private GameObject DoorOpen;
    [SerializeField] private GameObject DoorOpenInside;
    [SerializeField] private GameObject interactionHint;

    private InHome inHome;
    private GameManager gameManager;
    private bool _playerInside;

    void Awake()
    {
        DoorClosed.SetActive(true);
        DoorOpen.SetActive(false);
        DoorOpenInside.SetActive(false);
        // The found InHome is only checked for presence; the choice of open object comes from the
        // static flag.
        inHome = FindObjectOfType<InHome>();
        gameManager = FindObjectOfType<GameManager>();
        SetHintActive(false);
    }

    void Update()
    {
        if (!_playerInside)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            Debug.Log("Door opened!");
            DoorClosed.SetActive(false);
            // Both the scene lookup and the static flag must hold for the DoorOpen object;
            // otherwise DoorOpenInside is shown.
            if (inHome != null && InHome.IsPlayerInAnyHome)
            {
                DoorOpen.SetActive(true);
                // Opening in this state while GameManager reports the player defending is only
                // logged.
                if (gameManager != null && gameManager.IsPlayerDefending)
                {
                    Debug.Log("GameOver");
                }
                    
            }
            else
            {
                DoorOpenInside.SetActive(true);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            _playerInside = true;
            SetHintActive(true);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            _playerInside = false;
            Debug.Log("Player left the door area.");
            // Leaving resets all three door objects and hides the hint, so the door always shows
            // closed once the player is out of range.
            DoorClosed.SetActive(true);
            DoorOpen.SetActive(false);
            DoorOpenInside.SetActive(false);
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
