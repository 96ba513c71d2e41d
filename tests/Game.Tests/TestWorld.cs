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

    /// <summary>Adds the game scene's camera, which the scene would hold (engine scenes have no content here).</summary>
    public static void AddSceneCamera()
    {
        new GameObject("Main Camera").AddComponent<Camera>().gameObject.AddComponent<CameraController2D>();
    }

    /// <summary>Boots to the title with slot 0 saved at the page and port (after prepare's changes), adds the scene camera
    /// and continues the slot from the title menu until the stage is ready.</summary>
    public static void ContinueSavedGame(int pageId, int portId, Action<SaveDataManager> prepare = null)
    {
        BootTests.BootToTitle();
        AddSceneCamera();
        SaveDataManager save = Singleton<SaveDataManager>.Instance;
        save.ReadAllSaveFiles();
        save.PlayWithSaveSlot_New(0, EProtagnist.LuYunChuan);
        prepare?.Invoke(save);
        save.CurrProtagData.PageId = pageId;
        save.CurrProtagData.PortId = portId;
        save.SaveCurrentData();
        // The title offers Continue once it has seen the save: into the slot list and back, then Continue on slot 0.
        PressTo(KeyCode.Return, EMenuType.SelectSaveFileMenu);
        PressTo(KeyCode.Escape, EMenuType.TitleMenu);
        PressTo(KeyCode.Return, EMenuType.SelectSaveFileMenu);
        Press(KeyCode.Return);
        RunUntil(() => Singleton<StageManager>.Instance.IsReady);
    }

    /// <summary>Presses a key and waits a frame after the menu shows.</summary>
    public static void PressTo(KeyCode key, EMenuType menu)
    {
        Press(key);
        RunUntil(() => Singleton<UIManager>.Instance.IsShowingUI(menu));
        Engine.Step();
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
