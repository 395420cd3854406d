using UnityEngine;

public class OverlapTrigger : Trigger {

    public LayerMask layers;

    public Collider2D coll;

    void FixedUpdate()
    {
        active = Game.overlapAll(gameObject, Vector2.zero, Vector2.zero, layers.value, true).Length > 0;

        // Also active if the chosen collider overlaps, whatever its layer.
        if(!active){
            Collider2D[] colls = Game.overlapAll(gameObject, Vector2.zero, Vector2.zero, -1, true);

            foreach(Collider2D c in colls){
                if(c == coll){
                    active = true;
                }  
            }
        }
    }
}
