using UnityEngine;

/// <summary>
/// Base for objects that react when the power starts (show) and ends (hide).
/// </summary>
public abstract class PowerActivator : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public abstract void show();
    public abstract void hide();
}
