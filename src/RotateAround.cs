using UnityEngine;

//funzione per ruotare l'oggetto attorno ad un punto
public class RotateAround : MonoBehaviour {

	public Vector2 center;
	public float speed;
	private float radius;
	private float t;

	
	// Use this for initialization
	void Start () {
		// Radius and starting angle come from the position at start, so the body starts where it stands.
		Vector2 c = (Vector2) transform.position - center;
		radius = c.magnitude;
		t = Mathf.Atan2(c.y, c.x);
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		if (GetComponent<Activator>() != null && !GetComponent<Activator>().state) {
			return;
		}
		// speed is in degrees per second, turned into radians.
		t += speed * Mathf.Deg2Rad * Time.fixedDeltaTime;
		Vector2 v = center + radius * Mathf.Cos(t) * Vector2.right + radius * Mathf.Sin(t) * Vector2.up;
		GetComponent<Rigidbody2D>().MovePosition(v);
	}

}
