/*
 * Leaf node whose value is its trigger's active flag.
 */
using UnityEngine;

public class EquationValue : EquationNode {

    public Trigger t;

    public override bool getValue()
    {
        return t.active;
    }
}
