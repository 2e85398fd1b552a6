/*
 * Makes a trigger zone act as a home. When a Player-tagged collider enters, the light's target
 * intensity drops to the dim value and the player and axe sprites are drawn at in-home sorting
 * orders. Exiting restores the normal intensity and the sorting orders captured in Start. Update
 * eases the light toward its target each frame. A static count shared by all homes backs
 * IsPlayerInAnyHome, and each home adds to it at most once.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class InHome : MonoBehaviour
{
    [SerializeField] private Light2D pointLight;
    [SerializeField] private SpriteRenderer playerSpriteRenderer;
    [SerializeField] private SpriteRenderer axeSpriteRenderer;
    [SerializeField] private float dimIntensity = 0.2f;
    [SerializeField] private float normalIntensity = 0.9f;
    [SerializeField] private float transitionSpeed = 2f;
    [SerializeField] private int playerInHomeSortingOrder = 6;
    [SerializeField] private int axeInHomeSortingOrder = 6;

    /// <summary>
    /// Shared across all instances. The playerInsideThisTrigger flag keeps each home to a
    /// contribution of at most one.
    /// </summary>
    private static int playersInsideCount;
    private bool playerInsideThisTrigger;
    private float targetIntensity;
    private int previousPlayerSortingOrder;
    private int previousAxeSortingOrder;

    public bool IsPlayerInside { get; private set; }

    public static bool IsPlayerInAnyHome => playersInsideCount > 0;

    void Start()
    {
        targetIntensity = normalIntensity;
        if (pointLight != null)
            pointLight.intensity = normalIntensity;

        if (playerSpriteRenderer != null)
        {
            // Captured once at Start; exiting always restores these values.
            previousPlayerSortingOrder = playerSpriteRenderer.sortingOrder;
        }

        if (axeSpriteRenderer != null)
        {
            previousAxeSortingOrder = axeSpriteRenderer.sortingOrder;
        }
    }

    void Update()
    {
        if (pointLight == null) return;
        // The change per frame is limited by speed. For example, at 2 per second, going from 0.9
        // to 0.2 takes 0.35 seconds.
        pointLight.intensity = Mathf.MoveTowards(pointLight.intensity, targetIntensity, transitionSpeed * Time.deltaTime);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            targetIntensity = dimIntensity;
            IsPlayerInside = true;

            if (playerSpriteRenderer != null)
            {
                playerSpriteRenderer.sortingOrder = playerInHomeSortingOrder;
            }

            if (axeSpriteRenderer != null)
            {
                axeSpriteRenderer.sortingOrder = axeInHomeSortingOrder;
            }

            // Stops a second Player-tagged collider entering the same home from counting twice.
            if (!playerInsideThisTrigger)
            {
                playerInsideThisTrigger = true;
                playersInsideCount++;
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            targetIntensity = normalIntensity;
            IsPlayerInside = false;

            if (playerSpriteRenderer != null)
            {
                playerSpriteRenderer.sortingOrder = previousPlayerSortingOrder;
            }

            if (axeSpriteRenderer != null)
            {
                axeSpriteRenderer.sortingOrder = previousAxeSortingOrder;
            }

            if (playerInsideThisTrigger)
            {
                playerInsideThisTrigger = false;
                // Clamped so the shared count never drops below zero.
                playersInsideCount = Mathf.Max(0, playersInsideCount - 1);
            }
        }
    }

    private void OnDisable()
    {
        // Releases this home's share if it is disabled while occupied, so IsPlayerInAnyHome does
        // not stay true.
        if (playerInsideThisTrigger)
        {
            playerInsideThisTrigger = false;
            playersInsideCount = Mathf.Max(0, playersInsideCount - 1);
        }
    }
}
