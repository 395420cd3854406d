/*
 * Adds velocity along this object's right axis to rigidbodies in the selected layers inside a box
 * sized by its scale, unless an Activator on it is off.
 */
using UnityEngine;

public class Wind : MonoBehaviour {
	public float forcefactor;
	public float maxSpeed;
	public LayerMask layers;

	void Start () {
		
	}
	
	void FixedUpdate () {
		if(GetComponent<Activator>() != null && !GetComponent<Activator>().state)
			return;

		Vector2 d = transform.right;
		float w = transform.localScale.x, h = transform.localScale.y;
		// p is the middle of the box's upwind edge; a body counts if it lies up to w ahead of p
		// and within h/2 to either side.
		Vector3 p = transform.position - transform.right * w * 0.5f;
		Rigidbody2D[] rs = FindObjectsOfType<Rigidbody2D>();

		for(int i = 0; i < rs.Length; i++) {
			if(((1 << rs[i].gameObject.layer) & layers.value) == 0 || Vector2.Dot(d.normalized, getSpeed(rs[i].gameObject)) > maxSpeed)
				continue;

			Vector2 gp = rs[i].transform.position - p;

			if(Vector2.Dot(gp, d.normalized) < 0)
				continue;

			float x = Mathf.Abs(Vector2.Dot(gp, d.normalized));
			float y = Mathf.Abs(Vector2.Dot(gp, Game.ortho(d).normalized));

			if(Mathf.Abs(y) > h * 0.5f || Mathf.Abs(x) > w)
				continue;

			// Added velocity is forcefactor over mass, falling linearly to zero at distance w, so
			// a body halfway gets half; bodies already faster than maxSpeed along the wind are
			// skipped.
			setSpeed(rs[i].gameObject, getSpeed(rs[i].gameObject) +
				d * (forcefactor / rs[i].mass) * (1 - Mathf.Min(1, x / w)));
		}
	}

	private Vector2 getSpeed(GameObject o) {
		if(o.GetComponent<Rigidbody2D>() != null)
			return o.GetComponent<Rigidbody2D>().velocity;

		return Vector2.zero;
	}

	private void setSpeed(GameObject o, Vector2 s) {
		if(o.GetComponent<Rigidbody2D>() != null)
			o.GetComponent<Rigidbody2D>().velocity = s;
	}
}
