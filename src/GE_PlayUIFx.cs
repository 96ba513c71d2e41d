/*
 * Prepares a UI effect in Preload, then plays it with UniqueCode at the Offsex offset and finishes
 * at once. The constructor gives each instance a random code in [1, 2147000000).
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class GE_PlayUIFx : GameEvent
{
    public int FxId = 0;
    public Vector2 Offsex = Vector2.zero;
    public int UniqueCode = -1;

    public GE_PlayUIFx()
    {
        UniqueCode = UnityEngine.Random.Range(1, 2147000000);
    }

    public override void Preload()
    {
        base.Preload();

        Singleton<FXManager>.Instance.PrepareFx(FxId, false, 0);
    }

	public override void Active ()
    {
        base.Active();
                
        Singleton<FXManager>.Instance.PlayFxWithUniqueCode_UI(FxId, UniqueCode, Offsex);
        OnFinish();
	}
}
