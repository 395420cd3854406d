using UnityEngine;

//Fa in modo che questo oggetto ignori un certo collider
public class IgnoreCollision : MonoBehaviour {

	public Collider2D[] colliders;

	// Use this for initialization
	void Start () {
		foreach (Collider2D c in colliders) {
			foreach (Collider2D m in GetComponents<Collider2D>()) {
				// Every collider on this object ignores each listed collider.
				Physics2D.IgnoreCollision(c, m);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}

}
