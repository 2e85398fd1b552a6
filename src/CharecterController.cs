/*
 * Reads raw movement axes every frame and moves a Rigidbody2D toward a fixed top speed in physics
 * steps, with separate rates for speeding up and slowing down. It also flips the sprite to face
 * the horizontal input and sets the Walk animator flag while there is input. The Animator and
 * SpriteRenderer fall back to the first ones found on child objects.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class CharecterController : MonoBehaviour
{
    [SerializeField] private Animator characterAnimator;
    [SerializeField] private SpriteRenderer characterSpriteRenderer;

    [SerializeField] float moveSpeed = 5f;
    [SerializeField] float acceleration = 20f;
    [SerializeField] float deceleration = 25f;
    [SerializeField] private bool autoSetupRigidbody = true;

    private Rigidbody2D rb;
    private Vector2 moveInput;
    /// <summary>
    /// Hashed once so the per-step SetBool avoids a string lookup.
    /// </summary>
    private static readonly int WalkHash = Animator.StringToHash("Walk");

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();

        if (characterAnimator == null)
        {
            Animator[] animators = GetComponentsInChildren<Animator>(true);
            for (int i = 0; i < animators.Length; i++)
            {
                // Skips components on this object itself, so only a child's Animator is used; the
                // SpriteRenderer search below does the same.
                if (animators[i].gameObject != gameObject)
                {
                    characterAnimator = animators[i];
                    break;
                }
            }
        }

        if (characterSpriteRenderer == null)
        {
            SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                if (spriteRenderers[i].gameObject != gameObject)
                {
                    characterSpriteRenderer = spriteRenderers[i];
                    break;
                }
            }
        }

        if (autoSetupRigidbody)
        {
            rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            rb.interpolation = RigidbodyInterpolation2D.Interpolate;
            rb.freezeRotation = true;
        }
    }

    private void Update()
    {
        float h = Input.GetAxisRaw("Horizontal");
        float v = Input.GetAxisRaw("Vertical");

        // Normalising makes diagonal input length 1, so diagonals are no faster than straight
        // moves; zero input stays zero.
        moveInput = new Vector2(h, v).normalized;

        if (characterSpriteRenderer != null)
        {
            // A small band around 0 leaves the facing unchanged when there is no horizontal input.
            if (h > 0.01f)
            {
                characterSpriteRenderer.flipX = false;
            }
            else if (h < -0.01f)
            {
                characterSpriteRenderer.flipX = true;
            }
        }
    }

    private void FixedUpdate()
    {
        Vector2 targetVelocity = moveInput * moveSpeed;
        // Example: with deceleration 25 and fixedDeltaTime 0.02, speed falls by 0.5 per step, so
        // stopping from 5 takes 10 steps.
        float accel = moveInput.sqrMagnitude > 0.01f ? acceleration : deceleration;
        rb.linearVelocity = Vector2.MoveTowards(rb.linearVelocity, targetVelocity, accel * Time.fixedDeltaTime);

        if (characterAnimator != null)
        {
            characterAnimator.SetBool(WalkHash, moveInput.sqrMagnitude > 0.01f);
        }
    }
}
