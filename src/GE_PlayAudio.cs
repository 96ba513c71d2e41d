/*
 * Plays a sound clip from the named asset bundle, or from the current chapter's audio bundle if
 * that name is blank, then finishes at once.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class GE_PlayAudio : GameEvent
{
    public string AudioName = string.Empty;
    public string AssetBundleName = string.Empty;
    public bool Loop = false;
    public bool DefinePlayingId = false;
    public int PlayingId;

    public GE_PlayAudio()
    {
        // Random id in [1, 2147000000), passed to the audio manager only when DefinePlayingId is
        // set; GE_StopAudio stops a clip by this kind of id.
        PlayingId = UnityEngine.Random.Range(1, 2147000000);
    }

    public override void Active()
    {
        base.Active();

        // Because the name is trimmed first, a name made only of spaces falls back to the chapter
        // bundle.
        AssetBundleName = AssetBundleName.Trim();

        Singleton<AudioManager>.Instance.PlaySoundClip(AudioName,
            AssetBundleName.Length > 0 ? AssetBundleName : XUtil.GetAudioABNameByCurrentChapter(),
            Loop, DefinePlayingId ? (int?)PlayingId : null);

        OnFinish();
    }

}
