/*
 * Keeps a scarf on its character: Update mirrors its starting offset from the parent rigidbody by
 * facing side, and FixedUpdate pins its own body and pushes every rigidbody under it against the
 * character's velocity, so the pieces trail behind.
 */
using UnityEngine;

public class Scarf : MonoBehaviour {

    private Vector3 relativePos;

    // Use this for initialization
    void Start () {
        relativePos = transform.position - transform.parent.GetComponentInParent<Rigidbody2D>().transform.position;
    }
	
    // Update is called once per frame
    void Update ()
    {
        transform.position = transform.parent.GetComponentInParent<Rigidbody2D>().transform.position + new Vector3(relativePos.x * -GetComponentInParent<Character>().getSide(), relativePos.y, relativePos.z);
    }

    void FixedUpdate()
    {
        // Side 1 gives a rotation of 180 and side -1 gives 0.
        GetComponent<Rigidbody2D>().rotation = GetComponentInParent<Character>().getSide() * 90 + 90;
        GetComponent<Rigidbody2D>().angularVelocity = 0;
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;

        Rigidbody2D[] rigids = GetComponentsInChildren<Rigidbody2D>();

        foreach(Rigidbody2D r in rigids){
            r.AddForce(-transform.parent.GetComponentInParent<Rigidbody2D>().velocity * 100);
        }
    }
}
