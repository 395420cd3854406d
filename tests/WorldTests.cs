/*
 * Tests the world components: triggers and the Activator equations they feed, moving platforms,
 * water and wind forces, the helper, the camera, sounds, drawing helpers and collision filters.
 * Each test hands a setup method to Play, which builds objects with the static helpers and stores
 * them in fields, then steps frames with Host. Positions are checked with Near, which allows a
 * small distance instead of exact equality, and Probe and the shared log turn the order of
 * callbacks into one string so a single assertion covers a whole sequence.
 */
using System.Reflection;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>Logs what an Activator broadcasts.</summary>
public class Probe : MonoBehaviour
{
    /// <summary>
    /// One character per call, "+" for Activate and "-" for Deactivate, so a run of calls compares
    /// as a string.
    /// </summary>
    public string log = "";
    void Activate() => log += "+";
    void Deactivate() => log += "-";
}

public class WorldTests : Scenes
{
    PressurePlate plate;
    LeverTrigger lever;
    OverlapTrigger over;
    EntityTrigger entity;
    SoundActivator sound;
    Probe probe;
    Trigger go;
    Water water;
    Rigidbody2D box, stone, near, far, cart, scarf;
    Transform look;
    Refract refract;
    AudioSource beep, music;
    /// <summary>
    /// Written by the DoubleTrigger listeners in Logic and by the change listeners in
    /// TriggersFireOnAChangeOnly.
    /// </summary>
    string log = "";

    /// <summary>
    /// A one-unit block with a trigger collider, so it senses bodies without stopping them.
    /// </summary>
    static T Zone<T>(string name, float x, float y) where T : Component
    {
        GameObject g = Level.Block(name, new Vector2(x, y), Vector2.one);
        g.GetComponent<BoxCollider2D>().isTrigger = true;
        return g.AddComponent<T>();
    }

    /// <summary>
    /// Kinematic, so gravity does not pull on the component's own motion.
    /// </summary>
    static T Body<T>(string name, float x, float y) where T : Component
    {
        T c = Add<T>(name, new Vector2(x, y));
        c.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
        return c;
    }

    /// <summary>
    /// A 0.5-unit dynamic box on BoxLayer unless told otherwise; Stone in Pool uses layer 0, so
    /// water and wind, which filter on BoxLayer, leave it alone.
    /// </summary>
    static Rigidbody2D Crate(string name, float x, float y, int layer = Level.BoxLayer)
    {
        GameObject g = Level.Block(name, new Vector2(x, y), Vector2.one * 0.5f);
        g.layer = layer;
        return g.AddComponent<Rigidbody2D>();
    }

    static T Add<T>(string name) where T : Component => Add<T>(name, Vector2.zero);

    static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    static Vector2 At(string name) => Get<Transform>(name).position;

    /// <summary>
    /// Passes when a lies within d of e on either side; the vector form uses the length of the
    /// difference.
    /// </summary>
    static void Near(float e, float a, float d = 0.05f) => Assert.InRange(a, e - d, e + d);

    static void Near(Vector2 e, Vector2 a, float d = 0.05f) => Assert.True((e - a).magnitude < d, a + " is not near " + e);

