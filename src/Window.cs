/*
 * Models a window that is attacked during home defense. Pressing E in the trigger toggles the
 * curtains until they are destroyed; after that, E spends boards from the player's Inventory to
 * put up a barricade. Every frame, HandleDamageOverTime checks whether the GameManager's defense
 * phase is on and starts or stops the TakeDamage coroutine. That coroutine removes one point at
 * random intervals: from the boards when they are up, otherwise from the window and, while closed,
 * from the curtains. The Apply methods, UpdateGlassSprite and UpdateInteractionHint push each
 * state change onto the assigned objects.
 */
using System.Collections;
using UnityEngine;

public class Window : MonoBehaviour
{
    [SerializeField]
    private GameObject curtainsClosed;

    [SerializeField]
    private GameObject curtainsOpen;

    [SerializeField]
    private GameObject boardsObject;

    [SerializeField]
    private GameObject interactionHint;

    [SerializeField]
    private SpriteRenderer glassSpriteRenderer;

    [SerializeField]
    private Sprite intactGlassSprite;

    [SerializeField]
    private Sprite crackedGlassSprite;

    [SerializeField]
    private Sprite brokenGlassSprite;
	
    /// <summary>
    /// Drives the glass sprite: above 2 is intact, 1 to 2 is cracked, and 0 or below is broken.
    /// With the default 5, the glass cracks on the third window hit and breaks on the fifth.
    /// </summary>
    [SerializeField]
    private int windowHitPoints = 5;
    /// <summary>
    /// Counted down in place and never restored, so destroyed curtains stay destroyed for the life
    /// of this component.
    /// </summary>
    [SerializeField]
    private int curtainHitPoints = 2;

    /// <summary>
    /// Full strength given to each new barricade, while _currentBoardsHitPoints holds the live
    /// count.
    /// </summary>
    [SerializeField]
    private int boardsHitPoints = 5;

    [SerializeField]
    private int boardsRequiredToBarricade = 3;

    [SerializeField]
    private int boardsWindowHitPointBonus = 5;

    [Min(0.1f)]
    [SerializeField]
    private float minDamageInterval = 0.6f;

    [Min(0.1f)]
    [SerializeField]
    private float maxDamageInterval = 1.4f;

    private bool _playerInside;
    private bool _isCurtainsOpen;
    private bool _isCurtainsDestroyed;
    private bool _isBoardsActive;
    private int _currentBoardsHitPoints;
    /// <summary>
    /// Handle to the running damage coroutine. Null means none is running, which
    /// HandleDamageOverTime relies on so it never starts a second one.
    /// </summary>
    private Coroutine _damageCoroutine;
    /// <summary>
    /// Taken on trigger entry and cleared on exit, so barricading uses only the Inventory of the
    /// player currently in range.
    /// </summary>
    private Inventory _playerInventoryInRange;
    private GameManager gameManager;

    private void Awake()
    {
        // Without a GameManager in the scene, damage never starts and the window only reacts to E.
        gameManager = FindObjectOfType<GameManager>();

        // The curtains start open, so early damage goes straight to the window until the player
        // closes them.
        _isCurtainsOpen = true;
        _isCurtainsDestroyed = false;
        _isBoardsActive = false;
        _currentBoardsHitPoints = boardsHitPoints;
        ApplyCurtainsState();
        ApplyBoardsState();
        UpdateGlassSprite();
        SetHintActive(false);
    }

