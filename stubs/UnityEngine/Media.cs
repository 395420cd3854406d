// A stand-in for the Unity engine: audio, animation and drawing, kept so that what they were told can be read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		/// <summary>
		/// Only the name and length are kept; channels and stream are ignored and no sample data
		/// exists, unlike Unity.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = (float) lengthSamples / frequency };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1;
		public bool loop;
		public float time;
		private float delay;
		private float level = 1;

		// Kept to 0..1, as Unity keeps it.
		public float volume { get => level; set => level = Mathf.Clamp01(value); }

		public bool isPlaying { get; private set; }

		public void Play() => PlayDelayed(0);

		public void PlayDelayed(float delay)
		{
			isPlaying = clip != null;
			time = 0;
			this.delay = delay;
		}

		public void Stop() => isPlaying = false;

		// Plays on for dt seconds of real time.
		internal void Advance(float dt)
		{
			if (!isPlaying) return;
			delay -= dt;
			if (delay >= 0) return;
			// Clip time moves one second per second whatever the pitch is, unlike Unity, where
			// pitch changes playback speed.
			time += -delay;
			delay = 0;
			if (time < clip.length) return;
			if (loop) time %= clip.length;
			else Stop();
		}

		internal override void Cloned()
		{
			base.Cloned();
			Stop();
		}
	}

	public struct AnimatorStateInfo
	{
		public int fullPathHash;
		public float normalizedTime;

		public bool IsName(string name) => Animator.StringToHash(name) == fullPathHash;
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		private AnimatorStateInfo state;

		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			return (int) h;
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = 0) => Play(StringToHash(stateName), layer, normalizedTime);
		/// <summary>
		/// The state is only recorded and its normalized time never advances, unlike Unity, where
		/// the animation plays on.
		/// </summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0) => state = new AnimatorStateInfo { fullPathHash = stateNameHash, normalizedTime = normalizedTime };
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => state;

		public void SetBool(string name, bool value) => parameters[name] = value;
		public void SetInteger(string name, int value) => parameters[name] = value;
		public void SetFloat(string name, float value) => parameters[name] = value;
		public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool) v;
		public int GetInteger(string name) => parameters.TryGetValue(name, out object v) ? (int) v : 0;
		public float GetFloat(string name) => parameters.TryGetValue(name, out object v) ? (float) v : 0;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float aspect = 16f / 9;

		// A perspective camera looking along its forward axis; v.z is the distance from it.
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = v.z * MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), w = h * aspect;
			return transform.position + transform.rotation * new Vector3((v.x * 2 - 1) * w, (v.y * 2 - 1) * h, v.z);
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader, even for a name that doesn't exist, unlike Unity, which
		/// returns null.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Texture : Object { }

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { }
	}

	public class Material : Object
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public Shader shader;

		public Material(Shader shader) => this.shader = shader;

		public void SetInt(string name, int value) => values[name] = value;
		public void SetFloat(string name, float value) => values[name] = value;
		public void SetVector(string name, Vector4 value) => values[name] = value;
		public void SetTexture(string name, Texture value) => values[name] = value;
		public int GetInt(string name) => values.TryGetValue(name, out object v) ? (int) v : 0;
		public float GetFloat(string name) => values.TryGetValue(name, out object v) ? (float) v : 0;
		public Vector4 GetVector(string name) => values.TryGetValue(name, out object v) ? (Vector4) v : default;
		public Texture GetTexture(string name) => values.TryGetValue(name, out object v) ? (Texture) v : null;
		public bool SetPass(int pass) => true;
	}

	public static class Graphics
	{
		/// <summary>
		/// Does nothing here, unlike Unity, which draws the source into the destination through the
		/// material.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	/// <summary>Immediate-mode lines; what is drawn in a frame stays in lines, in world space.</summary>
	public static class GL
	{
		public const int LINES = 1;
		public static readonly List<(Vector3 from, Vector3 to, UnityEngine.Color color)> lines = new List<(Vector3, Vector3, UnityEngine.Color)>();
		private static readonly Stack<Matrix4x4> stack = new Stack<Matrix4x4>();
		private static readonly List<(Vector3, UnityEngine.Color)> vertices = new List<(Vector3, UnityEngine.Color)>();
		private static Matrix4x4 matrix = Matrix4x4.identity;
		private static UnityEngine.Color color = UnityEngine.Color.white;

		public static void PushMatrix() => stack.Push(matrix);
		public static void PopMatrix() => matrix = stack.Pop();
		public static void MultMatrix(Matrix4x4 m) => matrix = matrix * m;
		public static void Begin(int mode) => vertices.Clear();
		public static void Color(Color c) => color = c;
		public static void Vertex3(float x, float y, float z) => vertices.Add((matrix.MultiplyPoint(new Vector3(x, y, z)), color));

		public static void End()
		{
			for (int i = 0; i + 1 < vertices.Count; i += 2) lines.Add((vertices[i].Item1, vertices[i + 1].Item1, vertices[i].Item2));
			vertices.Clear();
		}
	}

	public class Renderer : Component
	{
		private Material _material;

		public Material material { get => _material ??= new Material(Shader.Find("Sprites/Default")); set => _material = value; }
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		private float rate;

		public EmissionModule emission => new EmissionModule(this);

		public struct EmissionModule
		{
			private readonly ParticleSystem system;

			internal EmissionModule(ParticleSystem system) => this.system = system;

			public MinMaxCurve rate { get => new MinMaxCurve(system.rate); set => system.rate = value.constant; }
		}

		public struct MinMaxCurve
		{
			public float constant;

			public MinMaxCurve(float constant) => this.constant = constant;
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum BlendMode { SrcAlpha = 5, OneMinusSrcAlpha = 10 }
	public enum CullMode { Off = 0 }
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		private readonly Dictionary<string, float> values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			// Always stores the value and returns true, unlike Unity, which returns false for a
			// parameter the mixer doesn't expose.
			values[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
	}
}
