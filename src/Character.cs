/*
 * Moves a platform character by computing its own velocity every physics step and writing it to
 * the rigidbody, rather than letting forces build it up. FixedUpdate first carries the body along
 * with any rigidbody it stood on in the previous step. It then casts for ground, snaps onto it and
 * sends an OnGround message to what lies beneath, adds scaled gravity, and hands off to
 * processOnGround or processOffGround. Input comes in through the public fields horizontal,
 * startJump and jumping, and the collision callbacks copy physics-resolved velocity back into
 * speed between steps. Collision with the collider being stood on is switched off, and is switched
 * back on at the next step or on destroy.
 */
using UnityEngine;

/// <summary>
/// Payload sent with the OnGround message: the character that landed and the ground hit found by
/// its cast.
/// </summary>
public class GroundHit {
	public Character c;
	public RaycastHit2D hit;

	public GroundHit(Character c, RaycastHit2D hit) {
		this.c = c;
		this.hit = hit;
	}
}

public class Character : MonoBehaviour {
	public GameObject sprite;
	public float moveSpeed = 4;
	public float brakeSmooth = 1.2f;
	[Space]
	public float jumpSpeed = 10;
	public float maxFallSpeed = 100;
	public float maxMoveSpeed = 20;
	public int maxJumps = 2;
	[Space]
	public float groundAngle = 60;
	public float gravityFactor = 2;
	public float step = 1;
	public float raycastCorrection = 0.01f;
	public float sideDetection = 0.1f;
	public float groundHitSoundFactor = 0.5f;
	[Space]
	public float animSpeedFactor;
	public LayerMask staticLayers;
	[Space]
	public float horizontal;
	public bool startJump;
	public bool jumping;
	public bool ignorePlatform;
	public bool flipX;

	private int jumps;
	private Vector2 speed;
	/// <summary>
	/// Signed sprite scale kept across steps; the sign of its x records facing, and getSide reads
	/// it.
	/// </summary>
	private Vector3 scale = Vector3.one;
	private Vector3 startScale;
	/// <summary>
	/// Rigidbody of the ground stood on; with relativePos, relativeOffset and lastPos it is
	/// captured at landing so the next FixedUpdate can carry the character along.
	/// </summary>
	private Rigidbody2D baseObject;
	private Vector2 relativePos;
	private Vector2 relativeOffset;
	private Vector2 lastPos;
	/// <summary>
	/// Bit mask of every layer that collides with this object's layer, built in Start.
	/// </summary>
	private int allLayers;
	/// <summary>
	/// Collider currently stood on; collision between it and this character is disabled while this
	/// is set.
	/// </summary>
	private Collider2D ground;
	private bool onGround;
	private bool lastOnGround;
	private Vector2 groundNormal;
	private Collider2D pushObject;
	private bool canMoveRight;
	private bool canMoveLeft;
	private bool jumped;
	private bool pushing;

	void Start () {
		startScale = sprite.transform.localScale;
		allLayers = 0;

		// Sets bit i for each of the 32 layers whose collision with this layer is not ignored; if
		// only layers 0 and 8 collide, the mask is 0x101.
		for(int i = 0; i < 32; i++)
			if(!Physics2D.GetIgnoreLayerCollision(i, gameObject.layer))
				allLayers |= 1 << i;

		Collider2D c = GetComponent<Collider2D>();

		// Each character gets its own zero-friction material, so contact friction does not slow
		// the speed this class writes.
		c.sharedMaterial = new PhysicsMaterial2D();
		c.sharedMaterial.friction = 0;
		c.enabled = false;
		c.enabled = true;
	}

