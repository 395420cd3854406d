/*
 * Turns a boolean condition into Activate and Deactivate messages broadcast to this object and its
 * children, sent only on a frame where the condition changed. Start takes the first sample without
 * broadcasting, so an object whose condition starts true gets no Activate message.
 */
using UnityEngine;

public class Activator : MonoBehaviour {

    public string equationText;
    private EquationNode equation;

    public Trigger trigger;

    public bool state;
    private bool lastState;

    // Use this for initialization
    void Start () {
        if(!string.IsNullOrEmpty(equationText)){
            equation = EquationNode.generate(equationText);
        }

        state = getValue();
    }
	
    // Update is called once per frame
    void Update ()
    {
        lastState = state;
        state = getValue();

        if (state != lastState)
        {
            if (state)
            {
                BroadcastMessage("Activate", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                BroadcastMessage("Deactivate", SendMessageOptions.DontRequireReceiver);
            }
        }
	}
    
    /// <summary>
    /// The equation takes precedence over the trigger; with neither set, the condition is always
    /// true.
    /// </summary>
    bool getValue(){
        if (equation == null){
            if (trigger == null)
            {
                return true;
            }
            return trigger.active;
        }

        return equation.getValue();
    }
}
