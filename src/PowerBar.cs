using UnityEngine;

public class PowerBar : MonoBehaviour {
    public float minWidth;

    private float fullWidth;
    
	// Use this for initialization
	void Start () {
        fullWidth = GetComponent<RectTransform>().sizeDelta.x;
    }
	
	// Update is called once per frame
	void Update () {
        // Power scales width between minWidth and the width at start, so power 0.5 with widths 20
        // and 220 gives 120.
        GetComponent<RectTransform>().sizeDelta = new Vector2(minWidth + Game.powerManager.getPower() * (fullWidth - minWidth), GetComponent<RectTransform>().sizeDelta.y);
    }
}
