/*
 * Each physics step, active is set from Game.overEntity for this object with zero offsets.
 */
using UnityEngine;

public class EntityTrigger : Trigger {

    void FixedUpdate(){
        active = Game.overEntity(gameObject, Vector2.zero, Vector2.zero);
    }
}
