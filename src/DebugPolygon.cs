/*
 * Draws the outline of the PolygonCollider2D on this object as coloured lines each time the object
 * renders, in edit mode as well as in play. One static material is built on the first draw and
 * reused, and the collider's local points are drawn through this object's transform.
 */
using UnityEngine;

//Disegna il poligono di un PolygonCollider2D, per debug
[ExecuteInEditMode]
public class DebugPolygon : MonoBehaviour 
{
	public Color color;

	private static Material lineMaterial;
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
		GL.MultMatrix (transform.localToWorldMatrix);
		GL.Begin(GL.LINES);

		PolygonCollider2D col = GetComponent<PolygonCollider2D>();

		for (int i = 0; i < col.points.Length; i++) {
			GL.Color(color);
			GL.Vertex3(col.points[i].x, col.points[i].y, 0);
			// The modulo closes the outline: with 4 points, i = 3 links point 3 back to point 0.
			GL.Vertex3(col.points[(i + 1) % col.points.Length].x, col.points[(i + 1) % col.points.Length].y, 0);
		}
		GL.End ();
		GL.PopMatrix ();

	}

}
