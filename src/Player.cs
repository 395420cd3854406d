/*
 * Reads player input into the Character and adds box pushing and pulling, fall death and loss of
 * control after long drops. Update copies axis and jump input unless control is lost or locked.
 * FixedUpdate resets the speed limit, finds box faces with paired raycasts, moves a grabbed box,
 * sets the animator's Push value (0 none, 1 push, 2 pull), then handles landing and falling.
 */
using UnityEngine;

public class Player : Entity
{
    public Helper helper;

    private Box pullBox;
    private float boxOffset;

    [Space]
    public LayerMask boxLayer;

    public float boxDistance = 0.5f;
    public float boxAngle = 22.5f;
    public float handSize = 0.1f;
    public float pushSpeedFactor = 0.5f;
    public float pullSpeedFactor = 0.25f;

    [Space]
    public float fallDeathSpeed = 20;

    private bool falling;

    private float startMaxSpeed;

    private int collLayers;

    public float deadDelay = 1;
    public AudioSource deathSound;

    [Space]
    public float lostControlBrake = 0.8f;
    public float lostControlHeight = 15;

    private bool lostControl;
    private int pullDir;

    // Use this for initialization
    void Start()
    {
        startMaxSpeed = GetComponent<Character>().maxMoveSpeed;
        collLayers = Game.getCollisionLayers(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        Character character = GetComponent<Character>();

        if (!lostControl && !Game.game.isLockControls())
        {
            character.horizontal = Input.GetAxisRaw("Horizontal");
            character.startJump = Input.GetButtonDown("Jump");

            if (Input.GetButtonDown("Jump"))
            {
                character.jumping = true;
            }
        }
        else
        {
            character.horizontal = 0;
            character.startJump = false;
            character.jumping = false;
        }
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        Rigidbody2D rigidbody = GetComponent<Rigidbody2D>();

        Character character = GetComponent<Character>();
        Animator anim = GetComponentInChildren<Animator>();

        // The limit is restored every step, so push and pull slowdowns last only while they apply.
        character.maxMoveSpeed = startMaxSpeed;
        int push = 0;

        if (pullBox != null)
        {
            // Collision with the box is ignored only during a pull step; this re-enables it at the
            // start of the next step.
            Physics2D.IgnoreCollision(pullBox.GetComponentInChildren<Collider2D>(), GetComponentInChildren<Collider2D>(), false);
        }

        if (character.isOnGround() && Input.GetButton("Active"))
        {
            bool lw, lk, rw, rk;

            lw = lk = rw = rk = false;

            Collider2D coll = GetComponent<Collider2D>();
            // Two rays, handSize below and above the center, reach boxDistance past the collider
            // edge toward Vector2.left times getSide.
            RaycastHit2D left1 = Physics2D.Raycast(new Vector2(coll.bounds.center.x, coll.bounds.center.y - handSize), Vector2.left * character.getSide(), boxDistance + coll.bounds.extents.x, boxLayer.value),
                       left2 = Physics2D.Raycast(new Vector2(coll.bounds.center.x, coll.bounds.center.y + handSize), Vector2.left * character.getSide(), boxDistance + coll.bounds.extents.x, boxLayer.value);

            // A hit counts only when its normal is within 90 - groundAngle of horizontal, which
            // rules out floor-like surfaces.
            lw = left1.collider != null && (Vector2.Angle(left1.normal, Vector2.right) < 90 - character.groundAngle || Vector2.Angle(left1.normal, Vector2.left) < 90 - character.groundAngle);
            lk = left2.collider != null && (Vector2.Angle(left2.normal, Vector2.right) < 90 - character.groundAngle || Vector2.Angle(left2.normal, Vector2.left) < 90 - character.groundAngle);


            RaycastHit2D right1 = Physics2D.Raycast(new Vector2(coll.bounds.center.x, coll.bounds.center.y - handSize), Vector2.right * character.getSide(), boxDistance + coll.bounds.extents.x, boxLayer.value),
                       right2 = Physics2D.Raycast(new Vector2(coll.bounds.center.x, coll.bounds.center.y + handSize), Vector2.right * character.getSide(), boxDistance + coll.bounds.extents.x, boxLayer.value);

			rw = right1.collider != null && (Vector2.Angle(right1.normal, Vector2.right) < 90 - character.groundAngle || Vector2.Angle(right1.normal, Vector2.left) < 90 - character.groundAngle);
			rk = right2.collider != null && (Vector2.Angle(right2.normal, Vector2.right) < 90 - character.groundAngle || Vector2.Angle(right2.normal, Vector2.left) < 90 - character.groundAngle);


            // Both rays must hit and the line between their hit points must lie within boxAngle of
            // vertical, so only a flat upright face qualifies.
            bool lwk = lw && lk && (Vector2.Angle(Vector2.up, left1.point - left2.point) < boxAngle || Vector2.Angle(Vector2.down, left1.point - left2.point) < boxAngle);
            bool rwk = rw && rk && (Vector2.Angle(Vector2.up, right1.point - right2.point) < boxAngle || Vector2.Angle(Vector2.down, right1.point - right2.point) < boxAngle);

            if (lwk)
            {
                Box box = left1.collider.GetComponent<Box>();

                if (box != null)
                {
                    Rigidbody2D r = left1.rigidbody;
                    pullBox = box;
                    // Grabbing stores the box's horizontal offset from the player, which pulling
                    // then keeps constant.
                    boxOffset = r.position.x - rigidbody.position.x;
                }
            }
            else if (rwk && pullBox != null && !pullBox.isBlock(-character.getSide()))
            {
                // Pulling needs a box grabbed in an earlier step, no face found on the left, a
                // face on the right, and isBlock(-getSide()) false.
                push = 2;
                Rigidbody2D r = pullBox.GetComponent<Rigidbody2D>();

                Physics2D.IgnoreCollision(pullBox.GetComponentInChildren<Collider2D>(), GetComponentInChildren<Collider2D>());

                // The box keeps its vertical velocity, and its horizontal velocity closes the gap
                // to player x + boxOffset in one physics step.
                r.velocity = Vector2.up * r.velocity.y + (rigidbody.position.x + boxOffset - r.position.x) * Vector2.right / Time.fixedDeltaTime;

                // Pull speed also scales down with box mass: 5 * 0.25 / 2 gives 0.625.
                character.maxMoveSpeed = startMaxSpeed * pullSpeedFactor / r.mass;
            }
            else
            {
                pullBox = null;
            }

        }
        else
        {
            pullBox = null;
        }

        Box pushBox = null;

        // Pushing a Box overrides a pull in the same step: Push becomes 1 and the limit uses
        // pushSpeedFactor.
        if (character.isOnGround() && character.isPushing())
        {
            pushBox = character.getPushingObject().GetComponent<Box>();

            if (pushBox != null)
            {
                push = 1;
                character.maxMoveSpeed = startMaxSpeed * pushSpeedFactor;
            }
        }

        // isDrag is set only on steps where a push or pull is in effect.
        if (push != 0)
        {
            if (pullBox != null)
            {
                pullBox.isDrag = true;
            }
            if (pushBox != null)
            {
                pushBox.isDrag = true;
            }
        }

        anim.SetInteger("Push", push);

        Vector2 speed = character.getSpeed();

        // Falling latches once downward speed reaches fallDeathSpeed, e.g. speed.y of -20 with the
        // default 20, and stays set until landing.
        if (speed.y <= -fallDeathSpeed)
        {
            falling = true;
        }

        if(character.isOnGround()){
            lostControl = false;
            // Landing after that kills unless the ground is tagged Soft; Dead disables this
            // component, and the step returns at once.
            if (falling && !character.getGround().gameObject.CompareTag("Soft"))
            {
                Dead();
                return;
            }
            falling = false;
        }else{
            character.jumping = false;

            RaycastHit2D ray;
            // In the air and not jumping, control is lost when the downward cast against
            // collLayers hits farther than lostControlHeight below.
            if(!character.isJumping() && Game.cast(gameObject, Vector2.zero, Vector2.down * 99, Vector2.zero, Vector2.up, 360, collLayers, out ray) && ray.distance > lostControlHeight)
            {
                lostControl = true;
            }
        }

        if (lostControl)
        {
            // Horizontal speed shrinks by lostControlBrake each step: at 0.8, ten steps leave
            // about 0.11 of it.
            character.setSpeed(new Vector2(character.getSpeed().x * lostControlBrake, character.getSpeed().y));

            character.horizontal = 0;
            character.startJump = false;
            character.jumping = false;
        }
    }

    /// <summary>
    /// Moves only x and y, then snaps the helper and camera to the new position.
    /// </summary>
    public void teleport(Vector2 pos){
        transform.position = new Vector3(pos.x, pos.y, transform.position.z);
        helper.teleport();
        Game.camera.teleport();
    }

    public override void Dead()
    {
        Character character = GetComponent<Character>();
        Animator anim = GetComponentInChildren<Animator>();

        int id = 0;

        if (character.isOnGround())
        {
            id = 1;
        }
        else
        {
            id = 2;
        }

        Game.game.playerDead();
        anim.SetInteger("Dead", id);

        character.horizontal = 0;
        character.startJump = false;
        character.jumping = false;

        deathSound.Play();

        // Disabling this component stops its Update and FixedUpdate, so input is no longer read.
        enabled = false;
    }
}
