/*
 * Times a summoned object's stay in play. OnSummon zeroes LifeTime, sets the duration and plays
 * the summon effect at the object's position. Update adds each frame's time, and IsOutOfLife turns
 * true once the duration is reached. EndLife expires it at once. Before any OnSummon the duration
 * is 0, so IsOutOfLife already reads true.
 */
using UnityEngine;

/// <summary>
/// 召唤物组件
/// </summary>
public class SummonObject : MonoBehaviour
{
    public int SummonFxId = -1;
    public int FinishFxId = -1;

    //参战计数
    public float LifeTime { get; private set; }
    public float LifeDuration { get; private set; }

    /// <summary>
    /// 是否参战时间超时
    /// </summary>
    public bool IsOutOfLife
    {
        get
        {
            return LifeTime >= LifeDuration;
        }
    }

    private void Update()
    {
        //计量参战时间
        LifeTime += Time.deltaTime;
    }

    public void PlayFinishFx()
    {
        Singleton<FXManager>.Instance.PlayFx(FinishFxId, gameObject.transform.position);
    }

    public void OnSummon(float summonDuration)
    {
        LifeTime = 0f;
        LifeDuration = summonDuration;
        Singleton<FXManager>.Instance.PlayFx(SummonFxId, gameObject.transform.position);
    }

    public void EndLife()
    {
        LifeTime = LifeDuration;
    }
}
