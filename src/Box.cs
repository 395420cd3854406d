using UnityEngine;

/// <summary>
/// A box the player can push and pull; once nobody drags it, it stops sliding.
/// </summary>
public class Box : MonoBehaviour
{
    public LayerMask blockLayers;
    public float blockDistance = 0.05f;

    [HideInInspector]
    public bool isDrag;

    void FixedUpdate()
    {
        // isDrag is set by the player in each step that it pushes or pulls this box.
        if (!isDrag)
        {
            Rigidbody2D r = GetComponent<Rigidbody2D>();
            r.velocity = Vector2.up * r.velocity.y;
        }

        isDrag = false;
    }

    /// <summary>
    /// True when something in blockLayers lies just beside the box toward Vector2.right * side.
    /// </summary>
    public bool isBlock(int side)
    {
        RaycastHit2D hit;

        // The cast starts a little behind the box, so a blocker already touching it is still hit.
        return Game.cast(gameObject, Vector2.left * side * blockDistance, Vector2.right * side * (blockDistance + blockDistance), Vector2.zero,
            Vector2.left * side, 90, blockLayers.value, out hit);
    }
}
