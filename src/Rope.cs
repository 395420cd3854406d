using UnityEngine;

//rende possibile allungare una corda composta da molti pezzi
public class Rope : MonoBehaviour {

	public HingeJoint2D[] hinges;
	public Vector2 dir;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}

	//fa in modo che la corda sia più lunga (la sposta in diagonale con la punta della corda ferma)
	public void Stretch (float total) {
		// Every hinge anchor moves by the same amount along dir, so each call adds to the stretch.
		foreach (HingeJoint2D h in hinges) {
			h.connectedAnchor -= (dir * total);
		}
	}

}
