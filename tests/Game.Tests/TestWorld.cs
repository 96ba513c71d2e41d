using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>Puts the engine stand-in and the game's static singletons back to a fresh start for each test.</summary>
public static class TestWorld
{
    /// <summary>Empties the engine, forgets every singleton instance and points persistentDataPath at a new temp folder.</summary>
    public static string Reset()
    {
        Engine.Reset();
        foreach (Type type in typeof(GameInitialize).Assembly.GetTypes())
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.IsGenericType && !t.ContainsGenericParameters && t.Name.Contains("Singleton"))
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                    {
                        if (f.FieldType == t.GetGenericArguments()[0] && !f.IsInitOnly)
                        {
                            f.SetValue(null, null);
                        }
                    }
                }
            }
        }
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
        return dir;
    }

    /// <summary>Presses a key for one frame and lets it go on the next.</summary>
    public static void Press(KeyCode key)
    {
        Input.SetKeyInternal(key, true);
        Engine.Step();
        Input.SetKeyInternal(key, false);
        Engine.Step();
    }

    /// <summary>Steps frames until the condition holds; fails after maxFrames.</summary>
    public static int RunUntil(Func<bool> condition, int maxFrames = 600)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (condition())
            {
                return i;
            }
            Engine.Step();
        }
        throw new Exception("condition not met after " + maxFrames + " frames");
    }
}
