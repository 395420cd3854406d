/*
 * Leaf node that is true while its trigger is inactive.
 */
using UnityEngine;

public class EquationNotValue : EquationNode {

    public Trigger t;

    public override bool getValue()
    {
        return !t.active;
    }
}
