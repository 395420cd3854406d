using UnityEngine;

//semplicemente fa in modo da poter disabilitare un oggetto con un evento
//legacy
public class Disable : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Meant to be called from an event.
	/// </summary>
	public void disable() {
		gameObject.SetActive(false);
	}

}
