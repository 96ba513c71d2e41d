/*
 * Stops the audio clip with the given playing id, as set on a GE_PlayAudio, and finishes.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GE_StopAudio : GameEvent
{
    public int PlayingId;

	public override void Active ()
    {
        base.Active();
        Singleton<AudioManager>.Instance.StopAudioClip(PlayingId);
        OnFinish();
	}
}
