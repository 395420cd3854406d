/*
 * Stores in PlayerPrefs the highest order among places a Player object is found over.
 */
using UnityEngine;

public class Place : MonoBehaviour {
	public GameObject start;
	public float order;
	
	void Start () {
		
	}

	void FixedUpdate() {
		if(Game.overType(gameObject, Vector2.zero, Vector2.zero, System.Type.GetType("Player")) && order > PlayerPrefs.GetFloat("StartPlace", -1))
			PlayerPrefs.SetFloat("StartPlace", order);
	}
}