	/// <summary>
	/// Jump is 0 on the ground, 1 while rising and 2 while falling; Speed is zero unless input and
	/// velocity share a sign.
	/// </summary>
	private void updateSprite() {
		Animator a = GetComponent<Animator>();

		if(!onGround) {
			if(speed.y < 0)
				a.SetInteger("Jump", 2);
			else
				a.SetInteger("Jump", 1);
		} else
			a.SetInteger("Jump", 0);

		if(horizontal * speed.x <= 0)
			a.SetFloat("Speed", 0);
		else
			a.SetFloat("Speed", Mathf.Abs(speed.x) * animSpeedFactor);

		// On the ground, facing changes only when velocity and input agree, so sliding against the
		// input keeps the old facing; in the air velocity alone decides, and zero speed.x keeps
		// the last scale.
		if(onGround) {
			if(speed.x > 0 && horizontal > 0)
				scale = Mathf.Abs(startScale.x) * Vector3.right + startScale.y * Vector3.up + startScale.z * Vector3.forward;

			if(speed.x < 0 && horizontal < 0)
				scale = Mathf.Abs(startScale.x) * Vector3.left + startScale.y * Vector3.up + startScale.z * Vector3.forward;
		} else {
			if(speed.x > 0)
				scale = Mathf.Abs(startScale.x) * Vector3.right + startScale.y * Vector3.up + startScale.z * Vector3.forward;

			if(speed.x < 0)
				scale = Mathf.Abs(startScale.x) * Vector3.left + startScale.y * Vector3.up + startScale.z * Vector3.forward;
		}

		// flipX mirrors the result once more: facing right with flipX set draws with a negative x
		// scale.
		sprite.transform.localScale = new Vector3(scale.x * (!flipX ? 1 : -1), scale.y, scale.z);
	}

	/// <summary>
	/// Ground movement: clears vertical speed, brakes, applies a pending jump, adds input, then
	/// casts along the slope to stop at steep walls and to detect pushing.
	/// </summary>
	private void processOnGround() {
		Rigidbody2D r = GetComponent<Rigidbody2D>();

		// Clearing vertical speed discards the gravity FixedUpdate just added, so it never builds
		// up while grounded.
		speed = speed.x * Vector2.right;

		// With no input, or above maxMoveSpeed, horizontal speed is divided by brakeSmooth each
		// step: 10 with 1.2 becomes about 8.33.
		if(horizontal == 0 || Mathf.Abs(speed.x) > maxMoveSpeed)
			speed = speed.x / brakeSmooth * Vector2.right + speed.y * Vector2.up;

		// A held jump starts only if the character was also grounded in the previous step, and it
		// costs one jump.
		if(jumps > 0 && jumping && lastOnGround) {
			speed = speed.x * Vector2.right + jumpSpeed * Vector2.up;
			jumps--;
			jumped = true;
			startJump = false;
		}

		// Input applies while below maxMoveSpeed, or at any speed when it lowers the magnitude of
		// speed.x. At 25 with a limit of 20 and moveSpeed 4, horizontal -1 gives 21 and is
		// applied, while +1 is not.
		if(Mathf.Abs(speed.x) < maxMoveSpeed || Mathf.Abs(speed.x + horizontal * moveSpeed) < Mathf.Abs(speed.x))
			speed += horizontal * moveSpeed * Vector2.right;

		RaycastHit2D hit;
		// acc is speed times fixedDeltaTime taken along Game.ortho(groundNormal) through a dot
		// product with the velocity direction.
		Vector2 acc = Game.ortho(groundNormal) * Vector2.Dot(Game.ortho(groundNormal), speed.normalized) * speed.magnitude * Time.fixedDeltaTime;

		// The cast starts raycastCorrection behind and reaches sideDetection past this step's
		// motion. A normal within 90 - groundAngle degrees of horizontal (30 for groundAngle 60)
		// is a wall, so the body is placed sideDetection short of it and horizontal speed is
		// dropped.
		if(Game.cast(gameObject, -acc.normalized * raycastCorrection, acc + acc.normalized * (raycastCorrection + sideDetection),
			Vector2.zero, Vector2.up, 360, staticLayers.value, out hit)) {
			if(Vector2.Angle(hit.normal, Vector2.left) < 90 - groundAngle || Vector2.Angle(hit.normal, Vector2.right) < 90 - groundAngle) {
				r.position = hit.centroid - acc.normalized * sideDetection;
				speed = speed.y * Vector2.up;
			}
		}

		// The same cast over allLayers only sets pushing and records the collider without stopping
		// the body; FixedUpdate clears both at the start of every step.
		if(Game.cast(gameObject, -acc.normalized * raycastCorrection, acc + acc.normalized * (raycastCorrection + sideDetection),
			Vector2.zero, Vector2.up, 360, allLayers, out hit)) {
			if(Vector2.Angle(hit.normal, Vector2.left) < 90 - groundAngle || Vector2.Angle(hit.normal, Vector2.right) < 90 - groundAngle) {
				pushing = true;
				pushObject = hit.collider;
			}
		}
	}

