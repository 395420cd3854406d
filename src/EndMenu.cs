using UnityEngine;

public class EndMenu : MonoBehaviour {
    
    // Use this for initialization
    void Start () {
        Game.game.setLockControls(true);
        // After ten seconds of locked controls the game variables are reset.
        Invoke("end", 10);
	}

    // Update is called once per frame
    void Update () {
	
	}

    void end() {
        Game.game.resetVars();
    }

}
