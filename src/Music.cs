using UnityEngine;

/// <summary>
/// Sits on the object with the game's music AudioSource.
/// </summary>
public class Music : MonoBehaviour {
    private static Music music;

    private void Awake() {
        music = this;
    }

    /// <summary>
    /// Starts the music unless it is already playing.
    /// </summary>
    public static void Play() {
        AudioSource source = music.GetComponent<AudioSource>();

        if (!source.isPlaying) {
            source.Play();
        }
    }
}
