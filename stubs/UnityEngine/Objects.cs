// A stand-in for the Unity engine: the object model (objects, components, transforms, behaviours).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum HideFlags { None = 0, HideAndDontSave = 61 }

	public class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
	public class HideInInspector : Attribute { }
	public class ExecuteInEditMode : Attribute { }
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	public class Object
	{
		internal bool destroyed;
		private string _name;

		public virtual string name { get => _name; set => _name = value; }
		public HideFlags hideFlags { get; set; }

		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && !this);
		public override int GetHashCode() => base.GetHashCode();

		public static void Destroy(Object o, float t = 0) => Host.Destroy(o, t);
		public static T Instantiate<T>(T original) where T : Object => (T) Host.Instantiate(original);
		public static T[] FindObjectsOfType<T>() where T : Object => Host.Live().SelectMany(g => g.components).OfType<T>().ToArray();

		internal Object Copy() => (Object) MemberwiseClone();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;

		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; }
		public GameObject gameObject => this;

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Host.objects.Add(this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy && !Host.building) Activate(value);
		}

		// Sends Awake and OnEnable, or OnDisable, down the part of the tree that follows this object.
		internal void Activate(bool on)
		{
			foreach (Component c in components.ToArray())
				if (c is Behaviour b) {
					if (on) Host.Wake(b);
					else b.Live(false);
				}
			foreach (Transform t in transform.children.ToArray())
				if (t.gameObject.active) t.gameObject.Activate(on);
		}

		public bool CompareTag(string t) => tag == t;

		public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			Component c = (Component) System.Activator.CreateInstance(type);
			c.gameObject = this;
			Host.Serialize(c);
			components.Add(c);
			if (!Host.building && activeInHierarchy && c is Behaviour b) Host.Wake(b);
			return c;
		}

		internal IEnumerable<Component> Own(Type t) => components.Where(c => !c.destroyed && t.IsInstanceOfType(c));

		internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.SelectMany(t => t.gameObject.Tree()));

		internal IEnumerable<GameObject> Up() => transform.parent == null ? new[] { this } : new[] { this }.Concat(transform.parent.gameObject.Up());

		public Component GetComponent(Type t) => Own(t).FirstOrDefault();
		public T GetComponent<T>() => (T) (object) GetComponent(typeof(T));
		public T[] GetComponents<T>() => Own(typeof(T)).Cast<T>().ToArray();
		public Component GetComponentInParent(Type t) => Up().Where(g => g.activeInHierarchy).SelectMany(g => g.Own(t)).FirstOrDefault();
		public T GetComponentInParent<T>() => (T) (object) GetComponentInParent(typeof(T));
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.Own(typeof(T))).Cast<T>().ToArray();

		/// <summary>
		/// A name containing a slash is compared whole here, whereas Unity reads it as a path down
		/// the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Host.Live().FirstOrDefault(g => g.name == name);

		/// <summary>
		/// The options argument is ignored in this stub, as it is in the other overloads below;
		/// Unity logs an error under RequireReceiver when no component has the method.
		/// </summary>
		public void SendMessageUpwards(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
			Send(Up(), method, value);

		public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
			Send(Tree(), method, value);

		public void BroadcastMessage(string method, SendMessageOptions options) => Send(Tree(), method, null);

		private static void Send(IEnumerable<GameObject> to, string method, object value)
		{
			foreach (GameObject g in to.Where(g => g.activeInHierarchy).ToArray())
				foreach (Component c in g.components.ToArray())
					if (c is Behaviour b) {
						if (value == null) Host.Send(b, method);
						else Host.Send(b, method, value);
					}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }

		public bool CompareTag(string t) => gameObject.CompareTag(t);
		public Component GetComponent(Type t) => gameObject.GetComponent(t);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public Component GetComponentInParent(Type t) => gameObject.GetComponentInParent(t);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

		public void SendMessageUpwards(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
			gameObject.SendMessageUpwards(method, value, options);

		public void BroadcastMessage(string method, SendMessageOptions options) => gameObject.BroadcastMessage(method, options);

		// A copy made by Instantiate starts as a fresh component.
		internal virtual void Cloned() { }
	}

	public class Transform : Component
	{
		private Vector3 _localPosition;
		private Quaternion _localRotation = Quaternion.identity;
		private Vector3 _localScale = Vector3.one;
		private Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
		public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
		public Vector3 localScale { get => _localScale; set => _localScale = value; }

		/// <summary>
		/// This setter keeps world position and rotation but leaves localScale as it was. Unity's
		/// parent setter also adjusts localScale to keep the world scale.
		/// </summary>
		public Transform parent {
			get => _parent;
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				_parent?.children.Remove(this);
				_parent = value;
				_parent?.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

		public Vector3 position {
			get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
			set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}

		public Quaternion rotation {
			get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
			set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}

		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward => rotation * Vector3.forward;
		public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, l = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
		}

		internal void Attach(Transform p)
		{
			_parent = p;
			p.children.Add(this);
		}

		public void Rotate(Vector3 axis, float angle) => _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
	}

	public class Behaviour : Component
	{
		private bool _enabled = true;
		internal bool awoken, live, started;

		public bool enabled {
			get => _enabled;
			set {
				_enabled = value;
				if (awoken && gameObject.activeInHierarchy) Live(value);
			}
		}

		// Sends OnEnable or OnDisable when the behaviour starts or stops running.
		internal void Live(bool on)
		{
			if (on == live || (on && (destroyed || !_enabled))) return;
			live = on;
			Host.Send(this, on ? "OnEnable" : "OnDisable");
		}

		internal override void Cloned() => awoken = live = started = false;
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string method, float time) => Host.invokes.Add((this, method, Time.time + time));
	}
}
