/*
 * Keeps the main scene objects in static fields so other scripts can reach them, places the player
 * at a start point and drives restarts through PlayerPrefs. reset, nextPlace and prevPlace write
 * keys and reload scene 0. On that reload, Start reads RestartToCheckpoint and StartPlace to
 * choose the Place whose start the player is teleported to. Static helpers run casts and overlaps
 * shaped like an object's own collider, play positioned sound copies and build layer masks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Reflection;

//Game script.
//Contiene alcune variabili utili e alcune funzioni che servono in tutto il gioco.
public class Game : MonoBehaviour {

	//Variabili che contengono gli elementi principali del gioco.
	public MainCamera _camera;
	public Player _player;
	public TimeControl _timeControl;
	public PowerManager _powerManager;

	/// <summary>
	/// These are filled in Awake from the inspector fields above, so they hold values only once
	/// this object has awoken, and each Game that wakes overwrites them.
	/// </summary>
	public static Game game;
	public static MainCamera camera;
	public static Player player;
	public static TimeControl timeControl;
	public static PowerManager powerManager;

	[Space]
	public GameObject pauseMenu;

	[HideInInspector]
	[Space]
	public bool lockControls;

	private Vector3 playerStart;
	public float playerDeadWait = 1;

	private void Awake() {
		game = this;
		Time.timeScale = 1;
		camera = _camera;
		player = _player;
		timeControl = _timeControl;
		powerManager = _powerManager;
		Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Locked;
	}

	// Use this for initialization
	void Start () {
		// -1 means no saved place. The flag is cleared once read, so a later plain load starts
		// from the first place; a load without the flag also wipes the saved place.
		float startPlace = -1;
		if (PlayerPrefs.GetInt("RestartToCheckpoint", -1) == 1) {
			startPlace = PlayerPrefs.GetFloat("StartPlace", -1);
			PlayerPrefs.SetInt("RestartToCheckpoint", -1);
		}
		else {
			PlayerPrefs.SetFloat("StartPlace", -1);
		}

		Place[] Places = FindObjectsOfType<Place>();
		if (startPlace == -1) {
			// The lowest order wins: orders 3, 1, 2 choose index 1.
			int p = 0;
			for (int i = 0; i < Places.Length; i++) {
				if (Places[i].order < Places[p].order) {
					p = i;
				}
			}
			playerStart = Places[p].start.transform.position;
		}
		else {
			// The last Place whose order equals the saved value is chosen; if none matches, p
			// stays 0 and the first Place found is used.
			int p = 0;
			for (int i = 0; i < Places.Length; i++) {
				if (Places[i].order == startPlace) {
					p = i;
				}
			}
			playerStart = Places[p].start.transform.position;
		}
		//move player to start position
		player.teleport(playerStart);
	}

	private void Update() {
		// The Cancel button toggles the pause menu unless controls are locked.
		if (Input.GetButtonDown("Cancel") && !lockControls) {
			pauseMenu.SetActive(!pauseMenu.activeSelf);
		}
	}

	public Vector3 getPlayerStart() {
		return playerStart;
	}

	public void playerDead(){
		// After playerDeadWait seconds, reset reloads the scene at the saved place.
		Invoke("reset", playerDeadWait);
	}

	public bool isLockControls() {
		return this.lockControls;
	}

	public void setLockControls (bool l) {
		this.lockControls = l;
	}

	//esegue un raycast sul collider di un gameobject
	//usa BoxCastAll per i BoxCollider2D e CircleCastAll per i CircleCollider2D
	public static RaycastHit2D[] castAll(GameObject origin, Vector2 offset, Vector2 border, Vector2 dir, float maxDistance = Mathf.Infinity, int layerMask = Physics2D.DefaultRaycastLayers, bool ignoreTriggers = true) {
		// queriesHitTriggers is a global Physics2D setting, so it is saved here and restored
		// before returning to leave other queries unaffected.
		bool ht = Physics2D.queriesHitTriggers;
		Physics2D.queriesHitTriggers = !ignoreTriggers;
		RaycastHit2D[] res = null;
		BoxCollider2D collisionBox = origin.GetComponent<BoxCollider2D>();
		if (collisionBox != null) {
			// The box grows by border on every side, so its size gains twice the border; the cast
			// angle is 0.
			res = Physics2D.BoxCastAll(collisionBox.bounds.center + (Vector3) offset, collisionBox.bounds.size + (Vector3) (border * 2), 0, dir, maxDistance, layerMask);
		}
		CircleCollider2D collisionSphere = origin.GetComponent<CircleCollider2D>();
		// If the object has both collider types, the circle result replaces the box one; the
		// radius uses only border.x.
		if (collisionSphere != null) {
			res = Physics2D.CircleCastAll(collisionSphere.bounds.center + (Vector3) offset, collisionSphere.bounds.extents.x + border.x, dir, maxDistance, layerMask);
		}
		Physics2D.queriesHitTriggers = ht;
		return res;
	}

	//usa OverlapAreaAll per i BoxCollider2D e OverlapCircleAll per i CircleCollider2D
	public static Collider2D[] overlapAll(GameObject origin, Vector2 offset, Vector2 border, int layerMask = Physics2D.DefaultRaycastLayers, bool ignoreTriggers = true) {
		bool ht = Physics2D.queriesHitTriggers;
		Physics2D.queriesHitTriggers = !ignoreTriggers;
		Collider2D[] res = null;
		BoxCollider2D collisionBox = origin.GetComponent<BoxCollider2D>();
		if (collisionBox != null) {
			res = Physics2D.OverlapAreaAll(collisionBox.bounds.min + (Vector3)offset - (Vector3)border, collisionBox.bounds.max + (Vector3)offset + (Vector3)border, layerMask);
		}
		CircleCollider2D collisionSphere = origin.GetComponent<CircleCollider2D>();
		if (collisionSphere != null) {
			res = Physics2D.OverlapCircleAll(collisionSphere.bounds.center + (Vector3)offset, collisionSphere.bounds.extents.x + border.x, layerMask);
		}
		Physics2D.queriesHitTriggers = ht;
		return res;
	}

	//usa OverlapArea per i BoxCollider2D e OverlapCircle per i CircleCollider2D
	public static Collider2D overlap(GameObject origin, Vector2 offset, Vector2 border, int layerMask = Physics2D.DefaultRaycastLayers, bool ignoreTriggers = true) {
		bool ht = Physics2D.queriesHitTriggers;
		Physics2D.queriesHitTriggers = !ignoreTriggers;
		Collider2D res = null;
		BoxCollider2D collisionBox = origin.GetComponent<BoxCollider2D>();
		if (collisionBox != null) {
			res = Physics2D.OverlapArea(collisionBox.bounds.min + (Vector3)offset - (Vector3)border, collisionBox.bounds.max + (Vector3)offset + (Vector3)border, layerMask);
		}
		CircleCollider2D collisionSphere = origin.GetComponent<CircleCollider2D>();
		if (collisionSphere != null) {
			res = Physics2D.OverlapCircle(collisionSphere.bounds.center + (Vector3)offset, collisionSphere.bounds.extents.x + border.x, layerMask);
		}
		Physics2D.queriesHitTriggers = ht;
		return res;
	}

	public static bool cast(GameObject origin, Vector2 offset, Vector2 d, Vector2 border, Vector2 n, float maxAngle, int layers, out RaycastHit2D hit) {
		hit = new RaycastHit2D();
		// The cast length is the length of d, so d gives both the direction and the reach.
		RaycastHit2D[] ray = castAll(origin, offset, border, d, d.magnitude, layers);
		if (ray != null && ray.Length > 0) {
			int closest = -1;
			for (int i = 0; i < ray.Length; i++) {
				// This keeps the nearest hit whose fraction is above 0, which drops hits that are
				// already touching at the start, and whose normal lies within maxAngle degrees of
				// n.
				if (closest == -1 || ray[i].fraction < ray[closest].fraction) {
					if (ray[i].fraction > 0 && Vector2.Angle(ray[i].normal, n) <= maxAngle) {
						closest = i;
					}
				}

			}
			if (closest >= 0) {
				hit = ray[closest];
				return true;
			}
		}
		return false;
	}

	public static GameObject overEntity(GameObject origin, Vector2 offset, Vector2 border) {
		return overType(origin, offset, border, System.Type.GetType("Entity"));
	}

	public static GameObject overType(GameObject origin, Vector2 offset, Vector2 border, System.Type type) {
		Collider2D[] colls = overlapAll(origin, offset, border, Physics2D.DefaultRaycastLayers, false);
		foreach (Collider2D c in colls) {
			// GetComponentInParent also checks the collider's own object, so a collider on a
			// matching object or on any of its children counts.
			if (c.GetComponentInParent(type) != null) {
				return c.gameObject;
			}
		}
		return null;
	}

	public void resetVars() {
		// The saved place is cleared without setting RestartToCheckpoint, so the reloaded scene
		// starts at the lowest order.
		PlayerPrefs.SetFloat("StartPlace", -1);
		PlayerPrefs.SetInt("HideStartMovie", 1);
		SceneManager.LoadScene(0);
	}

	public void nextPlace() {
		float startPlace = PlayerPrefs.GetFloat("StartPlace", -1);
		Place[] Places = FindObjectsOfType<Place>();
		int n = -1;
		for (int i = 0; i < Places.Length; i++) {
			// Picks the place with the smallest order above the saved one; with none left n stays
			// -1 and nothing changes.
			if (Places[i].order > startPlace) {
				// Orders 1, 2 and 5 with 2 saved select 5.
				if (n == -1 || Places[i].order < Places[n].order) {
					n = i;
				}
			}
		}
		if (n == -1) {
			return;
		}
		PlayerPrefs.SetFloat("StartPlace", Places[n].order);
		reset();
	}

	public void prevPlace() {
		float startPlace = PlayerPrefs.GetFloat("StartPlace", -1);
		Place[] Places = FindObjectsOfType<Place>();
		int p = -1;
		for (int i = 0; i < Places.Length; i++) {
			// Mirror of nextPlace: the largest order below the saved one; on the first place p
			// stays -1 and nothing changes.
			if (Places[i].order < startPlace) {
				// Orders 1, 2 and 5 with 5 saved select 2.
				if (p == -1 || Places[i].order > Places[p].order) {
					p = i;
				}
			}
		}
		if (p == -1) {
			return;
		}
		PlayerPrefs.SetFloat("StartPlace", Places[p].order);
		reset();
	}

	public void reset() {
		// Start in this class reads RestartToCheckpoint; the two Hide keys are only written in
		// this class.
		PlayerPrefs.SetInt("HideStartMenu", 1);
		PlayerPrefs.SetInt("HideStartMovie", 1);
		PlayerPrefs.SetInt("RestartToCheckpoint", 1);
		SceneManager.LoadScene(0);
	}

	public void exit() {
		Application.Quit();
	}

	public static Component CopyComponent(Component original, GameObject destination) {
		System.Type type = original.GetType();
		// Only public fields are copied, through reflection, and values are assigned as they are,
		// so reference fields point at the same objects; properties keep whatever AddComponent
		// set.
		Component copy = destination.AddComponent(type);
		// Copied fields can be restricted with BindingFlags
		System.Reflection.FieldInfo[] fields = type.GetFields(); 
		foreach (System.Reflection.FieldInfo field in fields)
		{
			field.SetValue(copy, field.GetValue(original));
		}
		return copy;
	}

	public static AudioSource PlaySound(AudioSource sound, Vector3 pos) {
		// A new copy of the source's object is played rather than the source itself, so sounds can
		// overlap and the caller can adjust the returned copy, as CollisionSound does with its
		// volume.
		AudioSource s = Instantiate(sound).GetComponent<AudioSource>();
		s.transform.position = pos;
		s.gameObject.AddComponent<SoundAutoDestroy>();
		s.Play();
		return s;
	}

	public static AudioSource PlaySound(AudioSource sound, Vector3 pos, float delay) {
		AudioSource s = Instantiate(sound).GetComponent<AudioSource>();
		s.transform.position = pos;
		s.gameObject.AddComponent<SoundAutoDestroy>();
		s.PlayDelayed(delay);
		return s;
	}

	public static int getCollisionLayers(GameObject o) {
		int m = 0;
		// Sets bit i for each of the 32 layers that still collides with the object's layer, giving
		// a layerMask for the casts above; if layer 8 ignores layer 9, bit 9 is 0 for an object on
		// layer 8.
		for (int i = 0; i < 32; i++) {
			if (!Physics2D.GetIgnoreLayerCollision(i, o.layer)) {
				m |= 1 << i;
			}
		}
		return m;
	}

	//i due vettori sono ortogonali: restituisce una copia ruotata di 90 gradi in senso orario
	public static Vector2 ortho(Vector2 v) {
		// For example, (0, 1) becomes (1, 0) and (1, 0) becomes (0, -1).
		return v.y * Vector2.right + -v.x * Vector2.up;
	}

}