    /// <summary>
    /// The box starts on the plate and inside the OverlapTrigger's collider, and the Activator's
    /// "Plate.-Lever" holds while the plate is on and the lever off; both triggers feed
    /// DoubleTrigger, whose listeners write A, B and 2.
    /// </summary>
    void Logic()
    {
        Level.Build();
        box = Crate("Box", 5, 0.5f);
        (plate = Zone<PressurePlate>("Plate", 5, 0.5f)).layers = 1 << Level.BoxLayer;
        (over = plate.gameObject.AddComponent<OverlapTrigger>()).coll = box.GetComponent<Collider2D>();
        (lever = Zone<LeverTrigger>("Lever", 0, 1)).playerLayer = 1 << Level.PlayerLayer;
        entity = lever.gameObject.AddComponent<EntityTrigger>();
        AnimActivator anim = lever.gameObject.AddComponent<AnimActivator>();
        anim.animator = lever.gameObject.AddComponent<Animator>();
        anim.trigger = lever;
        anim.stateName = anim.paramName = "Open";
        (sound = plate.gameObject.AddComponent<SoundActivator>()).trigger = plate;
        sound.activeSound = Level.Sound(plate.gameObject, 1);
        sound.disableSound = Level.Sound(plate.gameObject, 1);
        DoubleTrigger two = Add<DoubleTrigger>("Two");
        two.a = plate;
        two.b = lever;
        two.onA.AddListener(() => log += "A");
        two.onB.AddListener(() => log += "B");
        two.onActive.AddListener(() => log += "2");
        (probe = Add<Probe>("Logic")).gameObject.AddComponent<Activator>().equationText = "Plate.-Lever";
    }

    [Fact]
    public void TriggersDriveTheLogic()
    {
        Play(Logic, 3);
        Assert.True(plate.active && over.active && entity.active && sound.activeSound.isPlaying);
        // Active pressed, released and pressed again, two frames each, turns the lever on and
        // opens its animator; a kinematic box turns the plate off while the OverlapTrigger stays
        // on until the box is moved to x 20. The expected string is log, A2B, then the probe's +
        // as the equation first held and - as the lever broke it.
        foreach (bool held in new[] { true, false, true })
        {
            Input.SetButton("Active", held);
            Host.Frames(2);
        }
        Animator anim = lever.GetComponent<Animator>();
        Assert.True(lever.active && anim.GetBool("Open") && anim.GetCurrentAnimatorStateInfo(0).IsName("Open"));
        box.isKinematic = true;
        Host.Frames(2);
        Assert.True(!plate.active && over.active && sound.disableSound.isPlaying);
        box.position = Vector2.right * 20;
        Host.Frames(2);
        Assert.False(over.active);
        Assert.Equal("A2B+-", log + probe.log);
    }

    void Platforms()
    {
        go = Add<Trigger>("Go");
        Mover mover = Body<Mover>("Mover", 0, 0);
        mover.states = new[] { new State { offset = Vector2.right * 2, time = 1 }, new State { time = 0.5f } };
        mover.gameObject.AddComponent<Activator>().trigger = go;
        RotateAround round = Body<RotateAround>("Round", 2, 5);
        round.center = new Vector2(0, 5);
        round.speed = 90;
        round.gameObject.AddComponent<Activator>().trigger = go;
        Body<MoveWhen>("When", 0, 0).states = new[] { new WhenState { equationText = "-Go", pos = Vector2.left, speed = 1 }, new WhenState { equationText = "Go", pos = Vector2.right, speed = 1 } };
        MoveInverse inverse = Body<MoveInverse>("Inverse", 0, 0);
        inverse.o = mover.GetComponent<Rigidbody2D>();
        inverse.factorX = -1;
        StartToEnd belt = Body<StartToEnd>("Belt", 0, 0);
        belt.start = go.gameObject;
        belt.end = Add<Probe>("End", Vector2.right * 3).gameObject;
        belt.speed = Vector2.right * 5;
    }

    [Fact]
    public void PlatformsMoveGatedAndLooping()
    {
        Play(Platforms, 10);
        Near(Vector2.zero, At("Mover"));
        Near(new Vector2(2, 5), At("Round"));
        Near(-0.2f, At("When").x, 0.01f);
        go.active = true;
        // After 26 frames with Go on, Mover is at 1, half its 2-unit offset, and Round has turned
        // 45 of its 90 degrees about (0, 5) to (2 cos 45, 5 + 2 sin 45) = (1.414, 6.414).
        Host.Frames(26);
        Near(Vector2.right, At("Mover"));
        Near(new Vector2(1.414f, 6.414f), At("Round"));
        Near(0.32f, At("When").x, 0.01f);
        Near(-0.96f, At("Inverse").x);
        // A drop in Belt's x marks a wrap: past keeps the x before it and back the x after, so the
        // asserts show the belt went past its end at 3.
        float past = 0, back = 9;
        for (int i = 0; i < 75; i++)
        {
            float x = At("Belt").x;
            Host.Frame();
            if (At("Belt").x < x) (past, back) = (x, At("Belt").x);
        }
        Near(Vector2.right, At("Mover"));
        Assert.True(past > 3, "the belt did not pass its end");
        Near(0.1f, back); // the start line, and one step on
        Assert.True(GL.lines.Count == 2 && GL.lines[0].to == Vector3.right * 2 && GL.lines[1].to == Vector3.zero);
    }

