using UnityEngine;

//Attiva la collisione con dei collider
public class OnlyCollide : MonoBehaviour {

	public Collider2D[] colliders;

	// Use this for initialization
	void Start () {
		// Ignores every collider in the scene at start, then turns collision back on for the
		// listed ones only; colliders created later are not affected.
		Collider2D[] cs = FindObjectsOfType<Collider2D>();
		foreach (Collider2D c in cs) {
			foreach (Collider2D m in GetComponents<Collider2D>()) {
				Physics2D.IgnoreCollision(c, m, true);
			}
		}
		foreach (Collider2D c in colliders) {
			foreach (Collider2D m in GetComponents<Collider2D>()) {
				Physics2D.IgnoreCollision(c, m, false);
			}
		}

	}
	
	// Update is called once per frame
	void Update () {
		
	}

}
