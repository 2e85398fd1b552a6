/*
 * Shows and hides a sprite group with fades and gives it a recurring small jolt while it is
 * visible. Enabling the object starts a fade-in from zero alpha and a loop that periodically moves
 * it along a direction and back. Hiding it runs a fade-out that then deactivates the object. Three
 * coroutine handles track the fade-in, the movement loop and the fade-out; starting one stops the
 * ones it replaces, and OnDisable stops all of them and puts the object back at its rest position.
 * SetVisible(true) on an inactive object only activates it and leaves the fade-in to OnEnable.
 * Alpha is always the base alpha captured in Awake multiplied by a factor.
 */
using System.Collections;
using UnityEngine;

public class H2 : MonoBehaviour
{
    [Header("Appearance")]
    [Min(0.01f)]
    [SerializeField] private float appearDuration = 0.35f;
    [Min(0.01f)]
    [SerializeField] private float disappearDuration = 0.25f;

    [Header("Tick Timing")]
    [Min(0f)]
    [SerializeField] private float minTickInterval = 0.6f;
    [Min(0f)]
    [SerializeField] private float maxTickInterval = 1.4f;

    [Header("Movement")]
    [SerializeField] private Vector2 moveDirection = Vector2.right;
    [Min(0f)]
    [SerializeField] private float moveDistance = 0.2f;
    [Min(0.01f)]
    [SerializeField] private float moveDuration = 0.08f;
    [Min(0.01f)]
    [SerializeField] private float returnDuration = 0.12f;

    private Vector3 _startLocalPosition;
    private Coroutine _tickCoroutine;
    private Coroutine _appearanceCoroutine;
    private Coroutine _visibilityCoroutine;
    private SpriteRenderer[] _spriteRenderers;
    /// <summary>
    /// Captured once so that SetAlpha scales the original alpha, and repeated fades do not
    /// compound.
    /// </summary>
    private Color[] _baseColors;

    private void Awake()
    {
        // The true argument includes renderers on inactive children.
        _spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
        _baseColors = new Color[_spriteRenderers.Length];

        for (int i = 0; i < _spriteRenderers.Length; i++)
        {
            _baseColors[i] = _spriteRenderers[i].color;
        }
    }

    private void OnEnable()
    {
        // The rest position is re-read on every enable. The movement loop and OnDisable both work
        // relative to it, so a position set while the object was disabled becomes the new rest
        // position.
        _startLocalPosition = transform.localPosition;
        ShowImmediateFadeIn();
    }

    private void OnDisable()
    {
        if (_tickCoroutine != null)
        {
            StopCoroutine(_tickCoroutine);
            _tickCoroutine = null;
        }

        if (_appearanceCoroutine != null)
        {
            StopCoroutine(_appearanceCoroutine);
            _appearanceCoroutine = null;
        }

        if (_visibilityCoroutine != null)
        {
            StopCoroutine(_visibilityCoroutine);
            _visibilityCoroutine = null;
        }

        // A movement could be stopped mid-way, so the position is reset here.
        transform.localPosition = _startLocalPosition;
    }

    public void SetVisible(bool visible)
    {
        if (visible)
        {
            if (!gameObject.activeSelf)
            {
                // Returns here because activation runs OnEnable, which already starts the fade-in;
                // a second call would restart it.
                gameObject.SetActive(true);
                return;
            }

            ShowImmediateFadeIn();
            return;
        }

        // Hiding an object that is already inactive does nothing.
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (_visibilityCoroutine != null)
        {
            StopCoroutine(_visibilityCoroutine);
        }

        // The fade-out routine itself stops the fade-in and the movement loop before it fades.
        _visibilityCoroutine = StartCoroutine(FadeOutAndDisableRoutine());
    }