    void Pool()
    {
        water = Add<Water>("Water");
        PolygonCollider2D outline = water.gameObject.AddComponent<PolygonCollider2D>();
        outline.isTrigger = true;
        outline.points = new[] { new Vector2(-9, -9), new Vector2(9, -9), new Vector2(9, 0), new Vector2(-9, 0) };
        (water.deathArea = Add<PolygonCollider2D>("Death")).isTrigger = true;
        water.testDensity = water.forceFactor = 0.1f;
        water.maxSpeed = water.brake = 2;
        water.forceFactorX = 0.02f;
        water.maxSpeedX = water.angularForceFactor = 1;
        water.layers = 1 << Level.BoxLayer;
        (box = Crate("Crate", -4, -3)).rotation = 30;
        box.velocity = Vector2.left * 10;
        stone = Crate("Stone", 0, -3, 0);
        Wind wind = Add<Wind>("Wind", new Vector2(30, 0));
        wind.transform.localScale = new Vector3(4, 2, 1);
        wind.forcefactor = 10;
        wind.maxSpeed = 3;
        wind.layers = water.layers;
        wind.gameObject.AddComponent<Activator>().trigger = go = Add<Trigger>("Gust");
        (near = Crate("Near", 28.5f, 0.5f)).mass = 2;
        far = Crate("Far", 31, -0.5f);
    }

    [Fact]
    public void WaterLiftsAndWindBlows()
    {
        Play(Pool, 2);
        // Two frames in, the tilted crate is already turning and Near rests with the wind off; the
        // death area's first point is checked at (-9, -10).
        Assert.True(box.angularVelocity < 0 && near.velocity.x == 0);
        Assert.Equal(new Vector2(-9, -10), water.deathArea.points[0]);
        go.active = true;
        Host.Frames(2);
        Near(4.375f, near.velocity.x, 0.01f);
        Near(2.5f, far.velocity.x, 0.01f);
        Host.Frames(50);
        // After 50 more frames the Crate floats above -2 with x speed between 0.1 and 1.1, the
        // Stone on layer 0 sinks below -5, and Near holds the same 4.375 as before.
        Assert.True(box.position.y > -2 && stone.position.y < -5);
        Assert.InRange(box.velocity.x, 0.1f, 1.1f);
        Near(4.375f, near.velocity.x, 0.01f);
    }

