// A stand-in for Unity's Standard Assets (image effects): only the members that the game's scripts use.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ImageEffectBase : MonoBehaviour
	{
		public Shader shader;
		private Material m_Material;

		protected Material material {
			get {
				if (m_Material == null) m_Material = new Material(shader) { hideFlags = HideFlags.HideAndDontSave };
				return m_Material;
			}
		}
	}

	public class SunShafts : MonoBehaviour
	{
		public Transform sunTransform;
	}
}
