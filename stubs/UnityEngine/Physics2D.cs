// A stand-in for the Unity engine: plain 2D physics on the scene's real shapes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D { Force }

	public class PhysicsMaterial2D : Object
	{
		/// <summary>
		/// Friction is stored but never read by Simulate, which applies no friction. Unity's solver
		/// uses it.
		/// </summary>
		public float friction = 0.4f;
	}

	public struct RaycastHit2D
	{
		public Vector2 point, normal, centroid;
		public float distance, fraction;
		public Collider2D collider;

		public Rigidbody2D rigidbody => collider == null ? null : collider.attachedRigidbody;
		public Transform transform => collider == null ? null : collider.transform;
	}

	public struct ContactPoint2D
	{
		public Vector2 point, normal;
		public Collider2D collider, otherCollider;
	}

	public class Collision2D
	{
		public Collider2D collider, otherCollider;
		public ContactPoint2D[] contacts;

		public GameObject gameObject => collider.gameObject;
		public Rigidbody2D rigidbody => collider.attachedRigidbody;
	}

	/// <summary>
	/// This joint only carries an anchor and nothing in Simulate constrains the bodies. In Unity, a
	/// hinge joint holds the bodies together at the anchor.
	/// </summary>
	public class HingeJoint2D : Behaviour
	{
		public Vector2 connectedAnchor;
	}

	// A convex piece of a shape: the hull of its points, grown by a radius.
	internal struct Piece
	{
		public Vector2[] v;
		public float r;

		public Piece(float r, params Vector2[] v) { this.v = v; this.r = r; }

		public Vector2 center { get { Vector2 s = Vector2.zero; foreach (Vector2 p in v) s += p; return s / v.Length; } }
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public PhysicsMaterial2D sharedMaterial;

		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

		internal abstract Piece[] Pieces();

		public Bounds bounds {
			get {
				Piece[] ps = Pieces();
				Vector2 min = new Vector2(Mathf.Infinity, Mathf.Infinity), max = -min;
				foreach (Piece p in ps)
					foreach (Vector2 v in p.v) {
						min = new Vector2(Math.Min(min.x, v.x - p.r), Math.Min(min.y, v.y - p.r));
						max = new Vector2(Math.Max(max.x, v.x + p.r), Math.Max(max.y, v.y + p.r));
					}
				Bounds b = new Bounds();
				if (ps.Length > 0) b.SetMinMax(min, max);
				return b;
			}
		}

		public virtual bool OverlapPoint(Vector2 point) => Geometry.Overlap(new[] { new Piece(0, point) }, Pieces());
		/// <summary>
		/// This tests the shapes as they stand now, ignoring triggers, layers and enabled state.
		/// Unity reports the contacts found in the last physics step.
		/// </summary>
		public bool IsTouching(Collider2D other) => other != null && Geometry.Overlap(Pieces(), other.Pieces());

		internal bool solid => !isTrigger && Physics2D.Sees(this);
		internal Vector2 Center(Vector2 local) => transform.position + Vector3.Scale(transform.lossyScale, local);
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override Piece[] Pieces()
		{
			Vector2 s = transform.lossyScale;
			return new[] { Physics2D.Box(Center(offset), new Vector2(size.x * s.x, size.y * s.y)) };
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override Piece[] Pieces()
		{
			Vector3 s = transform.lossyScale;
			return new[] { new Piece(radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)), Center(offset)) };
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		private Vector2[] _points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
		private int[] triangles;

		public Vector2[] points { get => (Vector2[]) _points.Clone(); set { _points = (Vector2[]) value.Clone(); triangles = null; } }

		private Vector2[] World() => _points.Select(p => (Vector2) transform.TransformPoint(p + offset)).ToArray();

		internal override Piece[] Pieces()
		{
			Vector2[] w = World();
			triangles ??= Geometry.Triangulate(w);
			Piece[] ps = new Piece[triangles.Length / 3];
			for (int i = 0; i < ps.Length; i++) ps[i] = new Piece(0, w[triangles[i * 3]], w[triangles[i * 3 + 1]], w[triangles[i * 3 + 2]]);
			return ps;
		}

		public override bool OverlapPoint(Vector2 p)
		{
			Vector2[] w = World();
			bool inside = false;
			for (int i = 0, j = w.Length - 1; i < w.Length; j = i++) {
				if (Geometry.Closest(w[j], w[i], p).sqrMagnitude < 1e-10f) return true;
				if ((w[i].y > p.y) != (w[j].y > p.y) && p.x < w[j].x + (w[i].x - w[j].x) * (p.y - w[j].y) / (w[i].y - w[j].y)) inside = !inside;
			}
			return inside;
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float mass = 1;
		public float gravityScale = 1;
		public bool isKinematic;
		internal Vector2 force;
		internal Vector2? moveTo;

		public Vector2 position {
			get => transform.position;
			set => transform.position = new Vector3(value.x, value.y, transform.position.z);
		}

		/// <summary>Degrees about z; setting it turns the transform.</summary>
		public float rotation {
			get => transform.rotation.zAngle;
			set => transform.rotation = Quaternion.Euler(0, 0, value);
		}

		public void MovePosition(Vector2 p) => moveTo = p;

		public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) => force += f;

		/// <summary>
		/// The position is ignored, so no torque results. Unity turns the body when the force acts
		/// away from its centre of mass.
		/// </summary>
		public void AddForceAtPosition(Vector2 f, Vector2 position, ForceMode2D mode = ForceMode2D.Force) => AddForce(f, mode);

		public Vector2 GetPoint(Vector2 world) => Quaternion.Inverse(transform.rotation) * (Vector3) (world - position);
		public Vector2 GetRelativePoint(Vector2 local) => position + (Vector2) (transform.rotation * (Vector3) local);

		internal Collider2D[] colliders => gameObject.GetComponentsInChildren<Collider2D>().Where(c => c.attachedRigidbody == this).ToArray();
	}

	public static class Physics2D
	{
		public const int AllLayers = -1;
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector2 gravity = new Vector2(0, -9.81f);
		public static bool queriesHitTriggers = true;
		public static float minPenetrationForPenalty = 0.01f;

		private static readonly bool[,] ignoredLayers = new bool[32, 32];
		private static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
		private static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

		public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true)
		{
			if (ignore) {
				ignored.Add((a, b));
				ignored.Add((b, a));
			} else {
				ignored.Remove((a, b));
				ignored.Remove((b, a));
			}
		}

		public static void IgnoreLayerCollision(int a, int b, bool ignore = true) => ignoredLayers[a, b] = ignoredLayers[b, a] = ignore;
		public static bool GetIgnoreLayerCollision(int a, int b) => ignoredLayers[a, b];

		internal static void Reset(bool settings = true)
		{
			ignored.Clear();
			contacts.Clear();
			if (!settings) return;
			Array.Clear(ignoredLayers);
			gravity = new Vector2(0, -9.81f);
			queriesHitTriggers = true;
		}

		internal static bool Sees(Collider2D c) => c.enabled && !c.destroyed && c.gameObject.activeInHierarchy;

		private static IEnumerable<Collider2D> Colliders(int mask) =>
			Object.FindObjectsOfType<Collider2D>().Where(c => Sees(c) && (mask & (1 << c.gameObject.layer)) != 0 && (!c.isTrigger || queriesHitTriggers));

		// Casts a convex piece along dir, nearest hit first; a piece that already overlaps hits at 0.
		private static RaycastHit2D[] Cast(Piece a, Vector2 dir, float distance, int mask)
		{
			Vector2 d = dir.normalized;
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			foreach (Collider2D c in Colliders(mask)) {
				float best = Mathf.Infinity;
				Vector2 normal = Vector2.zero;
				Piece hitPiece = default;
				foreach (Piece b in c.Pieces()) {
					Vector2[] h = Geometry.Difference(a, b);
					float t;
					Vector2 n;
					if (Geometry.Inside(h, a.r + b.r, out _, out _)) {
						t = 0;
						n = -d;
					} else if (d == Vector2.zero) {
						continue;
					} else {
						t = Geometry.Ray(h, a.r + b.r, d, out n);
					}
					if (t < best) {
						best = t;
						normal = n;
						hitPiece = b;
					}
				}
				if (float.IsInfinity(best) || best > distance) continue;
				Vector2 centroid = a.center + d * best;
				hits.Add(new RaycastHit2D {
					collider = c, distance = best, normal = normal, centroid = centroid,
					fraction = float.IsInfinity(distance) || distance <= 0 ? 0 : best / distance,
					point = Geometry.ClosestOnPiece(hitPiece, centroid)
				});
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		private static Collider2D[] Overlap(Piece a, int mask) =>
			Colliders(mask).Select(c => (c, pieces: c.Pieces())).Where(x => Geometry.Overlap(new[] { a }, x.pieces))
				.OrderBy(x => x.pieces.Min(p => (Geometry.ClosestOnPiece(p, a.center) - a.center).sqrMagnitude)).Select(x => x.c).ToArray();

		internal static Piece Box(Vector2 center, Vector2 size)
		{
			Vector2 h = new Vector2(Math.Abs(size.x), Math.Abs(size.y)) * 0.5f;
			return new Piece(0, center - h, new Vector2(center.x + h.x, center.y - h.y), center + h, new Vector2(center.x - h.x, center.y + h.y));
		}

		private static T First<T>(T[] all) => all.Length > 0 ? all[0] : default;

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Cast(new Piece(0, origin), direction, distance, layerMask);

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			First(RaycastAll(origin, direction, distance, layerMask));

		/// <summary>
		/// The angle is ignored and the box stays axis-aligned, in BoxCast as well. Unity rotates
		/// the cast box by this angle.
		/// </summary>
		public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Cast(Box(origin, size), direction, distance, layerMask);

		public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			First(BoxCastAll(origin, size, angle, direction, distance, layerMask));

		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Cast(new Piece(radius, origin), direction, distance, layerMask);

		public static Collider2D[] OverlapAreaAll(Vector2 a, Vector2 b, int layerMask = DefaultRaycastLayers) => Overlap(Box((a + b) * 0.5f, b - a), layerMask);
		public static Collider2D OverlapArea(Vector2 a, Vector2 b, int layerMask = DefaultRaycastLayers) => First(OverlapAreaAll(a, b, layerMask));
		public static Collider2D[] OverlapCircleAll(Vector2 p, float radius, int layerMask = DefaultRaycastLayers) => Overlap(new Piece(radius, p), layerMask);
		public static Collider2D OverlapCircle(Vector2 p, float radius, int layerMask = DefaultRaycastLayers) => First(OverlapCircleAll(p, radius, layerMask));

		private static bool Collide(Collider2D a, Collider2D b) =>
			a != b && a.solid && b.solid && !ignored.Contains((a, b)) && !ignoredLayers[a.gameObject.layer, b.gameObject.layer];

		// The direction (for a) and depth of the deepest overlap of a and b.
		private static bool Penetration(Collider2D a, Collider2D b, out Vector2 n, out float depth, out Vector2 point)
		{
			n = point = Vector2.zero;
			depth = Mathf.NegativeInfinity;
			foreach (Piece pa in a.Pieces())
				foreach (Piece pb in b.Pieces())
					if (Geometry.Inside(Geometry.Difference(pa, pb), pa.r + pb.r, out Vector2 pn, out float pd) && pd > depth) {
						n = pn;
						depth = pd;
						point = Geometry.ClosestOnPiece(pb, pa.center);
					}
			return depth > Mathf.NegativeInfinity;
		}

		/// <summary>One physics step: forces and gravity, motion, then dynamic bodies pushed out of what they hit.</summary>
		internal static void Simulate(float dt)
		{
			Rigidbody2D[] bodies = Object.FindObjectsOfType<Rigidbody2D>();
			foreach (Rigidbody2D r in bodies) {
				if (!r.isKinematic) r.velocity += (gravity * r.gravityScale + r.force / r.mass) * dt;
				r.force = Vector2.zero;
				r.position = r.moveTo ?? r.position + r.velocity * dt;
				r.moveTo = null;
				if (r.angularVelocity != 0) r.rotation += r.angularVelocity * dt;
			}
			Collider2D[] all = Object.FindObjectsOfType<Collider2D>().Where(c => c.solid).ToArray();
			for (int i = 0; i < bodies.Length; i++) {
				Rigidbody2D a = bodies[i];
				if (a.isKinematic) continue;
				foreach (Collider2D ca in a.colliders)
					foreach (Collider2D cb in all) {
						Rigidbody2D b = cb.attachedRigidbody;
						bool dynamic = b != null && !b.isKinematic;
						if (b == a || (dynamic && Array.IndexOf(bodies, b) < i) || !Collide(ca, cb)) continue;
						if (!Penetration(ca, cb, out Vector2 n, out float depth, out _) || depth <= 0) continue;
						float share = dynamic ? b.mass / (a.mass + b.mass) : 1;
						a.position += n * depth * share;
						float va = Vector2.Dot(a.velocity, n);
						if (!dynamic) {
							if (va < 0) a.velocity -= n * va;
							continue;
						}
						b.position -= n * depth * (1 - share);
						float vb = Vector2.Dot(b.velocity, n);
						if (va - vb < 0) {
							float v = (a.mass * va + b.mass * vb) / (a.mass + b.mass);
							a.velocity += n * (v - va);
							b.velocity += n * (v - vb);
						}
					}
			}
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			List<(Collider2D, Collision2D)> messages = new List<(Collider2D, Collision2D)>();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++) {
					Collider2D a = all[i], b = all[j];
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (ra == rb || ((ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) || !Collide(a, b)) continue;
					if (!Penetration(a, b, out Vector2 n, out _, out Vector2 p)) continue;
					now.Add((a, b));
					messages.Add((a, Collision(b, a, p, n)));
					messages.Add((b, Collision(a, b, p, -n)));
				}
			// Only enter and stay messages are sent. A pair that stops touching gets no
			// OnCollisionExit2D, and triggers never get OnTriggerEnter2D, both of which Unity
			// sends.
			HashSet<(Collider2D, Collider2D)> before = contacts;
			contacts = now;
			foreach ((Collider2D c, Collision2D m) in messages) {
				string message = before.Contains((c, m.collider)) || before.Contains((m.collider, c)) ? "OnCollisionStay2D" : "OnCollisionEnter2D";
				GameObject[] to = c.attachedRigidbody != null && c.attachedRigidbody.gameObject != c.gameObject
					? new[] { c.gameObject, c.attachedRigidbody.gameObject } : new[] { c.gameObject };
				// Only live behaviours receive the message here, whereas Unity also delivers
				// collision messages to disabled scripts.
				foreach (GameObject g in to)
					foreach (Behaviour x in g.components.OfType<Behaviour>().ToArray())
						if (x.live) Host.Send(x, message, m);
			}
		}

		private static Collision2D Collision(Collider2D other, Collider2D self, Vector2 point, Vector2 normal) => new Collision2D {
			collider = other, otherCollider = self,
			contacts = new[] { new ContactPoint2D { point = point, normal = normal, collider = other, otherCollider = self } }
		};
	}

	// Geometry of convex pieces: a piece a moved by p overlaps b where p lies in the hull of (b - a), grown by both radii.
	internal static class Geometry
	{
		private const float Eps = 1e-4f;

		internal static Vector2[] Difference(Piece a, Piece b)
		{
			List<Vector2> d = new List<Vector2>();
			foreach (Vector2 p in b.v)
				foreach (Vector2 q in a.v) d.Add(p - q);
			return Hull(d);
		}

		private static float Cross(Vector2 o, Vector2 a, Vector2 b) => (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);

		// Counter-clockwise hull, without collinear points; one or two points when it is flat.
		private static Vector2[] Hull(List<Vector2> points)
		{
			Vector2[] p = points.OrderBy(v => v.x).ThenBy(v => v.y).ToArray();
			if (p.Length < 3) return p.Distinct().ToArray();
			Vector2[] h = new Vector2[p.Length * 2];
			int k = 0;
			for (int i = 0; i < p.Length; i++) {
				while (k >= 2 && Cross(h[k - 2], h[k - 1], p[i]) <= 1e-9f) k--;
				h[k++] = p[i];
			}
			for (int i = p.Length - 2, t = k + 1; i >= 0; i--) {
				while (k >= t && Cross(h[k - 2], h[k - 1], p[i]) <= 1e-9f) k--;
				h[k++] = p[i];
			}
			Vector2[] r = h.Take(Math.Max(1, k - 1)).ToArray();
			return r.Length == 2 && (r[0] - r[1]).sqrMagnitude < 1e-12f ? new[] { r[0] } : r;
		}

		private static Vector2 Normal(Vector2 a, Vector2 b) => new Vector2(b.y - a.y, a.x - b.x).normalized;

		internal static Vector2 Closest(Vector2 a, Vector2 b, Vector2 p)
		{
			Vector2 e = b - a;
			float l = e.sqrMagnitude;
			return l < 1e-12f ? a : a + e * Mathf.Clamp01(Vector2.Dot(p - a, e) / l);
		}

		// Whether the origin lies in the grown hull; n and depth move a out of it by the shortest way.
		internal static bool Inside(Vector2[] h, float r, out Vector2 n, out float depth)
		{
			int m = h.Length;
			float best = Mathf.NegativeInfinity;
			Vector2 edge = Vector2.up;
			if (m >= 3) {
				for (int i = 0; i < m; i++) {
					Vector2 ni = Normal(h[i], h[(i + 1) % m]);
					float s = Vector2.Dot(ni, -h[i]);
					if (s > best) {
						best = s;
						edge = ni;
					}
				}
				if (best <= 0) {
					n = edge;
					depth = r - best;
					return true;
				}
			}
			Vector2 c = h[0];
			for (int i = 0; i < m && m > 1; i++) {
				Vector2 q = Closest(h[i], h[(i + 1) % m], Vector2.zero);
				if (q.sqrMagnitude < c.sqrMagnitude) c = q;
			}
			float dist = c.magnitude;
			n = dist > 1e-6f ? -c / dist : edge;
			depth = r - dist;
			return dist <= r + Eps;
		}

		// How far along d the origin enters the grown hull, or Infinity.
		internal static float Ray(Vector2[] h, float r, Vector2 d, out Vector2 n)
		{
			float best = Mathf.Infinity;
			n = -d;
			int m = h.Length;
			for (int i = 0; i < m && m > 1; i++) {
				Vector2 a = h[i], b = h[(i + 1) % m], ni = Normal(a, b), o = ni * r;
				float den = Vector2.Dot(d, ni);
				if (den >= -1e-9f) continue;
				float t = Vector2.Dot(a + o, ni) / den;
				Vector2 e = b - a;
				float u = Vector2.Dot(d * t - a - o, e) / e.sqrMagnitude;
				if (t >= 0 && t < best && u >= -1e-6f && u <= 1 + 1e-6f) {
					best = t;
					n = ni;
				}
			}
			if (r > 0)
				foreach (Vector2 c in h) {
					float b = Vector2.Dot(-c, d), q = b * b - ((-c).sqrMagnitude - r * r);
					if (q < 0) continue;
					float t = -b - MathF.Sqrt(q);
					if (t >= 0 && t < best) {
						best = t;
						n = (d * t - c).normalized;
					}
				}
			return best;
		}

		internal static bool Overlap(Piece[] a, Piece[] b) => a.Any(pa => b.Any(pb => Inside(Difference(pa, pb), pa.r + pb.r, out _, out _)));

		internal static Vector2 ClosestOnPiece(Piece b, Vector2 p)
		{
			Vector2[] v = b.v;
			Vector2 c = v[0];
			if (v.Length >= 3 && Enumerable.Range(0, v.Length).All(i => Vector2.Dot(Normal(v[i], v[(i + 1) % v.Length]), p - v[i]) <= 0)) return p;
			for (int i = 0; i < v.Length && v.Length > 1; i++) {
				Vector2 q = Closest(v[i], v[(i + 1) % v.Length], p);
				if ((q - p).sqrMagnitude < (c - p).sqrMagnitude) c = q;
			}
			Vector2 away = p - c;
			return b.r > 0 && away.sqrMagnitude > b.r * b.r ? c + away.normalized * b.r : (b.r > 0 ? p : c);
		}

		// Ear clipping into triangles (indices), for an outline in either winding.
		internal static int[] Triangulate(Vector2[] p)
		{
			List<int> idx = Enumerable.Range(0, p.Length).ToList();
			float area = 0;
			for (int i = 0; i < p.Length; i++) area += Cross(Vector2.zero, p[i], p[(i + 1) % p.Length]);
			if (area < 0) idx.Reverse();
			List<int> tris = new List<int>();
			while (idx.Count > 3) {
				bool cut = false;
				for (int i = 0; i < idx.Count && !cut; i++) {
					int a = idx[(i + idx.Count - 1) % idx.Count], b = idx[i], c = idx[(i + 1) % idx.Count];
					if (Cross(p[a], p[b], p[c]) <= 1e-9f) continue;
					if (idx.Any(k => k != a && k != b && k != c && Cross(p[a], p[b], p[k]) >= 0 && Cross(p[b], p[c], p[k]) >= 0 && Cross(p[c], p[a], p[k]) >= 0)) continue;
					tris.AddRange(new[] { a, b, c });
					idx.RemoveAt(i);
					cut = true;
				}
				if (!cut) break;
			}
			if (idx.Count == 3) tris.AddRange(idx);
			return tris.ToArray();
		}
	}
}