    [Fact]
    public void HelperTrailsAlertsAndQuiets()
    {
        Play(Level.Build);
        Helper helper = Game.player.helper;
        helper.normalColor = new Color(0, 1, 0);
        SpriteRenderer sprite = helper.sprite.GetComponent<SpriteRenderer>();
        // After 59 frames the helper sits at (1, 1.5) from the player with a bobbing sprite; after
        // a walk left it settles at (-1, 1.5).
        Host.Frames(59);
        Transform player = Game.player.transform, at = helper.transform;
        Near(player.position + new Vector3(1, 1.5f), at.position, 0.1f);
        Assert.Equal(helper.normalColor, sprite.color);
        Assert.NotEqual(0, helper.sprite.transform.localPosition.y);
        Input.SetAxis("Horizontal", -1);
        Host.Frames(10);
        Input.SetAxis("Horizontal", 0);
        Host.Frames(60);
        Vector3 idle = player.position + new Vector3(-1, 1.5f);
        Near(idle, at.position, 0.1f);
        // A Hidden block 4 to the right sets off the alert sound within 10 frames; 90 frames on it
        // has stopped, with the helper 2 right of the player and emission at 30, and 100 frames
        // after that it is back at its idle spot.
        Level.Block("Secret", player.position + Vector3.right * 4, Vector2.one).AddComponent<Hidden>();
        Host.Frames(10);
        Assert.True(helper.alertSound.isPlaying);
        Host.Frames(90);
        Assert.False(helper.alertSound.isPlaying);
        Near(player.position + Vector3.right * 2, at.position, 0.1f);
        Near(0.73f, sprite.color.r, 0.01f); // 2.7 of the 10 units from alertColor toward normalColor
        Near(0.416f, sprite.color.g, 0.01f);
        Assert.Equal(30, helper.GetComponentInChildren<ParticleSystem>().emission.rate.constant);
        Host.Frames(100);
        Near(idle, at.position, 0.1f);
        Game.player.teleport(Vector2.one);
        // A teleport moves the helper with the player at once.
        Near(Vector2.one, at.position, 0.001f);
    }

    [Fact]
    public void CameraFollowsAimsZoomsAndStaysInside()
    {
        Play(Level.Build, 10);
        MainCamera cam = Game.camera;
        Camera lens = cam.GetComponent<Camera>();
        Transform player = Game.player.transform;
        player.position = new Vector3(10, 1, 0);
        Host.Frame();
        // One frame after the player moves to x 10 the camera has gone only 0.4; after 100 frames
        // it sits one unit above the player.
        Near(0.4f, cam.transform.position.x, 0.01f);
        Host.Frames(100);
        Near(player.position + Vector3.up, cam.transform.position);
        GameObject far = Add<Probe>("Far", new Vector2(30, 1)).gameObject;
        // secFollow and toZoom are set anew on each frame of their loops; with Far at 30 the
        // camera settles at 20, midway between the player at 10 and Far, at a 90 degree view.
        for (int i = 0; i < 100; i++, Host.Frame())
        {
            cam.secFollow = far;
        }
        Near(20, cam.transform.position.x);
        Near(90, lens.fieldOfView, 0.5f);
        for (int i = 0; i < 100; i++, Host.Frame())
        {
            cam.toZoom = 30;
        }
        Near(30, lens.fieldOfView, 0.5f);
        cam.limitsLayers = 1 << 12;
        foreach (Vector2 at in new[] { Vector2.right * 118, Vector2.left * 105 }) // open above and below
        {
            Level.Block("Limit", at, Vector2.one * 200).layer = 12;
        }
        Host.Frames(100);
        Near(7.74f, cam.transform.position.x); // 18 less half the view
        Near(player.position.y + 1, cam.transform.position.y);
        player.position = new Vector3(0, 1, 0);
        Host.Frames(100);
        Near(5.26f, cam.transform.position.x); // -5 and half the view
    }

    void Sounds()
    {
        Level.Build();
        beep = Level.Sound(new GameObject("Beep"), 0.1f);
        music = Level.Sound(new GameObject("Music"), 9);
        music.gameObject.AddComponent<Music>();
        music.gameObject.AddComponent<FadeSound>().sounds = new[] { music };
        music.gameObject.AddComponent<PlaySound>().sounds = new[] { beep };
        (box = Crate("Crate", 5, 1)).velocity = new Vector2(3, -10);
        CollisionSound hit = box.gameObject.AddComponent<CollisionSound>();
        hit.hitSound = Level.Sound(new GameObject("Clang"), 1);
        hit.hitSoundVolumeFactor = 0.1f;
        hit.hitWait = 0;
    }

