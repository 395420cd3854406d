/*
 * Makes a collider solid or passable with the power. show and hide either turn it into a trigger
 * at once or set activate; invert decides which, and with invert false it solidifies on show.
 * While activate is set, FixedUpdate makes the collider solid only once no non-kinematic rigidbody
 * touches it, so it does not close on a body inside it.
 */
using UnityEngine;

public class PowerBlock : PowerActivator {
    private bool activate;
    public bool invert;

	void FixedUpdate()
    {
        if (activate)
        { 
            Collider2D coll = GetComponent<Collider2D>();
            Collider2D[] colls = Physics2D.OverlapAreaAll(coll.bounds.min, coll.bounds.max, Physics2D.AllLayers);

            foreach (Collider2D c in colls)
            {
                if (c.GetComponent<Rigidbody2D>() != null && !c.GetComponent<Rigidbody2D>().isKinematic && coll.IsTouching(c))
                {
                    return;
                }
            }

            coll.isTrigger = false;
        }
	}

    public override void show()
    {
        Collider2D coll = GetComponent<Collider2D>();

        activate = false;
        if (!invert)
        {
            activate = true;
        }
        else
        {
            coll.isTrigger = true;
        }
    }

    public override void hide()
    {
        Collider2D coll = GetComponent<Collider2D>();

        activate = false;
        if (invert)
        {
            activate = true;
        }
        else
        {
            coll.isTrigger = true;
        }
    }
}