	/// <summary>
	/// Air movement: spends a jump on leaving the ground, handles air jumps, caps fall speed and
	/// ignores input toward walls.
	/// </summary>
	private void processOffGround() {
		// Walking off a ledge uses up the first jump, so with maxJumps 2 one air jump remains;
		// after a ground jump jumps is already 1 and this does not fire.
		if(jumps == maxJumps)
			jumps--;

		// A press in the air spends one of the jumps left.
		if(jumps > 0 && startJump) {
			speed = speed.x * Vector2.right + jumpSpeed * Vector2.up;
			jumps--;
			jumped = true;
			startJump = false;
		}

		// Fall speed is clamped to -maxFallSpeed; upward speed is not capped here.
		if(speed.y < -maxFallSpeed)
			speed = speed.x * Vector2.right - maxFallSpeed * Vector2.up;

		RaycastHit2D hit;

		// Short side casts limited to 90 - groundAngle mark walls; both flags are reset to true at
		// the end of every FixedUpdate.
		if(Game.cast(gameObject, Vector2.right * raycastCorrection, -Vector2.right * (raycastCorrection + sideDetection), Vector2.zero,
			Vector2.right, 90 - groundAngle, allLayers, out hit))
			canMoveLeft = false;

		if(Game.cast(gameObject, Vector2.left * raycastCorrection, -Vector2.left * (raycastCorrection + sideDetection), Vector2.zero,
			Vector2.left, 90 - groundAngle, allLayers, out hit))
			canMoveRight = false;

		// Same acceleration rule as on the ground, except that input toward a blocked side is
		// ignored.
		if(Mathf.Abs(speed.x) < maxMoveSpeed || Mathf.Abs(speed.x + horizontal * moveSpeed) < Mathf.Abs(speed.x)) {
			if((horizontal < 0 && canMoveLeft) || (horizontal > 0 && canMoveRight))
				speed += horizontal * moveSpeed * Vector2.right;
		}
	}
	
	void FixedUpdate () {
		Rigidbody2D r = GetComponent<Rigidbody2D>();
		Collider2D c = GetComponent<Collider2D>();

		pushing = false;
		pushObject = null;

		// The stored local contact point is mapped back to world space and the landing offset is
		// subtracted; r.position - lastPos keeps any movement made since then.
		if(baseObject != null) {
			r.position = baseObject.GetRelativePoint(relativePos) - relativeOffset + (r.position - lastPos);
			baseObject = null;
		}
		
		// Collision with the previous ground is re-enabled every step and disabled again below
		// only if it is still stood on.
		if(ground != null) {
			Physics2D.IgnoreCollision(ground, c, false);
			ground = null;
		}

		RaycastHit2D hit;
		bool casted = false;

		// When grounded, the cast starts step above and sweeps 2*step down, following rises and
		// drops up to step; it is ignored while moving up so a jump leaves the ground. In the air
		// it sweeps along this step's velocity.
		if(onGround)
			casted = Game.cast(gameObject, Vector2.up * step, Vector2.down * (step + step), Vector2.right * raycastCorrection,
				Vector2.up, groundAngle, allLayers, out hit) && speed.y <= 0;
		else
			casted = Game.cast(gameObject, -speed.normalized * raycastCorrection, speed * Time.fixedDeltaTime + speed.normalized * raycastCorrection,
				Vector2.zero, Vector2.up, groundAngle, allLayers, out hit);
		
		onGround = false;

		if(casted) {
			onGround = true;
			jumps = maxJumps;
			jumped = false;
			// The body is placed on the hit centroid, raised by
			// Physics2D.minPenetrationForPenalty.
			r.position = hit.centroid + Vector2.up * Physics2D.minPenetrationForPenalty;
			ground = hit.collider;

			// Landing sound plays only on the first grounded step, with volume equal to speed
			// times groundHitSoundFactor: speed 10 and factor 0.5 give 5.
			if(!lastOnGround && ground.GetComponent<Ground>() != null) {
				AudioSource a = Game.PlaySound(ground.GetComponent<Ground>().type.hitAudio, transform.position);
				a.volume = speed.magnitude * groundHitSoundFactor;
			}
				

			// Every collider found in the same vertical range receives OnGround, each given the
			// main hit rather than its own.
			RaycastHit2D[] hs = Game.castAll(gameObject, Vector2.up * step, Vector2.zero, Vector2.down * (step + step), step + step, allLayers, true);

			foreach(RaycastHit2D h in hs)
				h.collider.gameObject.SendMessageUpwards("OnGround", new GroundHit(this, hit), SendMessageOptions.DontRequireReceiver);

			// Collision with the ground stays disabled while standing; the snap above is what
			// keeps the body on it.
			Physics2D.IgnoreCollision(ground, c);
			groundNormal = hit.normal;

			// On any collider with a parent Rigidbody2D, the contact is stored in that body's
			// local space for the next step's carry, and the body is pushed at the contact with
			// the character's weight plus its vertical speed.
			if(ground.GetComponentInParent<Rigidbody2D>() != null) {
				baseObject = ground.GetComponentInParent<Rigidbody2D>();
				relativePos = baseObject.GetPoint(hit.point);
				relativeOffset = hit.point - r.position;
				lastPos = r.position;

				baseObject.AddForceAtPosition((Vector2.up * speed.y + Physics2D.gravity) * r.mass, hit.point, ForceMode2D.Force);
			}
		}

		// Gravity, scaled by gravityFactor, is added before either branch; processOnGround then
		// clears the vertical part.
		speed += Physics2D.gravity * Time.fixedDeltaTime * gravityFactor;

		if(!onGround)
			processOffGround();
		else
			processOnGround();

		// speed is written over the rigidbody velocity every step; physics results come back only
		// through OnCollision.
		r.velocity = speed;
		updateSprite();
		
		ignorePlatform = false;
		// Side blocks are reset so that only the next step's casts can block movement;
		// lastOnGround feeds the next jump and landing-sound checks.
		canMoveRight = true;
		canMoveLeft = true;
		lastOnGround = onGround;
	}

