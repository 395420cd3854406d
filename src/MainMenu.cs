/*
 * Title menu: controls stay locked until the object is disabled, which shows the game UI and
 * unlocks them; after started() any key plays FadeOut.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {
    public GameObject ui;

    private bool _started;
    
    // Use this for initialization
    void Start () {
        Game.game.setLockControls(true);
    }

    // Update is called once per frame
    void Update () {
	    if (_started) {
            if (Input.anyKey) {
                // Checking the state first stops a held key from restarting FadeOut every frame.
                if (!GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FadeOut")) {
                    GetComponent<Animator>().Play("FadeOut");
                }
            }
        }
    }

    private void OnEnable() {
        // A stored 1 skips the menu once; writing -1 makes the next enable show it.
        if (PlayerPrefs.GetInt("HideStartMenu") == 1) {
            gameObject.SetActive(false);
            PlayerPrefs.SetInt("HideStartMenu", -1);
        } else {
            Music.Play();
        }
    }

    private void OnDisable() {
        ui.SetActive(true);
        Game.game.setLockControls(false);
    }

    public void started() {
        _started = true;
    }
}
