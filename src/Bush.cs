/*
 * Changes a bush sprite's sortingOrder between two values depending on whether an object tagged
 * Player is inside its trigger.
 */
using UnityEngine;

public class Bush : MonoBehaviour
{
    /// <summary>
    /// Both this and sortingLayerInside are written to sortingOrder, not to the sorting layer.
    /// </summary>
    [SerializeField] private int sortingLayerOutside;
    [Header("Tree Render")]
    [SerializeField] private int sortingLayerInside = 1;
    [SerializeField] private SpriteRenderer bushSpriteRenderer;

    void Start()
    {

        if (bushSpriteRenderer == null)
        {
            // This search includes this object itself as well as its children.
            bushSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }

        if (bushSpriteRenderer != null)
        {
            bushSpriteRenderer.sortingOrder = sortingLayerOutside;
        }


    }

    void OnTriggerEnter2D(Collider2D other)
    {        
        if (other.CompareTag("Player") && bushSpriteRenderer != null)
        {
            bushSpriteRenderer.sortingOrder = sortingLayerInside;
        }
    }
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player") && bushSpriteRenderer != null)
        {
            bushSpriteRenderer.sortingOrder = sortingLayerOutside;
        }
    }
}
