using UnityEngine;

//funzioni per far riprodurre dei suoni
public class PlaySound : MonoBehaviour {

	public AudioSource[] sounds;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// id must be a valid index in sounds.
	/// </summary>
	public void Play(int id) {
		sounds[id].Play();
	}

}
