/*
 * True only when every child is true, and true with no children; after the first false child the
 * rest are not evaluated.
 */
using UnityEngine;

public class EquationAnd : EquationNode {

    public override bool getValue()
    {
        bool b = true;

        foreach(EquationNode node in childs){
            b = b && node.getValue();
        }

        return b;
    }
}
