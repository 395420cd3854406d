using UnityEngine;

//fa in modo che un oggetto si muova da un punto all'altro e poi ricominci dal punto di partenza
public class StartToEnd : MonoBehaviour {

	public GameObject start;
	public GameObject end;
	public Vector2 speed;

	// Use this for initialization
	void Start () {
		// Velocity is set only once; drag or collisions can change it later.
		GetComponent<Rigidbody2D>().velocity = speed;
	}

	void FixedUpdate() {
		Rigidbody2D r = GetComponent<Rigidbody2D>();
		//se l'oggetto ha superato il punto di fine, lo riporta all'altezza del punto di partenza
		if (Vector2.Dot(speed, r.position - (Vector2)end.transform.position) > 0) {
			// Returns it to the start line while keeping its offset across the direction of
			// movement.
			transform.position = start.transform.position + Vector3.ProjectOnPlane((Vector3)r.position - start.transform.position, speed.normalized);
		}
	}

}
