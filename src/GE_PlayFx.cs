/*
 * Plays a sprite effect by name, or a regular effect by id, at Position and tags it with
 * UniqueCode, so a GE_StopFx with the same code and kind can stop it. Preload prepares the same
 * asset ahead of time, and Active finishes right after starting playback.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class GE_PlayFx : GameEvent
{
    public bool IsSpriteFx = false;
    public string SpriteFxName = string.Empty;
    public int FxId = 0;
    public Vector3 Position;
    public bool IsToRight = false;
    public int UniqueCode = -1;

    public GE_PlayFx()
    {
        // Each new instance draws a random code in [1, 2147000000), which replaces the -1
        // initializer.
        UniqueCode = UnityEngine.Random.Range(1, 2147000000);
    }

    public override void Preload ()
    {
        base.Preload ();

        if(IsSpriteFx)
        {
            Singleton<SpriteFxManager>.Instance.PrepareSpriteFx(SpriteFxName, false, ResCacheType.Persistent);
        }
        else
        {
            Singleton<FXManager>.Instance.PrepareFx(FxId, false, 0);
        }

    }

	public override void Active ()
    {
        base.Active();

        if(IsSpriteFx)
        {
            Singleton<SpriteFxManager>.Instance.PlaySpriteFxWithUniqueCode(SpriteFxName, UniqueCode, Position, null, IsToRight, null);
        }
        else
        {
            // Facing is set by flipping the scale: IsToRight gives an x scale of 1, otherwise -1.
            Singleton<FXManager>.Instance.PlayFxWithUniqueCode(FxId, UniqueCode, Position, new Vector3(IsToRight ? 1 : -1, 1f, 1f));
        }

        OnFinish();
	}
}
