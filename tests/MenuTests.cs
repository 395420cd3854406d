/*
 * Drives the intro movie, main menu, pause menu, end menu and the power feature through scenes
 * built by the setup methods, stepping frames with Host and checking object, mixer and animator
 * state. Intro and Powered create the objects the game components use and keep them in fields, so
 * a test must pass one of them to Play before reading those fields. Press turns a button or key
 * into input the power and menu code can see, and Mix and Invert read the values the game writes
 * into the audio mixer and the power image effect.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class MenuTests : Scenes
{
    AudioMixer mixer;
    AudioSource music;
    StartMovie movie;
    GameObject menu, ui, text;
    PowerBlock block;
    PowerFade fade;
    RectTransform bar;

    static void Press(string b) => Tap(h => Input.SetButton(b, h));

    static void Press(KeyCode k) => Tap(h => Input.SetKey(k, h));

    /// <summary>
    /// Holds for exactly one frame and releases for one, so every press is a fresh down edge and
    /// costs two frames, which the frame counts in the power tests include.
    /// </summary>
    static void Tap(System.Action<bool> hold)
    {
        hold(true);
        Host.Frame();
        hold(false);
        Host.Frame();
    }

    // NaN when the game never set it.
    float Mix(string name) => mixer.GetFloat(name, out float v) ? v : float.NaN;

    /// <summary>
    /// True when layer 0 of the object's Animator is currently in the named state.
    /// </summary>
    static bool Is(GameObject g, string state) => g.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

    /// <summary>
    /// Every menu object starts inactive, so the assertions show which of them the start movie and
    /// menus switch on; the movie is handed the mixer, the menu and its one text.
    /// </summary>
    void Intro()
    {
        Level.Build();
        mixer = new AudioMixer();
        music = Level.Sound(new GameObject("Music"), 60);
        music.gameObject.AddComponent<Music>();
        ui = new GameObject("UI");
        ui.SetActive(false);
        menu = new GameObject("Main Menu");
        menu.AddComponent<Animator>();
        menu.AddComponent<MainMenu>().ui = ui;
        menu.AddComponent<Disable>();
        menu.SetActive(false);
        text = new GameObject("Text");
        text.AddComponent<Animator>();
        text.SetActive(false);
        movie = new GameObject("Start Movie").AddComponent<StartMovie>();
        movie.startSound = Level.Sound(movie.gameObject, 30);
        movie.mainMenu = menu;
        movie.texts = new[] { text };
        movie.mixer = mixer;
    }

    [Fact]
    public void IntroOpensMainMenuThenGame()
    {
        // Right after start the movie sound plays with controls locked and mixer Volume at -80;
        // Cancel then skips to the menu with Volume back at 0, and the same press does not open
        // the pause menu.
        Play(Intro);
        Assert.True(movie.startSound.isPlaying && Game.game.lockControls);
        Assert.Equal(-80, Mix("Volume"));
        movie.showText(0);
        Assert.True(text.activeSelf);
        movie.hideText(0);
        Assert.True(Is(text, "FadeOut"));
        Press("Cancel");
        Assert.False(movie.startSound.isPlaying || Game.game.pauseMenu.activeSelf);
        Assert.True(menu.activeSelf && music.isPlaying && Game.game.lockControls);
        Assert.Equal(0, Mix("Volume"));
        // Holding Jump alone leaves the menu in place; only started() moves it to FadeOut, and
        // only Disable.disable() shows the UI and unlocks controls.
        Input.SetButton("Jump", true);
        Host.Frame();
        Assert.False(Is(menu, "FadeOut"));
        menu.GetComponent<MainMenu>().started();
        Host.Frame();
        Assert.True(Is(menu, "FadeOut"));
        menu.GetComponent<Disable>().disable();
        Assert.True(ui.activeSelf);
        Assert.False(Game.game.lockControls);
    }

    [Fact]
    public void IntroAndMenuAreSkippedOnce()
    {
        // With HideStartMovie set, the movie never shows and the menu appears at once; after reset
        // the menu is skipped as well, yet loading scene 0 plays the movie again and Cancel brings
        // the menu back.
        PlayerPrefs.SetInt("HideStartMovie", 1);
        Play(Intro);
        Assert.False(movie.gameObject.activeSelf || movie.startSound.isPlaying);
        Assert.True(menu.activeSelf && music.isPlaying && Game.game.lockControls);
        Assert.Equal(0, Mix("Volume"));
        Game.game.reset();
        Host.Frame();
        Assert.False(movie.gameObject.activeSelf || menu.activeSelf || Game.game.lockControls);
        Assert.True(ui.activeSelf);
        SceneManager.LoadScene(0);
        Host.Frame();
        Assert.True(movie.startSound.isPlaying);
        Press("Cancel");
        Assert.True(menu.activeSelf);
    }

    [Fact]
    public void CancelPausesAndArrowsSelectButtons()
    {
        Play(Level.Build);
        GameObject pause = Game.game.pauseMenu;
        Add<Button>("Restart", Vector2.zero).transform.parent = pause.transform;
        // The pause menu's own mixer, not the one Intro makes, is the one whose Pitch is checked.
        mixer = pause.GetComponent<PauseMenu>().mixer;
        Game.timeControl.setTimeScale(Time.timeScale = 0.5f);
        Press("Cancel");
        Assert.True(pause.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0, Mix("Pitch"));
        Assert.Equal("Resume", EventSystem.current.currentSelectedGameObject.name);
        // Restart is a child of the pause menu: Up from Resume selects it and Down returns, and
        // closing the menu brings back the 0.5 time scale and Pitch 1.
        Press(KeyCode.UpArrow);
        Assert.Equal("Restart", EventSystem.current.currentSelectedGameObject.name);
        Press(KeyCode.DownArrow);
        Assert.Equal("Resume", EventSystem.current.currentSelectedGameObject.name);
        Press("Cancel");
        Assert.False(pause.activeSelf);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal(1, Mix("Pitch"));
        // With controls locked Cancel no longer opens the pause menu.
        Game.game.setLockControls(true);
        Press("Cancel");
        Assert.False(pause.activeSelf);
    }

    [Fact]
    public void EndMenuStartsOverAfterTenSeconds()
    {
        PlayerPrefs.SetInt("RestartToCheckpoint", 1);
        PlayerPrefs.SetFloat("StartPlace", 1);
        // The 495 frames given to Play stop just short of the end menu starting over: the first
        // Game still has locked controls and the player at the saved x 12, and ten more frames
        // replace it with a new Game at x 0 that hides the start movie.
        Play(() =>
        {
            Level.Build();
            new GameObject("End").AddComponent<EndMenu>();
        }, 495);
        Game first = Game.game;
        Assert.True(first.lockControls);
        Assert.Equal(12, Game.player.transform.position.x, 1);
        Host.Frames(10);
        Assert.NotSame(first, Game.game);
        Assert.Equal(0, Game.player.transform.position.x, 1);
        Assert.Equal(1, PlayerPrefs.GetInt("HideStartMovie"));
    }

    /// <summary>
    /// The block's collider starts as a trigger, so Passable reads true until the power code makes
    /// it solid; the bar starts 220 wide with minWidth 20.
    /// </summary>
    void Powered()
    {
        Level.Build();
        block = Level.Block("Power Block", new Vector2(5, 3), Vector2.one).AddComponent<PowerBlock>();
        block.GetComponent<Collider2D>().isTrigger = true;
        fade = Add<PowerFade>("Fade", Vector2.zero);
        Add<SpriteRenderer>("Sprite", Vector2.zero).transform.parent = fade.transform;
        bar = Add<RectTransform>("Bar", Vector2.zero);
        bar.sizeDelta = new Vector2(220, 10);
        bar.gameObject.AddComponent<PowerBar>().minWidth = 20;
    }

    static float Invert()
    {
        // ImageEffectBase keeps its material behind a non-public instance property, so reflection
        // reads the _Invert value on the power effect.
        PropertyInfo p = typeof(ImageEffectBase).GetProperty("material", BindingFlags.NonPublic | BindingFlags.Instance);
        return ((Material) p.GetValue(Game.powerManager.powerEffect)).GetFloat("_Invert");
    }

    static bool Passable(PowerActivator a) => a.GetComponent<Collider2D>().isTrigger;

    [Fact]
    public void PowerShowsActivatorsWhileCharged()
    {
        Play(Powered, 2);
        PowerManager power = Game.powerManager;
        Assert.False(fade.gameObject.activeSelf);
        Press("Power");
        Assert.True(power.isUsingPower() && power.powerSound.isPlaying && fade.gameObject.activeSelf);
        // After 24 frames of power the block is solid, the fade sprite at half alpha, the bar at
        // 200 and _Invert above 0.5; with power off the block is passable again and 50 frames
        // later the fade is gone, _Invert is below 0.2 and the bar is back to 219.6.
        Host.Frames(24);
        Assert.False(Passable(block));
        Assert.Equal(0.5f, fade.GetComponentInChildren<SpriteRenderer>().color.a, 2);
        Assert.Equal(200, bar.sizeDelta.x, 0);
        Assert.True(Invert() > 0.5f);
        Press("Power");
        Assert.False(power.isUsingPower());
        Assert.True(Passable(block));
        Host.Frames(50);
        Assert.False(fade.gameObject.activeSelf);
        Assert.True(Invert() < 0.2f);
        Assert.Equal(219.6f, bar.sizeDelta.x, 1);
    }

    [Fact]
    public void PowerNeedsChargeDelayAndFreeControls()
    {
        Play(Level.Build);
        PowerManager power = Game.powerManager;
        // Three taps in the first six frames do not turn power on, and after 100 more frames a tap
        // with locked controls is ignored.
        Press("Power");
        Press("Power");
        Press("Power");
        Assert.False(power.isUsingPower());
        Host.Frames(100);
        Game.game.setLockControls(true);
        Press("Power");
        Assert.False(power.isUsingPower());
        Game.game.setLockControls(false);
        Press("Power");
        // Power stays on through 245 frames and is off 5 frames later; a tap 71 frames after that
        // fails while one 4 frames later works, since the first tap takes 2 frames and 2 more
        // pass.
        Host.Frames(245);
        Assert.True(power.isUsingPower());
        Host.Frames(5);
        Assert.False(power.isUsingPower());
        Host.Frames(71);
        Press("Power");
        Assert.False(power.isUsingPower());
        Host.Frames(2);
        Press("Power");
        Assert.True(power.isUsingPower());
    }

    [Fact]
    public void PowerBlockWaitsWhileABodyIsInside()
    {
        PowerBlock inverted = null;
        Rigidbody2D body = null;
        Play(() =>
        {
            Powered();
            inverted = Level.Block("Inverted", new Vector2(8, 3), Vector2.one).AddComponent<PowerBlock>();
            inverted.invert = true;
            body = Level.Block("Box", new Vector2(5, 3), Vector2.one).AddComponent<Rigidbody2D>();
            body.gravityScale = 0;
        });
        // While the dynamic body sits inside it the block stays passable with power on; made
        // kinematic, the body no longer holds it, and one frame later the block is solid.
        Press("Power");
        Assert.True(Passable(block) && Passable(inverted));
        body.isKinematic = true;
        Host.Frame();
        Assert.False(Passable(block));
        body.isKinematic = false;
        // The inverted block stays passable with power off while the body is inside it at (8, 3),
        // and turns solid one frame after the body moves up to (8, 6).
        body.position = new Vector2(8, 3);
        Press("Power");
        Assert.True(Passable(block) && Passable(inverted));
        body.position = new Vector2(8, 6);
        Host.Frame();
        Assert.False(Passable(inverted));
    }
}
