/*
 * Keeps the state of one time-attack run: the mode and protagonist are set together, and a boss
 * counter and accumulated time grow until ClearTA resets everything to none or zero.
 */
using UnityEngine;


public class TAInfo : Singleton<TAInfo>
{
    public ETimeAttackMode TAMode { get; private set; }
    public EProtagnist TAProtag { get; private set; }

    public int TaBossNum { get; private set; }
    public float TaTime { get; private set; }

    public void SetTAMode(ETimeAttackMode mode,EProtagnist protag)
    {
        TAMode = mode;
        TAProtag = protag;
    }

    public void ClearTA()
    {
        TAMode = ETimeAttackMode.None;
        TAProtag = EProtagnist.None;
        TaBossNum = 0;
        TaTime = 0;
    }

    /// <summary>
    /// Adds num, one by default, so three plain calls after ClearTA give 3.
    /// </summary>
    public void IncreaseTABoss(int num = 1)
    {
        TaBossNum += num;
    }

    public void UpdateTATime(float deltaTime)
    {
        TaTime += deltaTime;
    }
}
