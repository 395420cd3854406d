using UnityEngine;

//Fa in modo che il volume di una sourceAudio aumenti o diminuisca nel tempo
public class FadeSound : MonoBehaviour {

	public AudioSource[] sounds;
	public float speed;
	public float min = 0;
	public float max = 1;

	private float s = 0;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		foreach (AudioSource a in sounds) {
			// s is 0 until FadeIn or FadeOut is called, so volumes stay as they are.
			a.volume = Mathf.Clamp(a.volume + s * Time.deltaTime, min, max);
		}
	}

	public void FadeIn() {
		s = speed;
	}

	public void FadeOut() {
		s = -speed;
	}

}
