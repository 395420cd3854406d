using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a clean host, and scene 0 built by the test and loaded.
/// </summary>
public abstract class Scenes
{
    protected Scenes() => Host.Clear();

    /// <summary>Registers build as scene 0, loads it and runs the frames.</summary>
    protected static void Play(Action build, int frames = 1)
    {
        Host.AddScene(build);
        SceneManager.LoadScene(0);
        Host.Frames(frames);
    }

    protected static T Add<T>(string name, Vector2 at) where T : Component
    {
        GameObject g = new GameObject(name);
        g.transform.position = at;
        return g.AddComponent<T>();
    }
}
