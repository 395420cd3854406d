using UnityEngine;
using UnityEngine.Audio;

public class PauseMenu : MonoBehaviour {
    public AudioMixer mixer;

    private float lastTimeScale;
    
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    private void OnEnable() {
        // The previous scale is kept so resuming restores it rather than forcing normal speed.
        lastTimeScale = Time.timeScale;
        Time.timeScale = 0;
        // Zero pitch silences mixer audio while time is stopped.
        mixer.SetFloat("Pitch", 0f);
    }

    private void OnDisable() {
        Time.timeScale = lastTimeScale;
        mixer.SetFloat("Pitch", 1f);
    }
}
