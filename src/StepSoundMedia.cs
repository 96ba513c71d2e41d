/*
 * A walkable surface trigger on the step-media layer, registered with the stage manager under its
 * collider. It plays a random step sound and a random step effect on request. With an empty list,
 * the matching sound or effect is skipped.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class StepSoundMedia : MonoBehaviour
{
    public List<string> SoundClipNames;
    public List<int> FxIds;
    public bool IsMediaFxAtFeetPos = true;
    public Vector2 FxOffset;
    private Collider2D _collider;
    
    private void Awake()
    {
        _collider = GetComponent<Collider2D>();
        _collider.isTrigger = true;
        gameObject.layer = Singleton<ManagerRoot>.Instance.GlobalCfg.StepMediaLayer;
    }

    private void OnEnable()
    {
        Singleton<StageManager>.Instance.RegistStepMedia(_collider, this);
    }

    public void PlayStepSound()
    {
        if(SoundClipNames.Count > 0)
        {
            string name = SoundClipNames.GetRandomElement();
            Singleton<AudioManager>.Instance.PlaySoundClip(name, XUtil.GetBaseAudioABName());
        }
    }

    public void PlayStepFx(Vector2 pos, Vector2 scale)
    {
        if(FxIds.Count > 0)
        {
            int fxId = FxIds.GetRandomElement();
            // The effect position is pos plus FxOffset combined with the given scale, and the same
            // scale is passed to the effect.
            Vector2 offset = XMath.MultiplyVec2(scale, FxOffset);
            Singleton<FXManager>.Instance.PlayFx(fxId, (Vector3)(pos + offset), (Vector3)scale, null, new string[]{name, "play step fx", fxId.ToString()});
        }
    }
}
