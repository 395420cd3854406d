using UnityEngine;

//move is the opposite of another object 
public class MoveInverse : MonoBehaviour {

	public Rigidbody2D o;
	public float factorX;
	public float factorY;
	private Vector2 startPos;
	private Vector2 thisStartPos;

	// Use this for initialization
	void Start () {
		// Both start positions are taken once; factors of -1 give movement exactly opposite to o.
		startPos = o.position;
		thisStartPos = GetComponent<Rigidbody2D>().position;
	}

	void FixedUpdate() {
		Vector2 pos = o.position - startPos;
		GetComponent<Rigidbody2D>().MovePosition(thisStartPos + new Vector2(pos.x * factorX, pos.y * factorY));
	}

}
