/*
 * Creates the example level's objects and links their components through public fields. Build
 * makes each object with the small helpers above it: a collider block, a child at its parent's
 * origin, an audio source with a silent clip of a given length, a trigger place, or a menu button.
 * It then stores the results in the fields of the Game, camera, player and helper, which the game
 * reads. Program registers Build as the only scene, so the host runs it when scene 0 loads and
 * afterwards wakes the behaviours on active objects.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Scene 0 of the example, built in C# as the level's scene file would hold it.
/// </summary>
public static class Level
{
    /// <summary>
    /// These are layer numbers, not masks. Build shifts BoxLayer into the mask 1 &lt;&lt; 10 = 1024
    /// for the player's boxLayer, while PlayerLayer is assigned to the player object as it is.
    /// </summary>
    public const int PlayerLayer = 9, BoxLayer = 10;

    /// <summary>
    /// Adds an audio source whose clip lasts the given number of seconds. The sample count is 44100
    /// times the seconds at 44100 samples per second, so 0.2 gives 8820 samples and a 0.2 s clip.
    /// The cast drops any fraction of a sample, and the clip takes the object's name.
    /// </summary>
    public static AudioSource Sound(GameObject on, float seconds)
    {
        AudioSource a = on.AddComponent<AudioSource>();
        a.clip = AudioClip.Create(on.name, (int) (44100 * seconds), 1, 44100, false);
        return a;
    }

    /// <summary>
    /// Makes a named root object at the given point with z = 0, carrying a box collider of the
    /// given size centred on it; callers add the rest.
    /// </summary>
    public static GameObject Block(string name, Vector2 at, Vector2 size)
    {
        GameObject g = new GameObject(name);
        g.transform.position = at;
        g.AddComponent<BoxCollider2D>().size = size;
        return g;
    }

    /// <summary>
    /// Parents a new object, then zeroes its local position, so the child sits exactly at the
    /// parent's origin wherever the parent is.
    /// </summary>
    static GameObject Child(string name, GameObject parent)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent.transform;
        g.transform.localPosition = Vector3.zero;
        return g;
    }

    /// <summary>
    /// Each button is its own child of the menu, and clicking it calls the given action.
    /// </summary>
    static void MenuButton(string name, GameObject menu, UnityAction click)
    {
        Child(name, menu).AddComponent<Button>().onClick.AddListener(click);
    }

    /// <summary>
    /// A place is a 2 by 2 trigger centred at (x, 1), so it spans x - 1 to x + 1 and heights 0 to
    /// 2. It carries its order value and a Start child at its centre.
    /// </summary>
    public static Place Place(string name, float x, float order)
    {
        GameObject g = Block(name, new Vector2(x, 1), new Vector2(2, 2));
        g.GetComponent<BoxCollider2D>().isTrigger = true;
        Place p = g.AddComponent<Place>();
        p.order = order;
        p.start = Child("Start", g);
        return p;
    }

    /// <summary>Builds the scene: game, camera, player with its helper, ground, two places and the pause menu with its buttons.</summary>
    public static void Build()
    {
        // The Game object itself holds the time control and the power manager; the power sound is
        // a 5 s clip on a child.
        Game game = new GameObject("Game").AddComponent<Game>();
        game._timeControl = game.gameObject.AddComponent<TimeControl>();
        game._powerManager = game.gameObject.AddComponent<PowerManager>();
        game._powerManager.powerSound = Sound(Child("Power Sound", game.gameObject), 5);

        // The camera sits at z = -10, in front of the plane z = 0 where every other object is
        // placed.
        GameObject cam = new GameObject("Main Camera");
        cam.transform.position = new Vector3(0, 2, -10);
        cam.AddComponent<Camera>();
        game._camera = cam.AddComponent<MainCamera>();
        game._camera.defaultFollowOffset = new Vector3(0, 1, 0);
        game._camera.maxSpeed = 20;
        MainEffect effect = cam.AddComponent<MainEffect>();
        effect.shader = Shader.Find("Hidden/MainEffect");
        effect.speed = 2;
        // The power manager drives the same effect instance that runs on the camera.
        game._powerManager.powerEffect = effect;

        // Stone is a ground type holding step and hit sounds (0.2 s and 0.3 s); the ground block
        // refers to it rather than owning the sounds.
        GameObject stone = new GameObject("Stone");
        GroundType type = stone.AddComponent<GroundType>();
        type.stepAudio = Sound(Child("Step", stone), 0.2f);
        type.hitAudio = Sound(Child("Hit", stone), 0.3f);
        // The ground is 60 by 1 centred at (20, -0.5), so it spans x from -10 to 50 and its top is
        // at y = 0.
        Block("Ground", new Vector2(20, -0.5f), new Vector2(60, 1)).AddComponent<Ground>().type = type;

        // The player's 0.8 by 1.6 box, centred at y = 1, reaches down to y = 0.2, just above the
        // ground's top at 0.
        GameObject player = Block("Player", new Vector2(0, 1), new Vector2(0.8f, 1.6f));
        player.layer = PlayerLayer;
        player.AddComponent<Rigidbody2D>().gravityScale = 0;
        player.AddComponent<Animator>();
        Character character = player.AddComponent<Character>();
        character.sprite = Child("Sprite", player);
        character.sprite.AddComponent<SpriteRenderer>();
        character.staticLayers = 1;
        character.animSpeedFactor = 0.1f;
        character.moveSpeed = 1;
        character.maxMoveSpeed = 6;
        // Character and Player share the player object; the game holds only the Player component.
        game._player = player.AddComponent<Player>();
        game._player.boxLayer = 1 << BoxLayer;
        game._player.deathSound = Sound(Child("Death Sound", player), 1);

        GameObject helperObject = new GameObject("Helper");
        Helper helper = helperObject.AddComponent<Helper>();
        helper.sprite = Child("Sprite", helperObject);
        helper.sprite.AddComponent<SpriteRenderer>();
        Child("Particles", helperObject).AddComponent<ParticleSystem>();
        helper.alertSound = Sound(Child("Alert", helperObject), 1);
        helper.idleOffset = new Vector3(1, 1.5f, 0);
        helper.normalColor = Color.white;
        helper.alertColor = new Color(1, 0.2f, 0.2f);
        helper.normalParticles = 5;
        helper.alertParticles = 30;
        helper.oscillationFreq = 2;
        helper.oscillationIntensity = 0.1f;
        // The helper is a separate root object, not a child of the player; the player reaches it
        // only through this field.
        game._player.helper = helper;

        // Places at x = 0 and x = 12 with orders 0 and 1; the first covers the player's start
        // point.
        Place("Place 1", 0, 0);
        Place("Place 2", 12, 1);

        new GameObject("EventSystem").AddComponent<EventSystem>();
        GameObject pause = new GameObject("Pause Menu");
        pause.AddComponent<PauseMenu>().mixer = new AudioMixer();
        pause.AddComponent<SelectMenu>();
        // Resume only hides the menu; the other four buttons call game methods directly.
        MenuButton("Resume", pause, () => pause.SetActive(false));
        MenuButton("Restart", pause, game.reset);
        MenuButton("Next place", pause, game.nextPlace);
        MenuButton("Previous place", pause, game.prevPlace);
        MenuButton("Exit", pause, game.exit);
        // The menu is built active and switched off only after all its buttons exist. The host
        // wakes only behaviours on active objects after a scene is built, so the menu's components
        // stay asleep until it is first shown.
        pause.SetActive(false);
        game.pauseMenu = pause;
    }
}
