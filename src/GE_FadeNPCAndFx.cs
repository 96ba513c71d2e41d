/*
 * Starts alpha fades on four kinds of targets and finishes in the same call. Named NPCs fade
 * through their SpineColorToShader, named objects through FxColorToShader, and effect ids through
 * whatever GetFxColorControl returns from SpriteFxManager or FXManager. The fading itself happens
 * later in each component's Update; this event only passes the target alpha and duration. The Add
 * and Remove helpers edit the lists, appending empty names or zero ids.
 */
using System.Collections.Generic;

public class GE_FadeNPCAndFx : GameEvent
{
    public List<string> NPCNames = new List<string>();
    public List<string> FxNames = new List<string>();
    public List<int> SpriteFxIds = new List<int>();
    public List<int> FxIds = new List<int>();

    public float FadeAlpha = 1f;
    public float FadeTime = 1f;

    public override void Active()
    {
        base.Active();
        foreach (var item in NPCNames)
        {
            var npcObject = Singleton<StageManager>.Instance.GetNPCGameObject(item, "NPC");
            // An NPC found without a SpineColorToShader is skipped silently; only a missing object
            // is logged.
            if (npcObject)
            {
                var spineFx = npcObject.GetComponent<SpineColorToShader>();
                if (spineFx)
                {
                    spineFx.SetFadeAlpha(FadeAlpha, FadeTime);
                }
            }
            else
            {
                UnityEngine.Debug.LogError("GE_FadeNPCAndFx ERROR: npc not found!: " + item);
            }
        }

        foreach (var item in FxNames)
        {
            // Effect objects are looked up by name in the NPC group too.
            var npcObject = Singleton<StageManager>.Instance.GetNPCGameObject(item, "NPC");
            if (npcObject)
            {
                var fxColor = npcObject.GetComponent<FxColorToShader>();
                if (fxColor)
                {
                    fxColor.SetFadeAlpha(FadeAlpha, FadeTime);
                }
            }
            else
            {
                UnityEngine.Debug.LogError("GE_FadeNPCAndFx ERROR: npc not found!: " + item);
            }
        }

        foreach (var item in SpriteFxIds)
        {
            // Ids of zero or below are skipped, including the 0 that AddSpriteFx inserts.
            if (item > 0)
            {
                var fxColor = Singleton<SpriteFxManager>.Instance.GetFxColorControl(item);
                if (fxColor)
                {
                    fxColor.SetFadeAlpha(FadeAlpha, FadeTime);
                }
            }
        }

        foreach (var item in FxIds)
        {
            if (item > 0)
            {
                var fxColor = Singleton<FXManager>.Instance.GetFxColorControl(item);
                if (fxColor)
                {
                    fxColor.SetFadeAlpha(FadeAlpha, FadeTime);
                }
            }
        }

        // Fades are only started here, so the event ends before they complete.
        OnFinish();
    }

    public void AddNPC()
    {
        NPCNames.Add(string.Empty);
    }

    public void RemoveNPC(int index)
    {
        // Out-of-range indexes are ignored rather than throwing.
        if (index < 0 || index >= NPCNames.Count) return;
        NPCNames.RemoveAt(index);
    }

    public void AddFxName()
    {
        FxNames.Add(string.Empty);
    }

    public void RemoveFxName(int index)
    {
        if (index < 0 || index >= FxNames.Count) return;
        FxNames.RemoveAt(index);
    }

    public void AddSpriteFx()
    {
        SpriteFxIds.Add(0);
    }

    public void RemoveSpriteFx(int index)
    {
        if (index < 0 || index >= SpriteFxIds.Count) return;
        SpriteFxIds.RemoveAt(index);
    }

    public void AddFx()
    {
        FxIds.Add(0);
    }

    public void RemoveFx(int index)
    {
        if (index < 0 || index >= FxIds.Count) return;
        FxIds.RemoveAt(index);
    }
}
