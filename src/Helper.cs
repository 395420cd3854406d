/*
 * Moves a companion that trails the player and points toward the nearest Hidden object in range.
 * Each physics step FixedUpdate picks a target point and passes it to process, which turns the gap
 * into a speed, a facing and a bob speed for the child sprite; LateUpdate applies those speeds
 * every frame. Alerting is skipped while the power is in use, and after the player stands still
 * for over three seconds, until the player moves again.
 */
using UnityEngine;
using UnityEngine.UI;

public class Helper : MonoBehaviour
{
    public GameObject sprite;

    public Vector3 idleOffset;

    public AudioSource alertSound;
    public Color alertColor;
    public float alertParticles;

    [Space]
    public float moveSmooth = 10;
    public float maxSpeed = 5;
    public float spriteRotateSmooth = 0.25f;
    public float spriteOffsetSmooth = 10;
    public float returnDistance = 1;

    [Space]
    public float alertDistance = 2;
    public float distanceToAlert = 10;
    public float alertFreq = 2;
    public float alertIntensity = 5;

    [Space]
    public float oscillationFreq;
    public float oscillationIntensity;

    public Color normalColor;
    public float normalParticles;

    private Vector2 speed;
    private float spriteSpeed;

    private ParticleSystem particles;
    private ParticleSystem.EmissionModule e;

    private Vector3 lastFollowPos;

    private float alertTime = -1;
    private bool lastAlert;
    private bool ignoreAlert;

    // Use this for initialization
    void Start()
    {
        particles = GetComponentInChildren<ParticleSystem>();
        e = particles.emission;
    }

    public void teleport() {
        transform.position = Game.player.transform.position;
    }
	
    void FixedUpdate()
    {
        GameObject player = Game.player.gameObject;

        // Without a live Player the helper stops moving and bobbing.
        if (player == null || player.GetComponent<Player>() == null)
        {
            speed = Vector2.zero;
            spriteSpeed = 0;
            return;
        }

        GameObject hidden;
        float distance = closeHidden(out hidden);

        if (distance <= distanceToAlert && !Game.powerManager.isUsingPower() && !ignoreAlert)
        {
            // d lies alertDistance from the player toward the hidden object: player (0,0), hidden
            // (4,3) and alertDistance 2 give (1.6,1.2).
            Vector3 target = hidden.transform.position - player.transform.position, dir = target.normalized, d = player.transform.position + (hidden.transform.position - player.transform.position).normalized * alertDistance;
            if (!lastAlert)
            {
                alertTime = 0;
                alertSound.Play();
            }

            // Moving under 0.025 units since the previous physics step counts as standing still,
            // and stillness accumulates alertTime.
            if ((lastFollowPos - player.transform.position).magnitude < 0.025f)
            {
                alertTime += Time.deltaTime;
                if (alertTime > 3)
                {
                    ignoreAlert = true;
                }
            }
            else
            {
                alertTime = 0;
            }

            process(d - transform.position, dir, alertFreq, alertIntensity, distance, alertColor, alertParticles);

            lastAlert = true;
        }
        else
        {
            // The idle point is offset horizontally by idleOffset.x against the sign of getSide
            // and raised by idleOffset.y: player (5,0), offset (1,1) and side 1 give (4,1).
            Vector3 d = Vector3.right * (player.transform.position.x - idleOffset.x * player.GetComponent<Character>().getSide()) + (player.transform.position.y + idleOffset.y) * Vector3.up;

            if ((lastFollowPos - player.transform.position).magnitude >= 0.025f)
            {
                ignoreAlert = false;
            }

            process(d - transform.position, Vector3.up, oscillationFreq, oscillationIntensity, distanceToAlert, normalColor, normalParticles);

            lastAlert = false;
        }

        lastFollowPos = player.transform.position;

        speed = Vector2.ClampMagnitude(speed, maxSpeed);
    }

