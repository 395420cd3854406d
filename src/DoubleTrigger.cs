/*
 * Reports the combined state of two triggers through four events: neither active, only a, only b,
 * or both. An event fires only on a frame where either trigger changed, and the remembered states
 * start false, so a start with both off fires nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class DoubleTrigger : MonoBehaviour
{
    public Trigger a, b;

    public UnityEvent onDeactive, onA, onB, onActive;

    bool lastA, lastB;
	
	void Update ()
    {
        if(a.active != lastA || b.active != lastB){
            if(!a.active && !b.active){
                onDeactive.Invoke();
            }else if(a.active && !b.active){
                onA.Invoke();
            }else if(!a.active && b.active){
                onB.Invoke();
            }else{
                onActive.Invoke();
            }

            lastA = a.active;
            lastB = b.active;
        }
	}
}
