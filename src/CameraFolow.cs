/*
 * Moves the camera after each frame toward a target with a dead zone. The camera stays put while
 * the target is inside a box around it; otherwise it moves just far enough to put the target back
 * on the box edge, smoothed by SmoothDamp. Static flags on Wadrobe and InHome choose one of three
 * sets of smoothing and dead-zone values, and one of three zoom levels for orthographic cameras.
 * Positions are kept inside level bounds shrunk by half the camera's view.
 */
using UnityEngine;

public class CameraFolow : MonoBehaviour
{
    [SerializeField] private Transform target;
    [SerializeField][Min(0f)] private float smoothTime = 0.12f;
    [SerializeField] private Vector2 deadZoneSize = new Vector2(1.5f, 1f);
    [SerializeField] private bool useHomeFollowSettings = true;
    [SerializeField][Min(0f)] private float homeSmoothTime = 0.2f;
    [SerializeField] private Vector2 homeDeadZoneSize = new Vector2(0.8f, 0.6f);
    [SerializeField] private bool clampToLevelBounds = true;
    [SerializeField] private Vector2 levelMin = new Vector2(-10f, -5f);
    [SerializeField] private Vector2 levelMax = new Vector2(10f, 5f);
    [SerializeField] private bool zoomInHome = true;
    [SerializeField][Min(0.01f)] private float homeOrthographicSize = 3.5f;
    [SerializeField] private bool zoomInWadrobe = true;
    [SerializeField][Min(0.01f)] private float wadrobeOrthographicSize = 2.6f;
    [SerializeField][Min(0f)] private float wadrobeSmoothTime = 0.08f;
    [SerializeField] private Vector2 wadrobeDeadZoneSize = Vector2.zero;
    [SerializeField][Min(0f)] private float zoomSmoothTime = 0.2f;

    /// <summary>
    /// SmoothDamp velocity carried between frames and shared by all three settings sets, so
    /// switching sets keeps the current motion.
    /// </summary>
    private Vector3 velocity;
    private Camera cachedCamera;
    /// <summary>
    /// Zoom used outside home and Wadrobe; it is read from the camera in Awake.
    /// </summary>
    private float defaultOrthographicSize;
    private float zoomVelocity;

    private void Awake()
    {
        cachedCamera = GetComponent<Camera>();
        if (cachedCamera != null)
        {
            defaultOrthographicSize = cachedCamera.orthographicSize;
        }
    }

    private void LateUpdate()
    {
        if (target == null)
        {
            return;
        }

        bool isInWadrobe = Wadrobe.IsPlayerInAnyWadrobe;
        bool shouldUseHomeSettings = useHomeFollowSettings && InHome.IsPlayerInAnyHome;

        // Inside a Wadrobe the camera frames the active Wadrobe rather than the target; if no
        // Wadrobe is active it falls back to the target.
        Transform followTarget = isInWadrobe && Wadrobe.ActiveWadrobe != null
            ? Wadrobe.ActiveWadrobe.transform
            : target;

        // Wadrobe values take priority over home values, and home values apply only when
        // useHomeFollowSettings is on.
        float activeSmoothTime = isInWadrobe ? wadrobeSmoothTime : (shouldUseHomeSettings ? homeSmoothTime : smoothTime);
        Vector2 activeDeadZone = isInWadrobe ? wadrobeDeadZoneSize : (shouldUseHomeSettings ? homeDeadZoneSize : deadZoneSize);

        Vector3 cameraPosition = transform.position;
        Vector3 desiredPosition = cameraPosition;

        float halfWidth = activeDeadZone.x * 0.5f;
        float halfHeight = activeDeadZone.y * 0.5f;

        float deltaX = followTarget.position.x - cameraPosition.x;
        float deltaY = followTarget.position.y - cameraPosition.y;

        // Example: a dead zone 1.5 wide gives halfWidth 0.75. With the camera at x 0 and the
        // target at x 2, deltaX is 2 > 0.75, so the desired x becomes 2 - 0.75 = 1.25 and the
        // target sits on the zone's right edge.
        if (Mathf.Abs(deltaX) > halfWidth)
        {
            desiredPosition.x = followTarget.position.x - Mathf.Sign(deltaX) * halfWidth;
        }

        if (Mathf.Abs(deltaY) > halfHeight)
        {
            desiredPosition.y = followTarget.position.y - Mathf.Sign(deltaY) * halfHeight;
        }

        // Keeps the camera's own depth, so following never changes z.
        desiredPosition.z = cameraPosition.z;
        desiredPosition = ClampToLevelBounds(desiredPosition);

        Vector3 smoothedPosition = Vector3.SmoothDamp(cameraPosition, desiredPosition, ref velocity, activeSmoothTime);
        // Clamping again after smoothing keeps the written position inside the bounds even while
        // the camera is still easing in from outside them.
        transform.position = ClampToLevelBounds(smoothedPosition);

        // Zoom is updated after the move, so this frame's clamp used the previous orthographic
        // size.
        UpdateZoom();
    }