    void process(Vector3 d, Vector3 dir, float freq, float intensity, float minD, Color color, float rate)
    {
        // Speed covers 1/moveSmooth of the gap per physics step before clamping: a gap of 2 with
        // moveSmooth 10 and a 0.02 step gives 10, which FixedUpdate then clamps to maxSpeed 5.
        speed = (d.x * Vector2.right + d.y * Vector2.up) / moveSmooth / Time.fixedDeltaTime;

        // The tint runs from alertColor at distance 0 to normalColor at distanceToAlert; idle
        // calls pass distanceToAlert, so they get normalColor.
        sprite.GetComponentInChildren<SpriteRenderer>().color = Color.Lerp(alertColor, normalColor, minD / distanceToAlert);

        particles.startColor = color;
        e.rate = new ParticleSystem.MinMaxCurve(rate);

        float targetRotation = Mathf.Atan2(dir.y, dir.x);
        float currentRotation = Mathf.Atan2(transform.up.y, transform.up.x);
        // Each step turns by spriteRotateSmooth of the shortest signed angle between transform.up
        // and dir, so the rotation eases in.
        float t = Mathf.DeltaAngle(currentRotation * Mathf.Rad2Deg, targetRotation * Mathf.Rad2Deg);
        transform.Rotate(Vector3.forward, t * spriteRotateSmooth);

        // Near the target the sprite eases toward a sine bob of amplitude intensity; farther away
        // it eases back to local y 0.
        if (d.magnitude < returnDistance)
        {
            spriteSpeed = (Mathf.Sin(Time.time * freq) * intensity - sprite.transform.localPosition.y) / spriteOffsetSmooth / Time.fixedDeltaTime;
        }
        else
        {
            spriteSpeed = -sprite.transform.localPosition.y / spriteOffsetSmooth / Time.fixedDeltaTime;
        }
    }

    float closeHidden(out GameObject hidden)
    {
        GameObject player = Game.player.gameObject;

        hidden = null;

        Vector2 center = player.GetComponent<Collider2D>().bounds.center;
        float maxRayDis = Mathf.Max(player.GetComponent<Collider2D>().bounds.extents.x, player.GetComponent<Collider2D>().bounds.extents.y);

        Collider2D[] colls = Physics2D.OverlapCircleAll(center, distanceToAlert);

        if (colls.Length == 0)
        {
            return Mathf.Infinity;
        }

        float nearDistance = Mathf.Infinity;
        int nearColl = 0;

        for (int i = 0; i < colls.Length; i++)
        {
            if (colls[i].GetComponent<Hidden>() == null)
            {
                continue;
            }

            // A Hidden collider that contains the player's center counts as distance 0.
            if (colls[i].OverlapPoint(center))
            {
                nearColl = i;
                nearDistance = 0;
            }
            else
            {
                Vector2 dir = (colls[i].transform.position - player.transform.position).normalized;

                // The ray starts maxRayDis behind the center, so subtracting two maxRayDis from a
                // hit distance measures roughly from the player's edge: extents 0.5 and a hit at 3
                // give 2. An object the ray never hits keeps infinity and is not chosen.
                RaycastHit2D[] rays = Physics2D.RaycastAll(center - dir * maxRayDis, dir, distanceToAlert + maxRayDis + maxRayDis, Physics2D.AllLayers);

                float rayColl = Mathf.Infinity;

                if (rays != null)
                {
                    for (int j = 0; j < rays.Length; j++)
                    {
                        if (rays[j].distance < rayColl && rays[j].collider.gameObject == colls[i].gameObject)
                        {
                            rayColl = rays[j].distance;
                        }
                    }

                    if (rayColl - maxRayDis - maxRayDis < nearDistance)
                    {
                        nearColl = i;
                        nearDistance = rayColl - maxRayDis - maxRayDis;
                    }
                }
            }
        }

        // With no Hidden collider found, hidden is colls[0] and the distance is infinity, which
        // the caller's distance check rejects.
        hidden = colls[nearColl].gameObject;

        return nearDistance;
    }

    void LateUpdate()
    {
        Vector2 x = speed * Time.deltaTime;
        transform.position += x.x * Vector3.right + x.y * Vector3.up;

        sprite.transform.localPosition += spriteSpeed * Time.deltaTime * Vector3.up;
        // Resetting the sprite's world rotation keeps it upright while the root turns toward dir.
        sprite.transform.rotation = Quaternion.identity;
    }

    void OnDestroy()
    {
    }
}