    [Fact]
    public void SoundsPlayFadeAndTimeEases()
    {
        // A volume near 1 matches 0.1 times the crate's starting speed of about 10.4 from velocity
        // (3, -10).
        Play(Sounds, 5);
        Near(1, Get<AudioSource>("Clang(Clone)").volume, 0.1f);
        // PlaySound plays a copy at the given point and leaves beep silent; a destroyed copy
        // compares equal to null, the immediate one within 10 frames and the one delayed by 0.5
        // within 30 more.
        AudioSource now = Game.PlaySound(beep, Vector3.one), later = Game.PlaySound(beep, Vector3.one, 0.5f);
        Assert.True(now.isPlaying && !beep.isPlaying && now.transform.position == Vector3.one);
        Host.Frames(10);
        Assert.True(now == null && later != null);
        Host.Frames(30);
        Assert.True(later == null);
        Music.Play();
        Host.Frames(5);
        Music.Play();
        FadeSound fade = music.GetComponent<FadeSound>();
        fade.speed = 1;
        fade.FadeOut();
        Host.Frames(25);
        Near(0.5f, music.volume, 0.01f);
        fade.FadeIn();
        Host.Frames(10);
        Near(0.7f, music.volume, 0.01f);
        Near(0.8f, music.time, 0.01f);
        music.GetComponent<PlaySound>().Play(0);
        Assert.True(beep.isPlaying);
        // setTimeScale brings time to 0.5 within 100 frames, and resetTimeScale returns it to
        // exactly 1 within 50.
        Game.timeControl.setTimeScale(0.5f);
        Host.Frames(100);
        Near(0.5f, Time.timeScale, 0.01f);
        Game.timeControl.resetTimeScale();
        Host.Frames(50);
        Assert.Equal(1, Time.timeScale);
    }

    void Drawings()
    {
        Level.Build();
        Add<DebugPolygon>("Poly", new Vector2(3, 5)).gameObject.AddComponent<PolygonCollider2D>().isTrigger = true;
        (cart = Add<Rigidbody2D>("Cart", new Vector2(0, 10))).isKinematic = true;
        cart.velocity = new Vector2(5, 0);
        (look = Add<LateRender>("Look", new Vector2(0, 11)).transform).parent = cart.transform;
        look.gameObject.AddComponent<SpriteRenderer>();
        look.gameObject.AddComponent<SpriteRepeat>().scale = new Vector3(2, 3, 1);
        (refract = Add<Camera>("Lens").gameObject.AddComponent<Refract>()).renderTex = new RenderTexture(8, 8, 0);
        refract.gameObject.AddComponent<SunManager>().sunShafts = refract.gameObject.AddComponent<SunShafts>();
        Add<SunArea>("Near", new Vector2(-2, 0));
        Add<SunArea>("Far", new Vector2(5, 0));
        Add<AnimStartRandom>("Leaf").gameObject.AddComponent<Animator>().Play("Sway");
        (scarf = Add<Rigidbody2D>("Scarf", new Vector2(-0.3f, 1.5f))).gravityScale = 0;
        scarf.transform.parent = Get<Transform>("Player");
        scarf.gameObject.AddComponent<Scarf>();
    }

