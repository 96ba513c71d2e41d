using UnityEngine;
using Xunit;

/// <summary>The start: GameInitialize runs up to the Steam ownership check, which refuses, and the game quits.</summary>
public class StartTests
{
    [Fact]
    public void BootEndsAtTheLicenceCheckWithQuit()
    {
        TestWorld.Reset();
        GameObject boot = new GameObject("GameInitialize");
        boot.AddComponent<GameInitialize>();

        int frames = Engine.Run(600);

        Assert.True(Engine.QuitRequested);
        Assert.Equal(1, frames);
        Assert.True(SteamManager.Initialized);
        Assert.False(Singleton<PlatformManager>.Instance.IsInited);
        Assert.False(Singleton<GameInfo>.Instance.GameStarted);
    }
}
