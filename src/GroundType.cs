/*
 * Holds the step and landing audio sources for a ground type.
 */
using UnityEngine;

public class GroundType : MonoBehaviour {
	public AudioSource stepAudio;
	public AudioSource hitAudio;
}