    [Fact]
    public void DrawingHelpersFollowTheirObjects()
    {
        Play(Drawings, 2);
        Assert.Equal(4, GL.lines.Count);
        Near(new Vector2(3.5f, 4.5f), GL.lines[0].to, 0.001f);
        Near(cart.position + new Vector2(-0.2f, 1), look.position, 0.001f);
        Assert.Equal(new Vector3(2, 3, 1), (Vector3) Get<Renderer>("Look").material.GetVector("_Scale"));
        // Near, 2 from the Lens camera at the origin, is chosen over Far at 5 as the sun shafts'
        // source.
        Assert.Equal("Near", Get<SunShafts>("Lens").sunTransform.name);
        // The refract material sits behind ImageEffectBase's non-public material property; it must
        // carry factor 15 and the given render texture.
        Material m = (Material) typeof(ImageEffectBase).GetProperty("material", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(refract);
        Assert.True(m.GetFloat("_Factor") == 15 && m.GetTexture("_RefractTex") == refract.renderTex);
        AnimatorStateInfo leaf = Get<Animator>("Leaf").GetCurrentAnimatorStateInfo(0);
        Assert.True(leaf.IsName("Sway") && leaf.normalizedTime > 0);
        // Placed 0.3 left of the player, after 10 frames of walking left the scarf is 0.3 to its
        // right and moving right.
        Input.SetAxis("Horizontal", -1);
        Host.Frames(10);
        Near(Game.player.transform.position.x + 0.3f, scarf.position.x, 0.001f);
        Assert.True(scarf.velocity.x > 0);
    }

    void Shelves()
    {
        // A ignores only the shelf and B collides only with the floor, so both fall through the
        // shelf and rest at -2.25: the floor top at -2.5 plus half the 0.5-unit crate.
        Level.Block("Shelf", Vector2.zero, new Vector2(6, 1));
        Level.Block("Floor", new Vector2(0, -3), new Vector2(6, 1));
        (near = Crate("A", -1, 1)).gameObject.AddComponent<IgnoreCollision>().colliders = new[] { Get<Collider2D>("Shelf") };
        (far = Crate("B", 1, 1)).gameObject.AddComponent<OnlyCollide>().colliders = new[] { Get<Collider2D>("Floor") };
        Rope rope = Add<Rope>("Rope");
        rope.dir = new Vector2(1, 2);
        rope.hinges = new[] { rope.gameObject.AddComponent<HingeJoint2D>(), rope.gameObject.AddComponent<HingeJoint2D>() };
        Add<Disable>("Gone");
    }

    [Fact]
    public void CollisionsSwitchAndToolsWork()
    {
        Play(Shelves, 60);
        Near(-2.25f, near.position.y);
        Near(-2.25f, far.position.y);
        Get<Disable>("Gone").disable();
        Assert.Null(GameObject.Find("Gone"));
        Rope rope = Get<Rope>("Rope");
        // Stretches of 1 and 0.5 leave every hinge's connectedAnchor at (-1.5, -3), which is -1.5
        // times dir (1, 2).
        rope.Stretch(1);
        rope.Stretch(0.5f);
        Assert.All(rope.hinges, h => Assert.Equal(new Vector2(-1.5f, -3), h.connectedAnchor));
        // Array == compares references, so the copy shares the very hinges array of the original.
        Rope copy = (Rope) Game.CopyComponent(rope, new GameObject("Copy"));
        Assert.True(copy.dir == rope.dir && copy.hinges == rope.hinges);
    }

    [Fact]
    public void EquationReadsAndNotOrByName()
    {
        Trigger[] t = new Trigger[3];
        Play(() =>
        {
            for (int i = 0; i < 3; i++)
            {
                t[i] = Add<Trigger>("ABC".Substring(i, 1));
            }
            Add<Activator>("Logic").equationText = "A.-B+C";
        });
        // Bit i of m sets trigger i, so A is bit 0, B bit 1 and C bit 2; the expected m == 1 or m
        // >= 4 reads "A.-B+C" as A and not B, or C: m 1 is A alone, m 3 fails on B, and every m
        // from 4 has C.
        for (int m = 0; m < 8; m++)
        {
            for (int i = 0; i < 3; i++)
            {
                t[i].active = (m >> i & 1) == 1;
            }
            Host.Frame();
            Assert.Equal(m == 1 || m >= 4, Get<Activator>("Logic").state);
        }
    }

    [Fact]
    public void TriggersFireOnAChangeOnly()
    {
        // The listeners are added after the 3 start frames, so ten unchanged frames add nothing
        // and moving the box away gives one "-" each from the plate and the OverlapTrigger.
        Play(Logic, 3);
        log = "";
        foreach (Trigger t in new Trigger[] { plate, over })
        {
            t.onActive.AddListener(() => log += "+");
            t.onDeactive.AddListener(() => log += "-");
        }
        Host.Frames(10);
        box.position = Vector2.right * 20;
        Host.Frames(10);
        Assert.Equal("--", log);
    }
}
