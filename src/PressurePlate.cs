using UnityEngine;

public class PressurePlate : Trigger {
    public LayerMask layers;

    // Use this for initialization
    void Start () {
        
	}
    /// <summary>
    /// Active is worked out afresh each step and set once, so the plate switches off as soon as no
    /// qualifying body overlaps; only non-kinematic bodies count.
    /// </summary>
    private void FixedUpdate () {
        bool pressed = false;
        Collider2D[] cols = Game.overlapAll(gameObject, Vector2.zero, Vector2.zero, layers.value, true);
        foreach (Collider2D c in cols) {
            if (c.GetComponent<Rigidbody2D>() != null && !c.GetComponent<Rigidbody2D>().isKinematic) {
                pressed = true;
            }
        }
        active = pressed;
	}
}
