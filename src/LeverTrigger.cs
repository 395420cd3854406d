/*
 * Flips active when the Active button is pressed while something on playerLayer overlaps this
 * object; with oneTime set, only the first successful press flips it.
 */
using UnityEngine;

public class LeverTrigger : Trigger {

    public LayerMask playerLayer;

    private bool activated;

    public bool oneTime = true;

    void Start(){
    }
    void Update()
    {
        if (Input.GetButtonDown("Active"))
        {
            if (!oneTime || (oneTime && !activated))
            {
                if (Game.overlap(gameObject, Vector2.zero, Vector2.zero, playerLayer, true) != null)
                {
                    active = !active;
                    activated = true;
                }
            }
        }
    }
}
