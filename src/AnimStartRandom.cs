using UnityEngine;

//Script per fare in modo che una animazione parta ad un punto casuale
public class AnimStartRandom : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Restarts the current state at a random normalized time from 0 to 1, so copies are not in
		// step.
		GetComponent<Animator>().Play(GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).fullPathHash, 0, Random.value);
	}

	// Update is called once per frame
	void Update () {
		
	}

}