    private void Update()
    {
        HandleDamageOverTime();

        if (!_playerInside)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            // E picks one action from the curtain state: toggle while the curtains exist,
            // barricade after they are gone.
            if (_isCurtainsDestroyed)
            {
                TryBarricadeWithBoards();
            }
            else
            {
                ToggleCurtains();
            }
        }
    }

    private void HandleDamageOverTime()
    {
        bool shouldTakeDamage = gameManager != null && gameManager.IsHomeDefenseActive && windowHitPoints > 0;

        // The coroutine clears its own handle when it ends by itself. When it is stopped here,
        // that line never runs, so the handle is cleared here instead.
        if (shouldTakeDamage && _damageCoroutine == null)
        {
            _damageCoroutine = StartCoroutine(TakeDamage());
        }
        else if (!shouldTakeDamage && _damageCoroutine != null)
        {
            StopCoroutine(_damageCoroutine);
            _damageCoroutine = null;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            _playerInside = true;
            _playerInventoryInRange = other.GetComponentInParent<Inventory>();
            UpdateInteractionHint();
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            _playerInside = false;
            _playerInventoryInRange = null;
            SetHintActive(false);
        }
    }

    private void ToggleCurtains()
    {
        if (_isCurtainsDestroyed)
        {
            return;
        }

        _isCurtainsOpen = !_isCurtainsOpen;

        Debug.Log(_isCurtainsOpen ? "Curtains opened!" : "Curtains closed!");
        ApplyCurtainsState();
    }

    private void ApplyCurtainsState()
    {
        if (_isCurtainsDestroyed)
        {
            if (curtainsClosed != null)
            {
                curtainsClosed.SetActive(false);
            }

            if (curtainsOpen != null)
            {
                curtainsOpen.SetActive(false);
            }

            return;
        }

        if (curtainsClosed != null)
        {
            curtainsClosed.SetActive(!_isCurtainsOpen);
        }

        if (curtainsOpen != null)
        {
            curtainsOpen.SetActive(_isCurtainsOpen);
        }
    }

    private void ApplyBoardsState()
    {
        if (boardsObject != null)
        {
            boardsObject.SetActive(_isBoardsActive);
        }
    }

    private void DestroyCurtains()
    {
        if (_isCurtainsDestroyed)
        {
            return;
        }

        _isCurtainsDestroyed = true;
        Debug.Log("Curtains destroyed after 2 damage!");
        ApplyCurtainsState();
        UpdateInteractionHint();
    }

    private void TryBarricadeWithBoards()
    {
        // An existing barricade is kept, and boards are spent only when none is up.
        if (_isBoardsActive)
        {
            return;
        }

        if (_playerInventoryInRange == null)
        {
            Debug.Log("Cannot barricade: player inventory not found.");
            return;
        }

        // If the inventory reports it cannot pay, nothing on the window changes.
        if (!_playerInventoryInRange.TrySpendBoards(boardsRequiredToBarricade))
        {
            Debug.Log($"Not enough boards to barricade. Need: {boardsRequiredToBarricade}");
            return;
        }

        _isBoardsActive = true;
        // The fresh barricade starts at full strength, and the window also gains bonus hit points;
        // with the defaults 5 becomes 10. Broken glass gains none, so it stays broken.
        _currentBoardsHitPoints = boardsHitPoints;
        if (windowHitPoints > 0)
        {
            windowHitPoints += boardsWindowHitPointBonus;
        }
        UpdateGlassSprite();
        ApplyBoardsState();
        UpdateInteractionHint();
        Debug.Log("Window barricaded with boards!");
    }

    private void BreakBoards()
    {
        if (!_isBoardsActive)
        {
            return;
        }

        _isBoardsActive = false;
        _currentBoardsHitPoints = boardsHitPoints;
        ApplyBoardsState();
        UpdateInteractionHint();
        Debug.Log("Boards have been destroyed after 5 damage.");
    }

    private void UpdateInteractionHint()
    {
        if (!_playerInside)
        {
            SetHintActive(false);
            return;
        }

        bool canToggleCurtains = !_isCurtainsDestroyed;
        // The hint hides while boards are up, since E then has nothing to do, and it returns once
        // they break.
        bool canBarricade = _isCurtainsDestroyed && !_isBoardsActive;
        SetHintActive(canToggleCurtains || canBarricade);
    }

    private void SetHintActive(bool active)
    {
        if (interactionHint != null)
        {
            interactionHint.SetActive(active);
        }
    }

    private void UpdateGlassSprite()
    {
        if (glassSpriteRenderer == null)
        {
            return;
        }

        if (windowHitPoints <= 0)
        {
            if (brokenGlassSprite != null)
            {
                glassSpriteRenderer.sprite = brokenGlassSprite;
            }

            return;
        }

        // Checked after the broken case, so this covers 1 and 2. The threshold is fixed and does
        // not scale with the barricade bonus.
        if (windowHitPoints <= 2)
        {
            if (crackedGlassSprite != null)
            {
                glassSpriteRenderer.sprite = crackedGlassSprite;
            }

            return;
        }

        if (intactGlassSprite != null)
        {
            glassSpriteRenderer.sprite = intactGlassSprite;
        }
    }

	   
    /// <summary>
    /// Each pass applies one hit, then waits a random interval. While boards are up, they take the
    /// hit alone and the window is spared. Otherwise, closed intact curtains lose a point in the
    /// same pass as the window, so with the defaults they are gone after two passes and the window
    /// is down to 3.
    /// </summary>
    IEnumerator TakeDamage()
    {
        // The conditions are rechecked after every wait, so the loop also ends on its own when
        // defense stops or the window breaks.
        while (windowHitPoints > 0 && gameManager != null && gameManager.IsHomeDefenseActive)
        {
            if (_isBoardsActive)
            {
                _currentBoardsHitPoints -= 1;
                Debug.Log($"Boards hit! Remaining board hit points: {_currentBoardsHitPoints}");

                if (_currentBoardsHitPoints <= 0)
                {
                    BreakBoards();
                }

                // Continue skips the window hit, and the loop condition is still rechecked after
                // the wait.
                yield return new WaitForSeconds(GetRandomDamageInterval());
                continue;
            }

            if (!_isCurtainsDestroyed && !_isCurtainsOpen)
            {
                curtainHitPoints -= 1;
                Debug.Log($"Curtains hit! Remaining curtain hit points: {curtainHitPoints}");

                if (curtainHitPoints <= 0)
                {
                    DestroyCurtains();
                }
            }

            windowHitPoints -= 1;
            Debug.Log($"Window hit! Remaining hit points: {windowHitPoints}");
            UpdateGlassSprite();

            if (windowHitPoints <= 0)
            {
                Debug.Log("The window has been broken!");
                // Breaking leaves the loop without a wait, so the handle is cleared at once.
                // HandleDamageOverTime then starts nothing more while hit points stay at zero.
                break;
            }

            yield return new WaitForSeconds(GetRandomDamageInterval());
        }

        _damageCoroutine = null;
    }

    private float GetRandomDamageInterval()
    {
        // Ordering the two bounds tolerates them being entered in reverse in the inspector.
        float min = Mathf.Min(minDamageInterval, maxDamageInterval);
        float max = Mathf.Max(minDamageInterval, maxDamageInterval);

        if (Mathf.Approximately(min, max))
        {
            return min;
        }

        // With the defaults, each wait lies between 0.6 and 1.4 seconds.
        return Random.Range(min, max);
    }
}