	void OnCollisionEnter2D(Collision2D c) {
		OnCollision(c);
	}

	void OnCollisionStay2D(Collision2D c) {
		OnCollision(c);
	}

	/// <summary>
	/// On the ground, a wall-steep contact copies only the horizontal velocity; in the air, any
	/// contact more than groundAngle from up copies the full velocity.
	/// </summary>
	void OnCollision(Collision2D c) {
		Rigidbody2D r = GetComponent<Rigidbody2D>();

		foreach(ContactPoint2D p in c.contacts) {
			if(p.collider.gameObject != gameObject) {
				if(onGround) {
					if(Vector2.Angle(p.normal, Vector2.right) < 90 - groundAngle || Vector2.Angle(p.normal, Vector2.left) < 90 - groundAngle)
						speed = r.velocity.x * Vector2.right + speed.y * Vector2.up;
				} else if(Vector2.Angle(p.normal, Vector2.up) > groundAngle)
					speed = r.velocity;
			}
		}
	}

	/// <summary>
	/// Negates and rounds scale.x: negative facing right, positive facing left, and ±1 only when
	/// the start scale's x magnitude rounds to 1; before any movement it returns -1.
	/// </summary>
	public int getSide() {
		return Mathf.RoundToInt(-scale.x);
	}

	public bool isOnGround() {
		return onGround;
	}

	public Collider2D getGround() {
		return ground;
	}

	public Rigidbody2D getMoverGround() {
		return baseObject;
	}

	public Vector2 getRelativeGroundPos() {
		return relativePos;
	}

	public Vector2 getRelativeGroundOffset() {
		return relativeOffset;
	}

	/// <summary>
	/// Replaces the velocity used by the next FixedUpdate, which then adds gravity on top.
	/// </summary>
	public void setSpeed(Vector2 speed) {
		this.speed = speed;
	}

	public Vector2 getSpeed() {
		return speed;
	}

	/// <summary>
	/// True from a jump until the next landing.
	/// </summary>
	public bool isJumping() {
		return jumped;
	}

	public bool isPushing() {
		return pushing;
	}

	public Collider2D getPushingObject() {
		return pushObject;
	}

	/// <summary>
	/// Plays nothing unless the current ground has a Ground component.
	/// </summary>
	public void PlayStepSound() {
		if(ground != null && ground.GetComponent<Ground>() != null)
			Game.PlaySound(ground.GetComponent<Ground>().type.stepAudio, transform.position);
	}

	/// <summary>
	/// Restores collision with the last ground so that collider is not left ignoring this one.
	/// </summary>
	void OnDestroy() {
		if(ground != null)
			Physics2D.IgnoreCollision(ground.GetComponent<Collider2D>(), GetComponent<Collider2D>(), false);
	}
}
