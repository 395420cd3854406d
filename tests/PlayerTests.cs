/*
 * Each test builds a level with Play and moves the player only through Hold and direct teleports,
 * then checks position, speed, animator and sound state. The PlayerPrefs keys RestartToCheckpoint,
 * StartPlace, HideStartMovie and HideStartMenu carry the start place and skip flags across resets,
 * and with StartPlace 1 the player begins at x 12 rather than 0. A death or reset replaces
 * Game.player, so tests keep an old reference only to compare it with the new one.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs 1 to 5: start, walk and jump, fall and die, boxes, checkpoints; and the rules they rest on.</summary>
public class PlayerTests : Scenes
{
    /// <summary>
    /// Read on each use because a reload replaces Game.player.
    /// </summary>
    static Character Character => Game.player.GetComponent<Character>();

    /// <summary>
    /// Sets the axis and both Jump and Active on every call, so any button not named is released.
    /// </summary>
    static void Hold(float horizontal, int frames, string button = null)
    {
        Input.SetAxis("Horizontal", horizontal);
        foreach (string b in new[] { "Jump", "Active" }) Input.SetButton(b, b == button);
        Host.Frames(frames);
    }

    [Fact]
    public void StartPutsPlayerHelperAndCameraAtTheSavedPlace()
    {
        // The 0.5 time scale set before start is back at 1 afterwards, and player, helper and
        // camera all begin at x 12, the place saved as StartPlace 1.
        Time.timeScale = 0.5f;
        PlayerPrefs.SetInt("RestartToCheckpoint", 1);
        PlayerPrefs.SetFloat("StartPlace", 1);
        Play(Level.Build, 2);
        Assert.Equal(1, Time.timeScale);
        Assert.Same(GameObject.Find("Player").GetComponent<Player>(), Game.player);
        Assert.Equal(12, Game.player.transform.position.x, 1);
        Assert.Equal(12, Game.player.helper.transform.position.x, 0);
        Assert.Equal(12, Game.camera.transform.position.x, 0);
    }

    [Fact]
    public void PlayerWalksUpSlopeAndStepJumpsAndStopsAtWall()
    {
        Play(() =>
        {
            Level.Build();
            Level.Block("Slope", Vector2.zero, Vector2.one).gameObject.AddComponent<PolygonCollider2D>().points =
                new[] { new Vector2(3, 0), new Vector2(6, 1.5f), new Vector2(9, 1.5f), new Vector2(9, 0) };
            Level.Block("Step", new Vector2(10, 1.65f), new Vector2(2, 0.3f)).AddComponent<Ground>().type = GameObject.Find("Stone").GetComponent<GroundType>();
            Level.Block("Wall", new Vector2(14, 3), new Vector2(1, 6));
        });
        // With the box colliders gone the slope is only its polygon and the player a 0.8 circle,
        // so 2.3 is the slope top 1.5 plus 0.8, and 2.6 is the step top 1.65 + 0.15 plus 0.8.
        UnityEngine.Object.Destroy(GameObject.Find("Slope").GetComponent<BoxCollider2D>());
        UnityEngine.Object.Destroy(Game.player.GetComponent<BoxCollider2D>());
        Game.player.gameObject.AddComponent<CircleCollider2D>().radius = 0.8f;
        Hold(1, 60);
        Animator anim = Game.player.GetComponent<Animator>();
        Assert.True(Character.isOnGround());
        Assert.Equal(2.3f, Game.player.transform.position.y, 1);
        Assert.Equal(0.6f, anim.GetFloat("Speed"), 2);
        Hold(1, 25);
        Assert.Equal(2.6f, Game.player.transform.position.y, 1);
        GroundType stone = GameObject.Find("Stone").GetComponent<GroundType>();
        // Matches on the clip, so any playing source with that clip counts, not only the
        // GroundType's own.
        AudioSource Playing(AudioSource a) => System.Array.Find(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip == a.clip);
        Assert.Null(Playing(stone.stepAudio));
        Character.PlayStepSound();
        Assert.NotNull(Playing(stone.stepAudio));
        Hold(1, 40);
        Assert.Equal(12.6f, Game.player.transform.position.x, 1);
        Assert.Equal(0, Character.getSpeed().x);
        Hold(-1, 5);
        Assert.True(Character.sprite.transform.localScale.x < 0);
        Hold(0, 1, "Jump");
        Hold(0, 5);
        Assert.False(Character.isOnGround());
        Assert.Equal(1, anim.GetInteger("Jump"));
        // The loop keeps the last speed seen before landing, up to 100 frames, and the hit volume
        // must equal its length times this 0.05 factor.
        Character.groundHitSoundFactor = 0.05f;
        Vector2 landing = Vector2.zero;
        for (int i = 0; i < 100 && !Character.isOnGround(); i++, Host.Frame()) landing = Character.getSpeed();
        Assert.Equal(landing.magnitude * 0.05f, Playing(stone.hitAudio).volume, 3);
        // After landing, a jump is followed 5 frames later by a second Jump in the air, which sets
        // vertical speed to jumpSpeed again; a third one does not.
        Hold(0, 1, "Jump");
        Hold(0, 5);
        Hold(0, 1, "Jump");
        Hold(0, 1);
        Assert.Equal(Character.jumpSpeed, Character.getSpeed().y, 3);
        Hold(0, 1, "Jump");
        Hold(0, 1);
        Assert.True(Character.getSpeed().y < Character.jumpSpeed);
    }

    /// <summary>
    /// Records the last GroundHit passed to OnGround; the lift test reads hit.c to see the
    /// character reported the ground it stands on.
    /// </summary>
    class Feet : MonoBehaviour
    {
        public GroundHit hit;

        void OnGround(GroundHit h) => hit = h;
    }

    [Fact]
    public void CharacterIsCarriedByMovingGroundAndTellsIt()
    {
        Mover lift = null;
        Play(() =>
        {
            Level.Build();
            lift = Level.Block("Lift", new Vector2(0, 2), new Vector2(3, 0.5f)).AddComponent<Mover>();
            lift.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
            lift.gameObject.AddComponent<Feet>();
            lift.states = new[] { new State { offset = new Vector2(4, 0), time = 2 }, new State { offset = new Vector2(-4, 0), time = 2 } };
        });
        // Ten frames let the player land on the lift; the next 50 carry it 2 to the right, half of
        // the lift's 4-unit leg.
        Game.player.teleport(new Vector2(0, 3.5f));
        Host.Frames(10);
        Assert.Same(Character, lift.GetComponent<Feet>().hit.c);
        float x = Game.player.transform.position.x;
        Host.Frames(50);
        Assert.Equal(x + 2, Game.player.transform.position.x, 1);
    }

    [Fact]
    public void HardLandingKillsAndReloadsAtCheckpoint()
    {
        Play(Level.Build);
        Player player = Game.player;
        // From y 30 the player is still above 5 after 40 frames and stays at x 12 although right
        // is held; the hard landing disables it, sets Dead and plays the death sound, and 50
        // frames later a new player stands at the checkpoint at x 12.
        player.teleport(new Vector2(12, 30));
        Hold(1, 40);
        Assert.True(player.transform.position.y > 5);
        Assert.Equal(12, player.transform.position.x, 1);
        Hold(1, 80);
        Assert.False(player.enabled);
        Assert.Equal(1, player.GetComponent<Animator>().GetInteger("Dead"));
        Assert.True(player.deathSound.isPlaying);
        Hold(0, 50);
        Assert.NotSame(player, Game.player);
        Assert.Equal(12, Game.player.transform.position.x, 1);
    }

    [Fact]
    public void EntityDiesInWaterDeathArea()
    {
        Play(() =>
        {
            Level.Build();
            Water water = Add<Water>("Water", new Vector2(4, 1));
            water.gameObject.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 3), new Vector2(-1, 3) };
            water.deathArea = new GameObject("Death").AddComponent<PolygonCollider2D>();
            water.deathArea.transform.position = water.transform.position;
            water.deathArea.isTrigger = water.GetComponent<Collider2D>().isTrigger = true;
            water.testDensity = 0.5f;
        });
        // Walking right toward the water at x 4, the player is still enabled after 10 frames and
        // disabled 30 frames later.
        Hold(1, 10);
        Assert.True(Game.player.enabled);
        Hold(1, 30);
        Assert.False(Game.player.enabled);
    }

    [Fact]
    public void BoxIsPushedPulledUnlessBlockedAndStops()
    {
        Box box = null;
        Play(() =>
        {
            Level.Build();
            box = Level.Block("Box", new Vector2(1.5f, 1), new Vector2(2, 2)).AddComponent<Box>();
            // The box's blockLayers hold layer 11, which the barrier uses and the player passes
            // through, so a pull leaves the box at 1.5; with the barrier gone a push moves it past
            // 3 at player speed 3, it halts once released, and a pull moves it back more than 0.5
            // at a speed above -2.5.
            box.gameObject.layer = Level.BoxLayer;
            box.gameObject.AddComponent<Rigidbody2D>().mass = 2;
            box.blockLayers = 1 << 11;
            Level.Block("Barrier", new Vector2(0.4f, 1), new Vector2(0.2f, 2)).layer = 11;
            Physics2D.IgnoreLayerCollision(Level.PlayerLayer, 11);
        }, 10);
        Hold(0, 2, "Active");
        Hold(-1, 20, "Active");
        Assert.Equal(1.5f, box.transform.position.x, 2);
        GameObject.Find("Barrier").SetActive(false);
        Hold(1, 60);
        Assert.True(box.transform.position.x > 3);
        Assert.Equal(3, Character.getSpeed().x, 1);
        Hold(0, 20);
        Assert.Equal(0, box.GetComponent<Rigidbody2D>().velocity.x);
        float x = box.transform.position.x;
        Hold(0, 2, "Active");
        Hold(-1, 30, "Active");
        Assert.True(box.transform.position.x < x - 0.5f);
        Assert.True(Character.getSpeed().x > -2.5f);
    }

    [Fact]
    public void CheckpointIsSavedAndRestarted()
    {
        Play(Level.Build);
        // Walking right saves StartPlace 1 and walking back does not lower it; reset restarts at x
        // 12 and sets HideStartMenu, while resetVars restarts at x 0 and sets HideStartMovie.
        Hold(1, 150);
        Assert.Equal(1, PlayerPrefs.GetFloat("StartPlace"));
        Hold(-1, 150);
        Assert.Equal(1, PlayerPrefs.GetFloat("StartPlace"));
        Game.game.reset();
        Hold(0, 2);
        Assert.Equal(12, Game.player.transform.position.x, 1);
        Assert.Equal(1, PlayerPrefs.GetInt("HideStartMenu"));
        Game.game.resetVars();
        Hold(0, 2);
        Assert.Equal(0, Game.player.transform.position.x, 1);
        Assert.Equal(1, PlayerPrefs.GetInt("HideStartMovie"));
        Game.game.exit();
        Assert.True(Host.quit);
    }

    [Fact]
    public void StartChoosesLowestOrSavedPlaceAndMovesBetweenPlaces()
    {
        Play(() =>
        {
            Level.Build();
            // The existing places get orders 5 and 7 at x 20 and 40 and a third is added at x -20,
            // where the player starts; with StartPlace 5, nextPlace goes to 40 and prevPlace back
            // to 20, keeping StartPlace at 5.
            Place[] places = Object.FindObjectsOfType<Place>();
            places[0].transform.position = new Vector2(20, 1);
            places[0].order = 5;
            places[1].transform.position = new Vector2(40, 1);
            places[1].order = 7;
            Level.Place("Place 3", -20, 2);
        }, 2);
        Assert.Equal(-20, Game.player.transform.position.x, 1);
        PlayerPrefs.SetFloat("StartPlace", 5);
        Game.game.nextPlace();
        Hold(0, 2);
        Assert.Equal(40, Game.player.transform.position.x, 1);
        Game.game.prevPlace();
        Hold(0, 2);
        Assert.Equal(20, Game.player.transform.position.x, 1);
        Assert.Equal(5, PlayerPrefs.GetFloat("StartPlace"));
    }

    [Fact]
    public void CastSkipsStartOverlapsAndSteepNormals()
    {
        GameObject probe = null;
        Play(() =>
        {
            probe = Level.Block("Probe", Vector2.zero, Vector2.one);
            Level.Block("Inside", Vector2.zero, new Vector2(3, 3));
            Level.Block("Floor", new Vector2(0, -4), new Vector2(9, 1));
            Level.Block("Wall", new Vector2(4, 0), Vector2.one);
        });
        // Inside overlaps the probe from the start and is skipped; the down cast hits Floor at
        // distance 3, from the probe bottom at -0.5 to the floor top at -3.5. The right cast meets
        // Wall's left-facing side, rejected against an up normal with a 45 degree limit and
        // accepted against a left one.
        RaycastHit2D hit;
        Assert.True(Game.cast(probe, Vector2.zero, Vector2.down * 9, Vector2.zero, Vector2.up, 45, -1, out hit));
        Assert.Equal("Floor", hit.collider.name);
        Assert.Equal(3, hit.distance, 3);
        Assert.False(Game.cast(probe, Vector2.zero, Vector2.right * 9, Vector2.zero, Vector2.up, 45, -1, out hit));
        Assert.True(Game.cast(probe, Vector2.zero, Vector2.right * 9, Vector2.zero, Vector2.left, 45, -1, out hit));
    }

    [Fact]
    public void CharacterKeepsUnderMaxSpeedAndBrakes()
    {
        Play(Level.Build, 10);
        // Right held reaches exactly maxMoveSpeed and two released frames leave maxMoveSpeed /
        // brakeSmooth; a speed of 30 set past the maximum drops to 30 / brakeSmooth in one frame
        // even with right held.
        Hold(1, 30);
        Assert.Equal(Character.maxMoveSpeed, Character.getSpeed().x);
        Hold(0, 2);
        Assert.Equal(Character.maxMoveSpeed / Character.brakeSmooth, Character.getSpeed().x, 3);
        Hold(1, 1);
        Character.setSpeed(new Vector2(30, 0));
        Hold(1, 1);
        Assert.Equal(30 / Character.brakeSmooth, Character.getSpeed().x, 3);
    }

    [Fact]
    public void SoftGroundAndSlowFallsDoNotKill()
    {
        Play(Level.Build);
        // Tagged Soft, the ground lets a fall from y 30 end alive; untagged, a fall from only y 8
        // is survived too.
        GameObject.Find("Ground").tag = "Soft";
        Game.player.teleport(new Vector2(0, 30));
        Hold(0, 100);
        Assert.True(Game.player.enabled && Character.isOnGround());
        GameObject.Find("Ground").tag = "Untagged";
        Game.player.teleport(new Vector2(0, 8));
        Hold(0, 60);
        Assert.True(Game.player.enabled && Character.isOnGround());
    }
}
