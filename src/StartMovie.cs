/*
 * Intro sequence: it locks controls, mutes the mixer's Volume at -80 dB and plays startSound;
 * Cancel disables it, and disabling enables mainMenu and restores Volume to 0.
 */
using UnityEngine;
using UnityEngine.Audio;

public class StartMovie : MonoBehaviour {
    public AudioSource startSound;
    public GameObject mainMenu;
    public GameObject[] texts;
    public AudioMixer mixer;

    // Use this for initialization
    void Start () {
        Game.game.setLockControls(true);
        mixer.SetFloat("Volume", -80);
    }

    // Update is called once per frame
    void Update () {
        if (Input.GetButtonDown("Cancel")) {
            startSound.Stop();
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// i must be a valid index into texts.
    /// </summary>
    public void showText(int i) {
        texts[i].SetActive(true);
    }

    public void hideText(int i) {
        // The text stays active; only its Animator's FadeOut state is played.
        texts[i].GetComponent<Animator>().Play("FadeOut");
    }

    private void OnEnable() {
        // A stored 1 skips the movie once; writing -1 makes the next enable play it.
        if (PlayerPrefs.GetInt("HideStartMovie") == 1) {
            gameObject.SetActive(false);
            PlayerPrefs.SetInt("HideStartMovie", -1);
        } else {
            startSound.Play();
        }
    }

    private void OnDisable() {
        mainMenu.SetActive(true);
        mixer.SetFloat("Volume", 0);
    }
}
