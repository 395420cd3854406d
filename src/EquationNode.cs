/*
 * Builds and evaluates boolean expressions over scene triggers, written as sums of products.
 * generate splits on '+' for OR terms and on '.' for AND factors, and a leading '-' negates a
 * factor. Each factor is a GameObject name whose Trigger is looked up once at parse time. Example:
 * "A.-B+C" becomes Or(And(A, not B), And(C)).
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EquationNode {
    public List<EquationNode> childs = new List<EquationNode>();

    public static EquationNode generate(string s)
    {
        EquationOr or = new EquationOr();

        string[] ors = s.Split('+');
        string[] ands;

        for(int i = 0; i < ors.Length; i++){
            EquationAnd and = new EquationAnd();
            or.childs.Add(and);

            ands = ors[i].Split('.');

            for(int j = 0; j < ands.Length; j++){
              
                // Names are not trimmed, so spaces around the operators become part of the
                // looked-up name.
                if(ands[j].StartsWith("-"))
                {
                    EquationNotValue value = new EquationNotValue();
                    value.t = GameObject.Find(ands[j].Substring(1)).GetComponent<Trigger>();
                    and.childs.Add(value);
                }
                else
                {
                    EquationValue value = new EquationValue();
                    value.t = GameObject.Find(ands[j]).GetComponent<Trigger>();
                    and.childs.Add(value);
                }        
            }
        }

        return or;
    }

    public virtual bool getValue(){
        return false;
    }
}
