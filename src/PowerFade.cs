/*
 * Fades this object's sprites in on show and out on hide at alphaSpeed per second, and deactivates
 * the object once faded out. anim holds the direction: 1 in, -1 out, 0 still. alpha starts at 0,
 * so the object is switched off in its first Update until show reactivates it. The frame that
 * passes 1 or 0 is not written to the sprites.
 */
using UnityEngine;

public class PowerFade : PowerActivator {

    public float alphaSpeed = 1;

    private float alpha;
    private int anim;

	// Use this for initialization
	void Start () {
        updateSprite();
	}
	
	// Update is called once per frame
	void Update () {
        alpha += alphaSpeed * anim * Time.deltaTime;

        if (anim == 1)
        {
            if (alpha > 1)
            {
                anim = 0;
            }
        }
        else if (anim == -1)
        {
            if (alpha < 0)
            {
                anim = 0;
            }
        }

        if(anim <= 0 && alpha <= 0){
            gameObject.SetActive(false);
        }
        
        if(anim != 0){
            updateSprite();
        }
	}

    void updateSprite(){
        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();

        foreach(SpriteRenderer renderer in renderers){
            Color c = renderer.color;
            c.a = alpha;
            renderer.color = c;
        }
    }

    public override void show()
    {
        gameObject.SetActive(true);
        anim = 1;
    }

    public override void hide()
    {
        anim = -1;
    }
}
