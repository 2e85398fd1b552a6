/*
 * Tints a skill button to show whether the skill is locked. The button is found lazily on the same
 * object if it is not assigned, and the image defaults to the button's target graphic. Unlock
 * works once only and returns whether the state changed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Skill : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private Image buttonImage;

    // Visual feedback colors for lock state.
    [SerializeField] private Color lockedColor = new Color(1f, 1f, 1f, 0.45f);
    [SerializeField] private Color unlockedColor = new Color(1f, 1f, 1f, 1f);

    [SerializeField] private bool _isUnlocked;

    /// <summary>
    /// Falls back to the Button on this object if none is assigned.
    /// </summary>
    public Button Button
    {
        get
        {
            if (button == null)
            {
                button = GetComponent<Button>();
            }

            return button;
        }
    }

    public bool IsUnlocked => _isUnlocked;

    private void Awake()
    {
        // Ensure button reference is initialized.
        _ = Button;

        if (buttonImage == null && button != null)
        {
            // Used only if the target graphic is an Image; otherwise no tint is applied.
            buttonImage = button.targetGraphic as Image;
        }

        ApplyVisualState();
    }

    public bool Unlock()
    {
        // A repeat call returns false and repeats none of the side effects.
        if (_isUnlocked)
        {
            return false;
        }

        _isUnlocked = true;
        ApplyVisualState();
        ApplyBonusToPlayer();
        return true;
    }

    private void ApplyVisualState()
    {
        if (buttonImage == null)
        {
            return;
        }

        // Image.color tints the sprite, so the default locked color keeps the sprite's hue at 0.45
        // alpha.
        buttonImage.color = _isUnlocked ? unlockedColor : lockedColor;
    }

    private void ApplyBonusToPlayer()
    {
    }
}
