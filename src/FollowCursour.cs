/*
 * Keeps a UI element beside a target RectTransform given through SetTarget. Each LateUpdate it
 * converts the target's centre to screen space, adds a pixel offset and converts the result into
 * its parent's local space. The canvas render mode decides which camera the conversions use.
 */
using UnityEngine;

public class FollowCursour : MonoBehaviour
{
    [SerializeField] private Vector2 targetOffset = new Vector2(60f, 0f);

    private RectTransform _rectTransform;
    private RectTransform _parentRect;
    private Canvas _canvas;
    private RectTransform _target;

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        if (_rectTransform != null)
        {
            // Null when the parent is not a RectTransform; the anchored position is then set from
            // raw screen coordinates.
            _parentRect = _rectTransform.parent as RectTransform;
        }

        _canvas = GetComponentInParent<Canvas>();
    }

    private void LateUpdate()
    {
        if (_rectTransform == null || _target == null)
        {
            return;
        }

        _rectTransform.anchoredPosition = GetTargetAnchoredPosition();
    }

    public void SetTarget(RectTransform target)
    {
        _target = target;
    }

    public void ClearTarget()
    {
        _target = null;
    }

    private Vector2 GetTargetAnchoredPosition()
    {
        if (_target == null)
        {
            return _rectTransform != null ? _rectTransform.anchoredPosition : Vector2.zero;
        }

        Camera eventCamera = GetEventCamera();
        Vector3 targetWorldPosition = _target.TransformPoint(_target.rect.center);
        // targetOffset is added in screen pixels, so 60 on x puts the element 60 pixels to the
        // right of the target centre on screen.
        Vector2 targetScreenPosition = RectTransformUtility.WorldToScreenPoint(eventCamera, targetWorldPosition) + targetOffset;

        if (_parentRect == null)
        {
            return targetScreenPosition;
        }

        RectTransformUtility.ScreenPointToLocalPointInRectangle(_parentRect, targetScreenPosition, eventCamera, out Vector2 localPoint);
        return localPoint;
    }

    private Camera GetEventCamera()
    {
        // Overlay canvases map to the screen without a camera, so null is passed to both
        // conversions.
        if (_canvas == null || _canvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            return null;
        }

        return _canvas.worldCamera;
    }
}
