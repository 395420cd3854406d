/*
 * Plays one sound when the trigger turns on and the other when it turns off, found by comparing
 * with last frame's value.
 */
using UnityEngine;

public class SoundActivator : MonoBehaviour {
    public Trigger trigger;
    public AudioSource activeSound;
    public AudioSource disableSound;

    private bool lastActive;
    
	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
		if (trigger.active != lastActive) {
            if (trigger.active) {
                if (activeSound != null) {
                    activeSound.Play();
                }
            } else {
                if (disableSound != null) {
                    disableSound.Play();
                }
            }
        }
        // lastActive starts false, so a trigger already active on the first frame plays
        // activeSound.
        lastActive = trigger.active;
    }
}
