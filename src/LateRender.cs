using UnityEngine;

//questo script fa renderizzare l'oggetto come se fosse in un altro punto
public class LateRender : MonoBehaviour {

	private Vector3 actualPos;
	private Quaternion actualRotation;
	private float actualTime;

	private Vector3 nextPos;
	private Quaternion nextRotation;
	private float nextTime;

	private GameObject parent;
	private Vector3 localOffset;

	// Use this for initialization
	void Start () {
		// Offset from the parent at start, added back after the interpolated pose is set.
		localOffset = transform.localPosition;
		parent = GetComponentInParent<Rigidbody2D>().gameObject;
		nextPos = parent.transform.position;
		nextRotation = parent.transform.rotation;
		nextTime = Time.time;
		actualPos = nextPos;
		actualRotation = nextRotation;
		actualTime = nextTime;
	}

	//questo script non viene eseguito ogni frame, quindi potrebbe renderizzare meno spesso
	void OnWillRenderObject() {
		// Drawn one physics step behind, so the time falls between the two stored steps.
		float t = Time.time - Time.fixedDeltaTime;
		//percentuale tra due movimenti
		float timeFactor = (t - actualTime) / (nextTime - actualTime);
		//interpola tra i due valori per fare in modo che l'animazione sia fluida anche se il rendering è lento
		transform.position = Vector3.Lerp(actualPos, nextPos, timeFactor);
		transform.rotation = Quaternion.Lerp(actualRotation, nextRotation, timeFactor);
		transform.localPosition += localOffset;
	}

	//ogni volta che fisica si muove, memorizza i dati sul movimento che è successo per poi renderlo a disposizione per il rendering delle animazioni
	//non ho trovato nessuna funzione che si comporti come la FixedUpdate durante il rendering
	void FixedUpdate () {
		// Moves the window forward: the last sample becomes the old one and the parent's current
		// pose is the new one.
		actualPos = nextPos;
		actualRotation = nextRotation;
		actualTime = nextTime;

		nextPos = parent.transform.position;
		nextRotation = parent.transform.rotation;
		nextTime = Time.time;
	}
}
