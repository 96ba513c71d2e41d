/*
 * Damages the agent chosen by Ability_Targeted: an attack value taken from the owner, the opponent
 * or the current player is scaled by a factor and added to a base, then multiplied by the stack
 * count. Each hit also plays a hit reaction and hit effect and can dispel the target. Invincible
 * or null targets are skipped entirely.
 */
using UnityEngine;

public class CauseDamageAbility : Ability_Targeted
{
    public CauseDamageAbility(AbilityCarrier carrior, AData_CauseDamage data) : base(carrior, data)
    {
    }

    public AData_CauseDamage SrcData
    {
        get
        {
            return (AData_CauseDamage)this._data.Target;
        }
    }

    public int BaseDamage
    {
        get
        {
            return this.SrcData.BaseDamage;
        }
    }

    public float DamageFactor
    {
        get
        {
            return this.SrcData.DamageFactor;
        }
    }

    public CauseDamageAbility.EAttackSource AttackSource
    {
        get
        {
            return this.SrcData.AttackSource;
        }
    }

    public int AttackStrength
    {
        get
        {
            return this.SrcData.AttackStrength;
        }
    }

    public int HitFx
    {
        get
        {
            return this.SrcData.HitFx;
        }
    }

    public bool FollowTarget
    {
        get
        {
            return this.SrcData.FollowTarget;
        }
    }

    public bool WithDispel
    {
        get
        {
            return this.SrcData.WithDispel;
        }
    }

    public bool SpecifyMoveDistance
    {
        get
        {
            return this.SrcData.SpecifyMoveDistance;
        }
    }

    public float MoveDistance
    {
        get
        {
            return this.SrcData.MoveDistance;
        }
    }

    public float DamageAmout { get; private set; }

    protected override void DoTrigger(BaseAgent target = null)
    {
        if (target && !target.IsInvicible)
        {
            float num = 0f;
            switch (this.AttackSource)
            {
                case CauseDamageAbility.EAttackSource.Self:
                    num = Owner.Properties.Attack;
                    break;
                case CauseDamageAbility.EAttackSource.Opponent:
                    // Reads the opponent stored by Ability_Targeted.Trigger, using 0 when there is
                    // none.
                    num = (this.OpponentAgent ? this.OpponentAgent.Target.Properties.Attack : 0f);
                    break;
                case CauseDamageAbility.EAttackSource.Player:
                    num = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.Properties.Attack;
                    break;
            }
            // For example, BaseDamage 10, attack 50 and factor 1.5 give 85. DamageAmout keeps that
            // single-stack value, while TakeDamage gets 170 for a stack of 2.
            this.DamageAmout = this.BaseDamage + num * this.DamageFactor;
            // True when the owner's feet are left of the target's; passed to ActHit.
            bool flag = Owner.FeetPos.x < target.FeetPos.x;
            // Hit power depends on AttackStrength minus the target's Toughness, so strength 5
            // against toughness 3 looks up 2.
            int normalBeatBackTime = XUtil.GetGGC().GetHitPower(this.AttackStrength - target.Properties.Toughness);
            target.ActHit(this.Owner, flag, normalBeatBackTime, this.SpecifyMoveDistance, this.MoveDistance);
            target.TakeDamage(this.Owner, this.DamageAmout * (float)this.StackCount, true, null);
            // FollowTarget attaches the effect to the target; otherwise it plays once at the
            // target's center position and scale.
            if (this.FollowTarget)
            {
                target.PlayAttachedFx(this.HitFx, Vector2.zero, false, null, null, null);
            }
            else
            {
                Singleton<FXManager>.Instance.PlayFx(this.HitFx, target.CenterPos, target.ValidScale, null, new string[0]);
            }
            if (this.WithDispel)
            {
                target.BeDispel(this.Owner, true, null);
            }
        }
    }

    public enum EAttackSource
    {
        Self,
        Opponent,
        Player
    }
}
