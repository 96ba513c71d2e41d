/*
 * Holds the player character's stats and adds an EP capacity next to the inherited Hp. Generic
 * capacity requests are routed to one of the two. Hp reaching zero calls OnDead directly, with no
 * weak stage. Update ticks the base stats and then EP, and RereshPropertiesToLevel rebuilds Hp, EP
 * and attack from growth formulas for a given level.
 */
using System;

public class PlayerProperties : CharProperties
{
    public PlayerProperties(ProtagonistConfigure config, ProtagRuntimeData data)
    {
        ConfigData = config;
        Hp.AddBecomingZeroListoner(this.OnDead);
        // EP is built from the global default follow and recovery settings. Its cap base is
        // assigned in RereshPropertiesToLevel.
        Ep = new CapacityProp(ECharPropType.EP, 1f, 1f, XUtil.GetGGC().DefaultEPFollowRate,
            XUtil.GetGGC().DefaultEPFollowDelay, XUtil.GetGGC().DefaultEPRecovery, XUtil.GetGGC().DefaultEPRecoverDelay);
    }

    public ProtagonistConfigure ConfigData { get; private set; }
    public CapacityProp Ep { get; private set; }

    /// <summary>
    /// 等级
    /// </summary>
    public int CharLevel
    {
        // The level is read from the current save on every access rather than stored here.
        get { return Singleton<SaveDataManager>.Instance.CurrProtagData.Level; }
    }

    /// <summary>
    /// 每帧更新角色属性
    /// </summary>
    public override void Update()
    {
        base.Update();
        Ep.Update();
    }
	
    public override bool HasCapacityProp(ECharPropType type)
    {
        // Only HP and EP are backed by capacities. GetCapacityProp returns null for any other
        // type, and the value and cap getters return the supplied default.
        return type == ECharPropType.HP
            || type == ECharPropType.EP;
    }

    //血量和体量分离为物理属性
    public override CapacityProp GetCapacityProp(ECharPropType type)
    {
        switch (type)
        {
            case ECharPropType.HP:
                return this.Hp;
            case ECharPropType.EP:
                return this.Ep;
            case ECharPropType.None:
            default:
                return null;
        }
    }

    public override float GetCapacityPropValue(ECharPropType type, float defaultValue = 1)
    {
        switch (type)
        {
            case ECharPropType.HP:
                return this.Hp.PropValue;
            case ECharPropType.EP:
                return this.Ep.PropValue;
            case ECharPropType.None:
            default:
                return defaultValue;
        }
    }

    public override void StopPropRecover(ECharPropType type, bool stop)
    {
        switch (type)
        {
            case ECharPropType.None:
                break;
            case ECharPropType.HP:
                // Recovery of the chosen capacity is paused or resumed; None and other types are
                // ignored.
                this.Hp.StopRecover = stop;
                break;
            case ECharPropType.EP:
                this.Ep.StopRecover = stop;
                break;
            default:
                break;
        }
    }

    public override float GetCapacityPropCap(ECharPropType type, float defaultCap = 1)
    {
        switch (type)
        {
            case ECharPropType.HP:
                return this.Hp.PropCap;
            case ECharPropType.EP:
                return this.Ep.PropCap;
            case ECharPropType.None:
            default:
                return defaultCap;
        }
    }

    public override void Consume(ECharPropType type, float cost)
    {
        switch (type)
        {
            case ECharPropType.None:
                break;
            case ECharPropType.HP:
                this.Hp.Consume(cost);
                break;
            case ECharPropType.EP:
                //游戏难度为简单时，技能消耗体力减少为原来的25%
                if (Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.Difficulty == XEnum.DifficultyBalanceLevelConfig.Level_Easy)
                {
                    // On easy difficulty EP costs a quarter, so a cost of 20 drains 5. HP costs
                    // are never reduced.
                    cost *= 0.25f;
                }
                this.Ep.Consume(cost);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 重置unit的属性到某一个等级的属性值，将不取消此等级引起的一切属性修改赋值操作
    /// 不会改变经验等级等数据
    /// </summary>
    public void RereshPropertiesToLevel(int level)
    {
        //重置生命为角色某等级的生命
        Hp.PropCapBase = XUtil.CalculateGrowedValue(level, ConfigData.Hp, ConfigData.HpLinear, ConfigData.HpPower);
        // The cap base is set before refilling, so the value fills to the new level's cap, not the
        // old one.
        Hp.PropValue = Hp.PropCap;

        //重置能量值为角色某等级的能量值
        Ep.PropCapBase = XUtil.CalculateEP(level);
        Ep.PropValue = Ep.PropCap;

        //重置攻击力为角色某等级的攻击力
        AttackBase = XUtil.CalculateGrowedValue(level, ConfigData.Attack, ConfigData.AtkLinear, ConfigData.AtkPower);
    }

    public override void AddPropAdjust(PropAdjust pa)
    {
        base.AddPropAdjust(pa);
    }

    public override void RemovePropAdjust(PropAdjust pa)
    {
        base.RemovePropAdjust(pa);
    }

    /// <summary>
    /// 角色所有属性变动
    /// </summary>
    public override void AddPropChangeListoner(Action<ECharPropType, ECharPropPart, float> listoner)
    {
        // One listener is attached to both Hp and EP, so it receives changes from either. The type
        // argument tells them apart.
        this.Hp.AddPropChangeListoner(listoner);
        this.Ep.AddPropChangeListoner(listoner);
    }

    public override void RemovePropChangeListoner(Action<ECharPropType, ECharPropPart, float> listoner)
    {
        this.Hp.RemovePropChangeListoner(listoner);
        this.Ep.RemovePropChangeListoner(listoner);
    }
}
