/*
 * Each frame points the sun shafts at the SunArea nearest this object, chosen from the set found
 * once in Start; with none found, the sun transform stays unchanged.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class SunManager : MonoBehaviour {

    public SunShafts sunShafts;
    SunArea[] suns;

    // Use this for initialization
    void Start () {
        suns = FindObjectsOfType<SunArea>();
    }
	
    // Update is called once per frame
    void Update ()
    {
        float dis = Mathf.Infinity;

        foreach(SunArea sun in suns){
            if((sun.transform.position - transform.position).magnitude < dis){
                dis = (sun.transform.position - transform.position).magnitude;
                sunShafts.sunTransform = sun.transform;
            }
        }
    }
}
