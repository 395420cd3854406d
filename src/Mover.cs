/*
 * Moves a Rigidbody2D around a closed loop of waypoints and draws that loop as lines. Each state
 * gives how long its leg takes, and the offsets add up to the points. FixedUpdate advances the leg
 * index and timer, and getPos turns an index into a world position measured from where the body
 * stood at Start.
 */
using UnityEngine;

//Move the object between a series of points
[ExecuteInEditMode]
public class Mover : MonoBehaviour {

	public State[] states;

	private Vector2 startPos;
	/// <summary>
	/// i is the current leg, and t is the seconds spent in that leg.
	/// </summary>
	private int i;
	private float t;

	public Color color;

	// Use this for initialization
	void Start () {
		if (states.Length == 0) {
			return;
		}
		Rigidbody2D r = GetComponent<Rigidbody2D>();
		startPos = r.position;
	}

	private int nextState(int i) {
		return (i + 1) % states.Length;
	}

	private int prevState(int i) {
		return (i - 1 + states.Length) % states.Length;
	}

	private Vector2 getPos(int i) {
		// Offsets add up from the start: with start (0, 0) and offsets (1, 0) and (0, 2), i = 0,
		// 1, 2 give (0, 0), (1, 0) and (1, 2).
		Vector2 delta = startPos;
		for (int m = 0; m < i; m++) {
			delta = delta + states[m].offset;
		}
		return delta;
	}

	// Update is called once per frame
	void FixedUpdate () {
		if (states.Length == 0 || (GetComponent<Activator>() != null && !GetComponent<Activator>().state)) {
			return;
		}
		Rigidbody2D r = GetComponent<Rigidbody2D>();
		t += Time.fixedDeltaTime;
		// Only one leg is advanced per step, and leftover time carries into the next leg.
		if (t > states[i].time) {
			t -= states[i].time;
			i = nextState(i);
		}
		Vector2 pos = getPos(i);
		Vector2 pos2 = getPos(nextState(i));
		float timeFactor = t/states[i].time;
		r.MovePosition(pos + (pos2 - pos) * timeFactor);
	}


	//le cose sotto disegnano le linee con i checkpoint

	static Material lineMaterial;
	static void CreateLineMaterial() {
		if( !lineMaterial ) {
			Shader shader = Shader.Find("Hidden/Internal-Colored");
			lineMaterial = new Material (shader);
			lineMaterial.hideFlags = HideFlags.HideAndDontSave;
			lineMaterial.SetInt("_SrcBlend", (int) UnityEngine.Rendering.BlendMode.SrcAlpha);
			lineMaterial.SetInt("_DstBlend", (int) UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
			lineMaterial.SetInt("_Cull", (int) UnityEngine.Rendering.CullMode.Off);
			lineMaterial.SetInt("_ZWrite", 0);
		}
	}

	public void OnRenderObject() {
		CreateLineMaterial();
		// Apply the line material
		lineMaterial.SetPass (0);
		GL.PushMatrix ();
		GL.Begin(GL.LINES);
		// The last leg wraps to getPos(0), so the drawn path is closed; the points are already in
		// world space, so no matrix is applied.
		for (int i = 0; i < states.Length; i++) {
			GL.Color(color);
			Vector2 pos = getPos(i);
			Vector2 pos2 = getPos(nextState(i));

			GL.Vertex3(pos.x, pos.y, 0);
			GL.Vertex3(pos2.x, pos2.y, 0);
		}
		GL.End ();
		GL.PopMatrix ();

	}

}