    private void UpdateZoom()
    {
        // zoomInHome gates all zooming, including the Wadrobe zoom; a perspective camera is never
        // zoomed.
        if (!zoomInHome || cachedCamera == null || !cachedCamera.orthographic)
        {
            return;
        }

        float targetOrthographicSize = defaultOrthographicSize;
        if (zoomInWadrobe && Wadrobe.IsPlayerInAnyWadrobe)
        {
            targetOrthographicSize = wadrobeOrthographicSize;
        }
        else if (InHome.IsPlayerInAnyHome)
        {
            targetOrthographicSize = homeOrthographicSize;
        }

        cachedCamera.orthographicSize = Mathf.SmoothDamp(
            cachedCamera.orthographicSize,
            targetOrthographicSize,
            ref zoomVelocity,
            zoomSmoothTime
        );
    }

    /// <summary>
    /// For an orthographic camera the level rectangle is narrowed by half the view, so the view's
    /// edges stay inside. Otherwise the half sizes stay 0 and only the camera's centre is clamped.
    /// </summary>
    private Vector3 ClampToLevelBounds(Vector3 position)
    {
        if (!clampToLevelBounds)
        {
            return position;
        }

        float halfHeight = 0f;
        float halfWidth = 0f;

        if (cachedCamera != null && cachedCamera.orthographic)
        {
            halfHeight = cachedCamera.orthographicSize;
            halfWidth = halfHeight * cachedCamera.aspect;
        }

        float minX = levelMin.x + halfWidth;
        float maxX = levelMax.x - halfWidth;
        float minY = levelMin.y + halfHeight;
        float maxY = levelMax.y - halfHeight;

        // When the view is wider than the level the range inverts, and the camera is pinned to the
        // level centre. Example: levelMin.x -10, levelMax.x 10 and halfWidth 12 give minX 2 > maxX
        // -2, so both become 0.
        if (minX > maxX)
        {
            maxX = minX = (levelMin.x + levelMax.x) * 0.5f;
        }

        if (minY > maxY)
        {
            maxY = minY = (levelMin.y + levelMax.y) * 0.5f;
        }

        position.x = Mathf.Clamp(position.x, minX, maxX);
        position.y = Mathf.Clamp(position.y, minY, maxY);
        return position;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Vector3 center = transform.position;
        // Draws the dead zone in yellow around the camera and the level bounds in cyan. The
        // Wadrobe dead zone is not drawn.
        Vector2 activeDeadZone = Application.isPlaying && useHomeFollowSettings && InHome.IsPlayerInAnyHome
            ? homeDeadZoneSize
            : deadZoneSize;
        Vector3 size = new Vector3(activeDeadZone.x, activeDeadZone.y, 0f);
        Gizmos.DrawWireCube(center, size);

        Gizmos.color = Color.cyan;
        Vector3 boundsCenter = new Vector3((levelMin.x + levelMax.x) * 0.5f, (levelMin.y + levelMax.y) * 0.5f, transform.position.z);
        Vector3 boundsSize = new Vector3(levelMax.x - levelMin.x, levelMax.y - levelMin.y, 0f);
        Gizmos.DrawWireCube(boundsCenter, boundsSize);
    }
}
