using UnityEngine;

//Removes a played copy of a sound once it has finished
public class SoundAutoDestroy : MonoBehaviour {

	void Update () {
		if (!GetComponent<AudioSource>().isPlaying) {
			Destroy(gameObject);
		}
	}

}
