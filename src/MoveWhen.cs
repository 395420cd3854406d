using UnityEngine;

[System.Serializable]
public class WhenState{
    public string equationText;
    public Vector2 pos;
    public float speed;

    private EquationNode equation;

    /// <summary>
    /// The equation is parsed on first use, so the named objects must exist by then.
    /// </summary>
    public bool getValue()
    {
        if (equation == null)
        {
            equation = EquationNode.generate(equationText);
        }
        return equation.getValue();
    }
}

/// <summary>
/// Moves the body toward the pos of the first state whose equation is true; if none is true, state
/// 0 is used.
/// </summary>
public class MoveWhen : MonoBehaviour {

    public WhenState[] states;
    
	void Start () {
	}
	
	void FixedUpdate()
    {
        int index = 0;
        Rigidbody2D r = GetComponent<Rigidbody2D>();

        for (int i = 0; i < states.Length; i++) { 
            if(states[i].getValue()){
                index = i;
                break;
            }
        }

        Vector2 delta = states[index].pos - r.position;

        // Speed is the smaller of speed and the speed that reaches pos in one step, so the body
        // stops on pos instead of passing it.
        r.velocity = delta.normalized * Mathf.Min(delta.magnitude / Time.fixedDeltaTime, states[index].speed);
	}
}
