/*
 * Stops the sprite or regular effect whose unique code matches, as set by a GE_PlayFx with the
 * same IsSpriteFx, and finishes at once.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GE_StopFx : GameEvent
{
    public bool IsSpriteFx = false;
    public int UniqueCode = -1;

	public override void Active ()
    {
        base.Active();

        if(IsSpriteFx)
        {
            Singleton<SpriteFxManager>.Instance.StopSpriteFxByUniqueCode(UniqueCode);
        }
        else
        {
            Singleton<FXManager>.Instance.StopFxByUniqueCode(UniqueCode);
        }
        
        OnFinish();
	}
}
