/*
 * Starts the background music named by BGMName and finishes in the same call.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GE_PlayBGM : GameEvent
{
    public string BGMName = string.Empty;

	public override void Active ()
    {
        base.Active();
	
        Singleton<AudioManager>.Instance.PlayBGM(BGMName);
        OnFinish();
	}
}
