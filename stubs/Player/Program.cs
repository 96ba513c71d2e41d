// The start: does the Unity player's part and no more. It makes the boot scene's one object, a GameObject
// with GameInitialize, and runs the engine stand-in's frame loop until Application.Quit or a frame cap.
using System;
using UnityEngine;

/// <summary>Entry point of the start program.</summary>
public static class Program
{
    /// <summary>Frame cap when nothing quits: ten minutes of game time at 60 frames a second.</summary>
    private const int MaxFrames = 36000;

    public static int Main(string[] args)
    {
        int maxFrames = args.Length > 0 && int.TryParse(args[0], out int n) ? n : MaxFrames;
        GameObject boot = new GameObject("GameInitialize");
        boot.AddComponent<GameInitialize>();
        int frames = Engine.Run(maxFrames);
        Console.WriteLine(Engine.QuitRequested
            ? "Player: Application.Quit after " + frames + " frame(s)."
            : "Player: frame cap of " + frames + " frame(s) reached.");
        return 0;
    }
}
