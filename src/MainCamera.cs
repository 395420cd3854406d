/*
 * Follows the player with the camera, optionally centring between the player and a second object,
 * and moves the field of view toward a zoom target. FixedUpdate computes velocities for position
 * and field of view, then clears the requests secFollow, toZoom and toFollowOffset, so other code
 * has to set them again every physics step. Update applies those velocities each frame, then
 * box-casts against limitsLayers and clamps the view inside the limit colliders.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class MainCamera : MonoBehaviour {
	[Space]
	public float followSmooth = 10;
	public float maxSpeed = 1;
	public float maxFollowDistance = 100;
	public float zoomSmooth = 10;
	/// <summary>
	/// A toZoom of 0 means returning to the starting field of view.
	/// </summary>
	[HideInInspector] public float toZoom = 1;
	[HideInInspector] public GameObject secFollow;
	[HideInInspector] public Vector3 toFollowOffset;
	public Vector3 defaultFollowOffset;
	private Vector2 speed;
	private float sizeSpeed;

	[Space]
	public LayerMask limitsLayers;

	private float startSize;
	private Vector3 followOffset;

	void Start () {
		Camera cam = GetComponent<Camera>();
		// startSize is the starting field of view: the default zoom, and the minimum when framing
		// two targets.
		startSize = cam.fieldOfView;
	}

	public void teleport() {
		GameObject p = Game.player.gameObject;
		transform.position = new Vector3(p.transform.position.x, p.transform.position.y, transform.position.z);
	}
	
	void FixedUpdate () {
		GameObject p = Game.player.gameObject;

		if(p == null) {
			speed = Vector2.zero;

			return;
		}

		Vector3 acc = p.transform.position + followOffset - transform.position;

		if(secFollow != null)
			acc = (p.transform.position + followOffset + secFollow.transform.position) * 0.5f - transform.position;
		
		// per is distance over maxFollowDistance, capped at 1. dist runs from followSmooth at zero
		// distance to 1 at the cap, so followSmooth 10 at half the distance gives 5.5 and the
		// camera covers 1/5.5 of the gap per step.
		float per = Mathf.Min(acc.magnitude / maxFollowDistance, 1);
		float dist = 1 + (followSmooth - 1) * (1 - per);

		// Only x and y follow, capped at maxSpeed units per second; z is left unchanged.
		speed = (acc.x * Vector2.right + acc.y * Vector2.up) / dist / Time.fixedDeltaTime;

		if(speed.magnitude > maxSpeed)
			speed = maxSpeed * speed.normalized;

		Camera[] cams = GetComponentsInChildren<Camera>();

		// Every child camera overwrites the shared sizeSpeed, so the last one in the list decides
		// it.
		foreach(Camera c in cams) {
			if(secFollow != null) {
				// Each angle is twice the x-z angle from forward to a target; the widest of these
				// and startSize becomes the target field of view.
				float ang1 = Vector3.Angle(Vector3.forward, new Vector3(p.transform.position.x - transform.position.x, 0, p.transform.position.z - transform.position.z)) * 2;
				float ang2 = Vector3.Angle(Vector3.forward, new Vector3(secFollow.transform.position.x - transform.position.x, 0, secFollow.transform.position.z - transform.position.z)) * 2;

				sizeSpeed = (Mathf.Max(ang1, ang2, startSize) - c.fieldOfView) / zoomSmooth / Time.fixedDeltaTime;
			} else if(toZoom != 0)
				sizeSpeed = (toZoom - c.fieldOfView) / zoomSmooth / Time.fixedDeltaTime;
			else
				sizeSpeed = (startSize - c.fieldOfView) / zoomSmooth / Time.fixedDeltaTime;
		}

		// followOffset closes a tenth of the gap each step: from 0 toward 10 it reads 1, then 1.9.
		followOffset += (toFollowOffset - followOffset) / 10;
		secFollow = null;
		toZoom = 0;
		toFollowOffset = defaultFollowOffset;
	}

	void Update () {
		Camera cam = GetComponent<Camera>();
		// Position and field of view advance by the stored velocities times frame time, which
		// smooths motion between physics steps.
		Vector2 v = speed * Time.deltaTime;

		transform.position += v.x * Vector3.right + v.y * Vector3.up;

		Camera[] cams = GetComponentsInChildren<Camera>();

		foreach(Camera c in cams)
			c.fieldOfView += sizeSpeed * Time.deltaTime;

		// w and h are the world width and height visible at depth -z, read from viewport corners.
		float w = Mathf.Abs(cam.ViewportToWorldPoint(Vector3.forward * -transform.position.z).x - cam.ViewportToWorldPoint(Vector3.right + Vector3.forward * -transform.position.z).x);
		float h = Mathf.Abs(cam.ViewportToWorldPoint(Vector3.forward * -transform.position.z).y - cam.ViewportToWorldPoint(Vector3.up + Vector3.forward * -transform.position.z).y);
		Vector2 f = new Vector2(Mathf.Abs(w) * 0.5f, Mathf.Abs(h) * 0.5f);
		Vector2 o = transform.position;
		Bounds b = new Bounds(transform.position, Vector3.zero);

		// Box casts in four directions find the nearest limit colliders; a missing hit puts that
		// side at a finite far point, so that it does not clamp and the other sides still do.
		RaycastHit2D hit = Physics2D.BoxCast(o, f, 0, Vector2.up, Mathf.Infinity, limitsLayers.value);

		if(hit.collider == null)
			b.Encapsulate(o + Vector2.up * 100000);
		else
			b.Encapsulate(hit.point - Vector2.up * 0.01f);

		hit = Physics2D.BoxCast(o, f, 0, Vector2.left, Mathf.Infinity, limitsLayers.value);

		if(hit.collider == null)
			b.Encapsulate(o + Vector2.left * 100000);
		else
			b.Encapsulate(hit.point - Vector2.left * 0.01f);

		hit = Physics2D.BoxCast(o, f, 0, Vector2.right, Mathf.Infinity, limitsLayers.value);

		if(hit.collider == null)
			b.Encapsulate(o + Vector2.right * 100000);
		else
			b.Encapsulate(hit.point - Vector2.right * 0.01f);

		hit = Physics2D.BoxCast(o, f, 0, Vector2.down, Mathf.Infinity, limitsLayers.value);

		if(hit.collider == null)
			b.Encapsulate(o + Vector2.down * 100000);
		else
			b.Encapsulate(hit.point - Vector2.down * 0.01f);

		// Each edge is pushed back inside b: with w 20 and b.min.x 0, a camera at x 5 moves to 10.
		if(transform.position.x - w * 0.5f < b.min.x)
			transform.position = Vector3.right * (b.min.x + w * 0.5f) + transform.position.y * Vector3.up + transform.position.z * Vector3.forward;

		if(transform.position.x + w * 0.5f > b.max.x)
			transform.position = Vector3.right * (b.max.x - w * 0.5f) + transform.position.y * Vector3.up + transform.position.z * Vector3.forward;

		if(transform.position.y - h * 0.5f < b.min.y)
			transform.position = transform.position.x * Vector3.right + Vector3.up * (b.min.y + h * 0.5f) + transform.position.z * Vector3.forward;

		if(transform.position.y + h * 0.5f > b.max.y)
			transform.position = transform.position.x * Vector3.right + Vector3.up * (b.max.y - h * 0.5f) + transform.position.z * Vector3.forward;
	}
}
