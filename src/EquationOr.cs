/*
 * True when any child is true and false with no children; after the first true child the rest are
 * not evaluated.
 */
using UnityEngine;

public class EquationOr : EquationNode
{
      public override bool getValue()
      {
          bool b = false;

          foreach (EquationNode node in childs)
          {
              b = b || node.getValue();
          }

          return b;
      }
}
