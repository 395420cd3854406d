/*
 * Camera image effect that passes factor and renderTex to the material as _Factor and _RefractTex
 * and draws the source image through it, in edit mode as well.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [ExecuteInEditMode]
    [AddComponentMenu("Image Effects/Refract")]
	public class Refract : ImageEffectBase {
        public RenderTexture renderTex;
        public float factor = 15;

		void OnRenderImage (RenderTexture source, RenderTexture destination) {
            material.SetFloat("_Factor", factor);
            material.SetTexture("_RefractTex", renderTex);

            Graphics.Blit(source, destination, material);
		}
	}
}
