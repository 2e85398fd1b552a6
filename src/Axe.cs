/*
 * Lets the player chop the tree in reach by pressing E, but only while the inventory holds at
 * least one axe. Callers mark the tree in reach through SetCurrentTree and ClearCurrentTree. Each
 * press plays a swing animation and asks the tree to take damage, and a cooldown spaces out
 * successful hits. The inventory's AxeCountChanged event keeps the held axe object shown only
 * while an axe is owned.
 */
using UnityEngine;

public class Axe : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Inventory playerInventory;
    [SerializeField] private GameObject axeObject;
    [SerializeField] private Animator axeAnimator;

    [Header("Chop")]
    [Min(1)] [SerializeField] private int damagePerHit = 1;
    [Min(0f)] [SerializeField] private float hitCooldown = 0.35f;
    [SerializeField] private string axeSwingStateName = "AxeSwing";

    private bool _isAxeVisible;
    /// <summary>
    /// Time.time before which presses are ignored; it starts at 0, so the first hit is allowed at
    /// once.
    /// </summary>
    private float _nextHitTime;
    /// <summary>
    /// Only one tree is tracked; a later SetCurrentTree replaces it, so the most recently set tree
    /// is the one hit.
    /// </summary>
    private Trees _currentTree;

    /// <summary>
    /// Looks for an Inventory on this object, then on its parents, when none is assigned; with none
    /// found, chopping and visibility updates do nothing.
    /// </summary>
    private void Awake()
    {
        if (playerInventory == null)
        {
            playerInventory = GetComponent<Inventory>();
        }

        if (playerInventory == null)
        {
            playerInventory = GetComponentInParent<Inventory>();
        }
    }

    private void Start()
    {
        RefreshAxeVisibility();
    }

    private void Update()
    {
        if (!Input.GetKeyDown(KeyCode.E))
        {
            return;
        }

        TryHitTree();
    }

    private void OnEnable()
    {
        // Awake runs before this, so the inventory found there is the one subscribed; the matching
        // unsubscribe is in OnDisable.
        if (playerInventory != null)
        {
            playerInventory.AxeCountChanged += OnAxeCountChanged;
        }

        RefreshAxeVisibility();
    }

    private void OnDisable()
    {
        if (playerInventory != null)
        {
            playerInventory.AxeCountChanged -= OnAxeCountChanged;
        }
    }

    private void OnAxeCountChanged(int newCount)
    {
        RefreshAxeVisibility();
    }

    public void SetCurrentTree(Trees tree)
    {
        _currentTree = tree;
    }

    public void ClearCurrentTree(Trees tree)
    {
        // Clears only when the given tree is the current one, so leaving an old tree after
        // entering a new one keeps the new target.
        if (_currentTree == tree)
        {
            _currentTree = null;
        }
    }

    private void TryHitTree()
    {
        if (playerInventory == null || playerInventory.AxeCount <= 0)
        {
            return;
        }

        if (_currentTree == null)
        {
            return;
        }

        if (Time.time < _nextHitTime)
        {
            return;
        }

        // The swing plays even when the chop fails, and the cooldown starts only when TryChop
        // returns true, so a failed press can be retried at once. With hitCooldown 0.35 and a hit
        // at 10.0 s, presses before 10.35 s are ignored.
        PlayAxeAnimation();
        if (_currentTree.TryChop(damagePerHit))
        {
            _nextHitTime = Time.time + hitCooldown;
        }
    }

    private void PlayAxeAnimation()
    {
        if (axeAnimator == null)
        {
            // Includes inactive children and caches what it finds for later swings.
            axeAnimator = GetComponentInChildren<Animator>(true);
        }

        if (axeAnimator == null)
        {
            return;
        }

        axeAnimator.SetTrigger(axeSwingStateName);
    }

    private void RefreshAxeVisibility()
    {
        if (axeObject == null || playerInventory == null)
        {
            return;
        }

        bool shouldBeVisible = playerInventory.AxeCount > 0;
        // Skips SetActive when nothing changed, compared with the object's own state so that an
        // axe the scene left shown is hidden while none is owned.
        if (shouldBeVisible == axeObject.activeSelf)
        {
            return;
        }

        _isAxeVisible = shouldBeVisible;
        axeObject.SetActive(_isAxeVisible);
    }
}
