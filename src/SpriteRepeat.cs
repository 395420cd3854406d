using UnityEngine;

//imposta dei parametri sull'ingrandimento della texture in una sprite
public class SpriteRepeat : MonoBehaviour {

	public Vector3 scale;

	// Use this for initialization
	void Start () {
	}

	void OnWillRenderObject() {

		Material m = GetComponent<Renderer>().material;
		m.SetVector("_Scale", scale);
	}
	
	

}
