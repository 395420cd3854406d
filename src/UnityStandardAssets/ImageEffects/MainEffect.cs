/*
 * Passes _Invert to the shader each frame, easing toward 1 or 0 according to invert.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [ExecuteInEditMode]
    [AddComponentMenu("Image Effects/Main Effect")]
    public class MainEffect : ImageEffectBase
    {
    	[HideInInspector] public bool invert;
    	public float speed;

    	private float i = 0;

		void OnRenderImage (RenderTexture source, RenderTexture destination)
		{
			material.SetFloat("_Invert", i);
			Graphics.Blit (source, destination, material);
		}

		void Update () {
			float j = invert ? 1 : 0;

			// Moves by the gap times speed per unscaled second, so it keeps running when time
			// scale is zero.
			i += Mathf.Clamp(j - i, -1, 1) * speed * Time.unscaledDeltaTime;
		}
    }
}
