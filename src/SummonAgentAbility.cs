/*
 * Ability that summons a monster near the owner on the owner's side. It can inherit the owner's HP
 * and facing and carries the spawn trigger id of the owner's AI controller. When RecycleMaster is
 * set, the battle manager records a relation between that controller and the new agent.
 */
using UnityEngine;

public class SummonAgentAbility : Ability
{
	public SummonAgentAbility(AbilityCarrier carrior, AbilityData data) : base(carrior, data)
	{
	}

	public AData_SummonAgent SrcData { get { return (AData_SummonAgent)_data.Target; } }

	public int MonsterId { get { return SrcData.MonsterId; } }

    public int SummonId { get { return SrcData.SummonId; } }

	public bool HasLifeLimit { get { return SrcData.HasLifeLimit; } }

	public float LifeLimit { get { return SrcData.LifeLimit; } }

	public Vector2 SummonOffset { get { return SrcData.SummonOffset; } }

	public Vector2 SummonOffsetRandom { get { return SrcData.SummonOffsetRandom; } }

	public int FxOnDisapear { get { return SrcData.FxOnDisapear; } }

	public Vector2 OffsetOfDisapearFx { get { return SrcData.OffsetOfDisapearFx; } }

	public bool InheritFaceDiretion { get { return SrcData.InheritFaceDirection; } }

    public EAIHatePriority AIHatePriority { get { return SrcData.AIHatePriority; } }

    public bool InheritHP { get { return SrcData.InheritHP; } }

    public bool RecycleMaster { get { return SrcData.RecycleMaster; } }

	protected override void DoTrigger(BaseAgent target = null)
	{
		// The x offset is mirrored by the owner's facing before the point and SummonOffsetRandom
		// go to XMath.RandomVector2.
		Vector2 pos = Owner.FeetPos + new Vector2(SummonOffset.x * (Owner.IsFacingRight ? 1 : -1), SummonOffset.y);
		pos = XMath.RandomVector2(pos, SummonOffsetRandom);

        // hp stays null unless InheritHP is set, in which case the owner's current HP value is
        // passed.
        float? hp = null;
        if(InheritHP)
        {
            hp = Owner.Properties.Hp.PropValue;
        }

        // Only AI-controlled owners yield a master; otherwise the trigger id is -1 and no summon
        // relation is recorded.
        AIController master = Owner.CurrentController.Target as AIController;
        int triggerId = master != null ? master.SpawnTriggerId : -1;
		// The facing passed is the owner's facing with InheritFaceDiretion, and the opposite
		// without it.
		var newAgent = Singleton<BattleManager2D>.Instance.SummonAgent(MonsterId, SummonId, triggerId, Owner.SideCode, pos, HasLifeLimit, LifeLimit, FxOnDisapear,
		                                          OffsetOfDisapearFx, InheritFaceDiretion ? Owner.IsFacingRight : !Owner.IsFacingRight, AIHatePriority, hp);

        if (RecycleMaster && master != null && newAgent != null)
        {
            Singleton<BattleManager2D>.Instance.AddSummonRelation(master, newAgent);
        }
		
	}
}
