/*
 * Eases Time.timeScale toward timeScale each physics step. A target of exactly 1 is approached at
 * returnSpeed per second and capped at 1; any other target closes 1/smoothChange of the gap per
 * step, e.g. 1 toward 0.2 with 10 gives 0.92. resetTimeScale restores the scale read in Start.
 */
using UnityEngine;

public class TimeControl : MonoBehaviour {

    public float timeScale = 1;
    public float smoothChange = 10;

    private float defaultTime;
    public float returnSpeed = 1;

    // Use this for initialization
    void Start () {
        defaultTime = Time.timeScale;
    }

    public void resetTimeScale(){
        timeScale = defaultTime;
    }

    public void setTimeScale(float s){
        timeScale = s;
    }
	
    void FixedUpdate ()
    {
        if(timeScale == 1){
            Time.timeScale = Mathf.Clamp(Time.timeScale + returnSpeed * Time.deltaTime, 0, 1);
        }else{
            Time.timeScale = Time.timeScale + (timeScale - Time.timeScale) / smoothChange;
        }
    }
}
