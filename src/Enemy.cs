/*
 * Moves a Rigidbody2D straight toward the player at a fixed speed, optionally rotating to face it,
 * and stops once within a stop distance. While it stands in range that distance shrinks toward
 * minStopDistance, so the enemy creeps closer over time. The player is found by tag in Awake and
 * looked up again each physics step while missing. Touching a Player-tagged collider destroys that
 * object.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Enemy : MonoBehaviour
{
    [SerializeField] private bool autoFindPlayerByTag = true;

    [Header("Target")]
    [SerializeField] private Transform player;

    [Header("Follow")]
    [Min(0f)] [SerializeField] private float moveSpeed = 3f;
    [Min(0f)] [SerializeField] private float stopDistance = 0.7f;
    [Min(0f)] [SerializeField] private float minStopDistance = 0f;
    [Min(0f)] [SerializeField] private float stopDistanceShrinkRate = 0.25f;

    [Header("Rotation")]
    [SerializeField] private bool rotateToPlayer = true;
    [SerializeField] private float rotationOffset = 0f;

    private Rigidbody2D _rb;
    private float _currentStopDistance;

    private void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        _rb.freezeRotation = true;
        // Starts at the larger of the two values, so the working distance is never below
        // minStopDistance.
        _currentStopDistance = Mathf.Max(minStopDistance, stopDistance);

        TryFindPlayer();
    }

    private void TryFindPlayer()
    {
        if (player != null || !autoFindPlayerByTag)
        {
            return;
        }

        GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
        if (playerObject != null)
        {
            player = playerObject.transform;
        }
    }

    private void FixedUpdate()
    {
        if (player == null)
        {
            TryFindPlayer();
            if (player == null)
            {
                // Zeroes velocity so the enemy stands still instead of drifting while there is no
                // player.
                _rb.linearVelocity = Vector2.zero;
                return;
            }
        }

        Vector2 toPlayer = (Vector2)player.position - _rb.position;

        RotateTowardsPlayer(toPlayer);

        if (toPlayer.magnitude <= _currentStopDistance)
        {
            _rb.linearVelocity = Vector2.zero;
            if (_currentStopDistance > minStopDistance)
            {
                // Example: stop distance 0.7, shrink rate 0.25 and 0.02 s steps remove 0.005 per
                // step, so it reaches a minimum of 0 after 2.8 s in range. The distance never
                // grows back.
                _currentStopDistance = Mathf.Max(minStopDistance, _currentStopDistance - stopDistanceShrinkRate * Time.fixedDeltaTime);
            }

            return;
        }

        Vector2 moveDirection = toPlayer.normalized;
        _rb.linearVelocity = moveDirection * moveSpeed;
    }

    private void RotateTowardsPlayer(Vector2 toPlayer)
    {
        // Skips near-zero offsets, which give no usable direction.
        if (!rotateToPlayer || toPlayer.sqrMagnitude < 0.0001f)
        {
            return;
        }

        // Atan2 gives 0 degrees when the player lies along +x, and rotationOffset is added to that
        // angle.
        float targetAngle = Mathf.Atan2(toPlayer.y, toPlayer.x) * Mathf.Rad2Deg + rotationOffset;
        _rb.MoveRotation(targetAngle);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            Destroy(other.gameObject);
            Debug.Log("Enemy has reached the player!");
        }
    }
}
