/*
 * Applies buoyancy to rigidbodies in the selected layers that touch this collider, scaled by how
 * much of each body lies inside it. Start builds a death-area polygon one unit below the water's
 * outline. Each FixedUpdate, unless an Activator on this object is off, samples a grid over each
 * body, adds upward and horizontal velocity up to set limits, and brakes excess horizontal speed.
 * Bodies without a Character are also turned toward the nearest multiple of 90 degrees.
 */
using UnityEngine;

public class Water : MonoBehaviour {
	public float testDensity;
	public float forceFactor;
	public float angularForceFactor;
	public float maxSpeed;
	public float forceFactorX;
	public float maxSpeedX;
	public float brake;
	public LayerMask layers;
	public PolygonCollider2D deathArea;

	void Start () {
		// Points are cloned, then each one is lowered by one local unit.
		Vector2[] p = (Vector2[]) GetComponent<PolygonCollider2D>().points.Clone();

		for(int i = 0; i < p.Length; i++)
			p[i].y -= 1;

		deathArea.points = p;
	}

	void FixedUpdate() {
		if(GetComponent<Activator>() != null && !GetComponent<Activator>().state)
			return;
		
		Collider2D d = GetComponent<Collider2D>();
		Rigidbody2D[] rs = FindObjectsOfType<Rigidbody2D>();

		for(int i = 0; i < rs.Length; i++) {
			Collider2D c = rs[i].GetComponent<Collider2D>();

			if(((1 << rs[i].gameObject.layer) & layers.value) == 0 || !d.IsTouching(c))
				continue;

			float s = 0;

			// s grows by testDensity for each grid point inside both colliders: spacing 0.5 over a
			// fully submerged 1 by 1 body gives 3 by 3 points and s = 4.5.
			for(float x = c.bounds.min.x; x <= c.bounds.max.x; x += testDensity)
				for(float y = c.bounds.min.y; y <= c.bounds.max.y; y += testDensity) {
					if(d.OverlapPoint(new Vector2(x, y)) && c.OverlapPoint(new Vector2(x, y)))
						s += testDensity;
				}
				
			Vector2 acc = getSpeed(rs[i].gameObject);

			if(acc.y < maxSpeed)
				setSpeed(rs[i].gameObject, acc + Vector2.up * s * forceFactor);

			acc = getSpeed(rs[i].gameObject);

			if((forceFactorX > 0 && acc.x < maxSpeedX) || (forceFactorX < 0 && acc.x > -maxSpeedX))
				setSpeed(rs[i].gameObject, acc + Vector2.right * s * forceFactorX);

			acc = getSpeed(rs[i].gameObject);

			if(Mathf.Abs(acc.x) > maxSpeedX)
				setSpeed(rs[i].gameObject, acc.y * Vector2.up + acc.x / brake * Vector2.right);

			if(rs[i].GetComponent<Character>() == null) {
				// h and l are the multiples of 90 below and above the rotation; spin is pushed
				// toward the nearer one, more strongly the farther away it is and the larger s is.
				float h = Mathf.Floor(rs[i].rotation / 90) * 90;
				float l = Mathf.Ceil(rs[i].rotation / 90) * 90;

				if(Mathf.Abs(h - rs[i].rotation) < Mathf.Abs(l - rs[i].rotation))
					rs[i].angularVelocity -= angularForceFactor * s * (Mathf.Abs(h - rs[i].rotation) / 90);
				else
					rs[i].angularVelocity += angularForceFactor * s * (Mathf.Abs(l - rs[i].rotation) / 90);
			}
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
