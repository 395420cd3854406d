using UnityEngine;

//Suona un suono quando l'oggetto colpisce un altro oggetto
public class CollisionSound : MonoBehaviour {

	public AudioSource hitSound;

	/// <summary>
	/// A hit is heard only if its volume, speed change times hitSoundVolumeFactor, exceeds this
	/// value.
	/// </summary>
	public float hitMinSoundVolume = 0.25f;
	public float hitSoundVolumeFactor;
	public float hitWait = 1;
	public float hitAngleVar = 30;

	private Vector2 lastSpeed;
	private float t;

	// Use this for initialization
	void Start () {
	}

	
	// Update is called once per frame
	void FixedUpdate () {
		// Velocity before the next contact, compared with the velocity after it in collision.
		lastSpeed = GetComponent<Rigidbody2D>().velocity;
		t += Time.fixedDeltaTime;
	}

	void OnCollisionEnter2D(Collision2D coll) {
		collision(coll);
	}
	void OnCollisionStay2D(Collision2D coll) {
		collision(coll);
	}

	void collision(Collision2D coll) {
		float speedDiff = (lastSpeed - GetComponent<Rigidbody2D>().velocity).magnitude;
		float vol = speedDiff * hitSoundVolumeFactor;
		// It must also change direction by more than hitAngleVar degrees, and hitWait seconds must
		// have passed since the last sound.
		if (vol > hitMinSoundVolume && t > hitWait && Vector2.Angle(GetComponent<Rigidbody2D>().velocity, lastSpeed) > hitAngleVar) {
			Game.PlaySound(hitSound, transform.position).volume = vol;
			t = 0;
		}
	}

}