    private void ShowImmediateFadeIn()
    {
        if (_visibilityCoroutine != null)
        {
            StopCoroutine(_visibilityCoroutine);
            _visibilityCoroutine = null;
        }

        // The fade always restarts from fully transparent, even if the object was already visible
        // or half-faded.
        SetAlpha(0f);

        if (_appearanceCoroutine != null)
        {
            StopCoroutine(_appearanceCoroutine);
        }

        _appearanceCoroutine = StartCoroutine(FadeInRoutine());

        // A loop that is already running is kept, so its timing is not reset.
        if (_tickCoroutine == null)
        {
            _tickCoroutine = StartCoroutine(TickMoveRoutine());
        }
    }

    private IEnumerator FadeOutAndDisableRoutine()
    {
        if (_appearanceCoroutine != null)
        {
            StopCoroutine(_appearanceCoroutine);
            _appearanceCoroutine = null;
        }

        if (_tickCoroutine != null)
        {
            StopCoroutine(_tickCoroutine);
            _tickCoroutine = null;
        }

        // Keeps the duration above zero so the division below cannot divide by zero.
        float duration = Mathf.Max(0.01f, disappearDuration);
        float elapsed = 0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // For example, with a duration of 0.25 and frame steps of 0.1, t goes 0.4, 0.8, then 1
            // (clamped), and the loop ends.
            float t = Mathf.Clamp01(elapsed / duration);
            SetAlpha(1f - t);
            yield return null;
        }

        SetAlpha(0f);
        // Cleared before deactivation so that OnDisable does not try to stop this routine while it
        // is finishing.
        _visibilityCoroutine = null;
        gameObject.SetActive(false);
    }

    private IEnumerator FadeInRoutine()
    {
        float duration = Mathf.Max(0.01f, appearDuration);
        float elapsed = 0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / duration);
            SetAlpha(t);
            yield return null;
        }

        SetAlpha(1f);
        _appearanceCoroutine = null;
    }

    private void SetAlpha(float alpha)
    {
        if (_spriteRenderers == null)
        {
            return;
        }

        float clampedAlpha = Mathf.Clamp01(alpha);
        for (int i = 0; i < _spriteRenderers.Length; i++)
        {
            if (_spriteRenderers[i] == null)
            {
                continue;
            }

            // Falls back to the renderer's current color if no base color was captured for this
            // index.
            Color color = i < _baseColors.Length ? _baseColors[i] : _spriteRenderers[i].color;
            // For example, a base alpha of 0.8 with a factor of 0.5 gives 0.4.
            color.a *= clampedAlpha;
            _spriteRenderers[i].color = color;
        }
    }

    private IEnumerator TickMoveRoutine()
    {
        while (true)
        {
            float interval = GetRandomTickInterval();
            if (interval > 0f)
            {
                yield return new WaitForSeconds(interval);
            }

            // A zero direction falls back to right. Normalizing makes moveDistance the actual
            // distance: direction (3,4) with distance 0.2 gives an offset of (0.12, 0.16).
            Vector3 offset = (moveDirection.sqrMagnitude > 0f ? (Vector3)(moveDirection.normalized) : Vector3.right) * moveDistance;
            Vector3 targetPosition = _startLocalPosition + offset;

            // Moves out and then back; each nested move finishes before the next one starts.
            yield return MoveLocalPosition(_startLocalPosition, targetPosition, moveDuration);
            yield return MoveLocalPosition(targetPosition, _startLocalPosition, returnDuration);
        }
    }

    private IEnumerator MoveLocalPosition(Vector3 from, Vector3 to, float duration)
    {
        // A zero or negative duration snaps straight to the target.
        if (duration <= 0f)
        {
            transform.localPosition = to;
            yield break;
        }

        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / duration);
            transform.localPosition = Vector3.Lerp(from, to, t);
            yield return null;
        }

        transform.localPosition = to;
    }

    private float GetRandomTickInterval()
    {
        // Works even if the bounds are entered in reverse: 1.4 and 0.6 still give a range of 0.6
        // to 1.4. Equal bounds return a fixed value, and a value of 0 skips the wait.
        float min = Mathf.Min(minTickInterval, maxTickInterval);
        float max = Mathf.Max(minTickInterval, maxTickInterval);
        if (Mathf.Approximately(min, max))
        {
            return min;
        }

        return Random.Range(min, max);
    }
}
