/*
 * Links a collider to the GroundType whose sounds characters play.
 */
using UnityEngine;

public class Ground : MonoBehaviour {
	public GroundType type;
}
