using UnityEngine;
using Xunit;

public class StartTests : Scenes
{
    [Fact]
    public void LevelStartsAtTheLowestPlace()
    {
        Time.timeScale = 0.5f;
        Play(Level.Build);
        Assert.Equal(1, Time.timeScale);
        Assert.Same(Game.player, GameObject.Find("Player").GetComponent<Player>());
        Assert.Equal(0, Game.player.transform.position.x, 2);
        Assert.Equal(Game.player.transform.position.x, Game.camera.transform.position.x, 1);
    }
}
