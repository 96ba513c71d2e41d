/*
 * Counts a summoned unit's lifetime and ends it when the time reaches LifeLimit or when
 * BattleManager2D reports a finish for its SummonId. Ending disables the component, hands the
 * GameObject to BattleManager2D and plays FxOnDisapear at the position plus OffsetOfDisapearFx.
 */
using UnityEngine;

[RequireComponent(typeof(MobAgent))]
public class SummonUnit : MonoBehaviour
{
    public int SummonId;

    public Vector3 OffsetOfDisapearFx;
    public float LifeLimit = 30.0f;
    public bool HasLifeLimit  = true;

    public int FxOnDisapear = -1;

    public float LifeTimer { get; private set; }

    public bool HasReachLifeLimit { get { return HasLifeLimit && LifeTimer >= LifeLimit; } }

    private void OnEnable()
    {
        // The finish listener is held only while enabled; since FinishSummon disables the
        // component, OnDisable removes it again.
        Singleton<BattleManager2D>.Instance.AddFinishSummonListoner(OnFinishSummon);
    }

    private void OnDisable()
    {
        Singleton<BattleManager2D>.Instance.RemoveFinishSummonListoner(OnFinishSummon);
    }

    private void OnFinishSummon(int summonId)
    {
        // Every enabled unit with this id finishes, including all units left at the default id 0.
        if (SummonId == summonId)
        {
            FinishSummon();
        }
    }

    void Update ()
    {
        // Counts even when HasLifeLimit is false.
        LifeTimer += Time.deltaTime;

        if (HasReachLifeLimit)
        {
            FinishSummon();
        }
    }

    public void Init(int summonId = 0, float lifeLimit = 30.0f, bool hasLifeLimit = true, int fxOnDisapear = -1, Vector3 offsetOfDisapearFx = default(Vector3))
    {
        SummonId = summonId;
        // Init restarts the timer but does not re-enable a component that FinishSummon turned off.
        LifeTimer = 0.0f;
        HasLifeLimit = hasLifeLimit;
        LifeLimit = lifeLimit;

        FxOnDisapear = fxOnDisapear;
        OffsetOfDisapearFx = offsetOfDisapearFx;
    }

    private void FinishSummon()
    {
        // Finishes once: a unit kept on death stays active, so it must not finish every frame.
        enabled = false;
        Singleton<BattleManager2D>.Instance.OnSummonAgentReachLifeLimit(gameObject);
        Singleton<FXManager>.Instance.PlayFx(FxOnDisapear, transform.position + OffsetOfDisapearFx);
    }
}
