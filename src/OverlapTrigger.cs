/*
 * Each physics step, active is true if anything on layers overlaps this object, or otherwise if
 * coll is among all overlapping colliders; that all-layer query runs only when the first finds
 * nothing.
 */
using UnityEngine;

public class OverlapTrigger : Trigger {

    public LayerMask layers;

    public Collider2D coll;

    void FixedUpdate()
    {
        bool overlap = Game.overlapAll(gameObject, Vector2.zero, Vector2.zero, layers.value, true).Length > 0;

        if(!overlap){
            Collider2D[] colls = Game.overlapAll(gameObject, Vector2.zero, Vector2.zero, Physics2D.AllLayers, true);

            foreach(Collider2D c in colls){
                if(c == coll){
                    overlap = true;
                }  
            }
        }

        active = overlap;
    }
}
