/*
 * Mirrors a trigger into an Animator: while the trigger is active it plays stateName whenever
 * layer 0 is in another state, and it copies the trigger's state into the bool parameter paramName
 * every frame.
 */
using UnityEngine;

public class AnimActivator : MonoBehaviour {

    public Animator animator;
    public string stateName, paramName;

    public Trigger trigger;
    
	void Start () {
	}
	
	void Update ()
    {
        if (!string.IsNullOrEmpty(stateName) && trigger.active){
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName(stateName))
            {
                animator.Play(stateName);
            }
        }

        if (!string.IsNullOrEmpty(paramName))
        {
            animator.SetBool(paramName, trigger.active);
        }
	}
}
