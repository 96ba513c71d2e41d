/*
 * Keeps a character's combat stats: an HP capacity, a table of adjustable modifiers keyed by
 * EAdjustPropType, and one resist value per EBuffState. Getters build derived stats from the
 * public base fields and the current values of those modifiers. AddPropAdjust and RemovePropAdjust
 * send each PropAdjust to a resist, to a part of the HP or EP capacity, or to an entry in the
 * modifier table. Update advances HP and recomputes the modifier table while the character is
 * alive. OnDead zeroes HP and notifies the death listeners once, and Revive clears that so the
 * next death notifies again.
 */
using System;
using System.Collections.Generic;

public abstract class CharProperties
{
	/// <summary>
	/// HP starts at 100 of 100, with follow rate and delay taken from the global config. The
	/// getters below index the table directly, so every modifier they read must be registered here.
	/// HP and EP cap and recovery modifiers are not in the table; AddPropAdjust hands them to the
	/// capacity props instead.
	/// </summary>
	public CharProperties()
	{
		Hp = new CapacityProp(ECharPropType.HP, 100.0f, 100.0f,
			Singleton<ManagerRoot>.Instance.GlobalCfg.DefaultHPFollowRate, 
			Singleton<ManagerRoot>.Instance.GlobalCfg.DefaultHPFollowDelay);

		// The additive stats start at 0 and most factors start at 1, so an unmodified character
		// gets Strength 0 and Attack equal to AttackBase.
		_adjustableProps.Add((int)EAdjustPropType.StrengthAdd, new AdjustableProp(0, null));
		_adjustableProps.Add((int)EAdjustPropType.ToughnessAdd, new AdjustableProp(0, null));

		_adjustableProps.Add((int)EAdjustPropType.AttackFactor, new AdjustableProp(1.0f, 0.001f, true));
		_adjustableProps.Add((int)EAdjustPropType.TakeDamageFactor, new AdjustableProp(1.0f, 0, true));
		_adjustableProps.Add((int)EAdjustPropType.LifeStealRate, new AdjustableProp(0, 0));
		_adjustableProps.Add((int)EAdjustPropType.SoulRewardFactor, new AdjustableProp(1, 0));
		_adjustableProps.Add((int)EAdjustPropType.MoveSpeedFactor, new AdjustableProp(1, 0.1f, true));

		_adjustableProps.Add((int)EAdjustPropType.FatalAttackFactor, new AdjustableProp(1, 0.01f));
		_adjustableProps.Add((int)EAdjustPropType.DodgeAttackFactor, new AdjustableProp(1, 0.01f));
		_adjustableProps.Add((int)EAdjustPropType.BlockAttackFactor, new AdjustableProp(1, 0.01f));
		_adjustableProps.Add((int)EAdjustPropType.AirAttackFactor, new AdjustableProp(1, 0.01f));
		_adjustableProps.Add((int)EAdjustPropType.FallAttackFactor, new AdjustableProp(1, 0.01f));
		_adjustableProps.Add((int)EAdjustPropType.TakeHealFactor, new AdjustableProp(1, 0.01f, true));

		_adjustableProps.Add((int)EAdjustPropType.PotionFactor, new AdjustableProp(1, 0));
        _adjustableProps.Add((int)EAdjustPropType.SlaughtAttackFactor, new AdjustableProp(1, 0.01f));
        
        // Dictionary.Add throws on a repeated key, so EBuffState members need distinct values.
        // Each resist starts at 0, so GetStateResistRate finds an entry for every state.
        System.Array values = Enum.GetValues(typeof(EBuffState));
        for (int i = 0; i < values.Length; i++) {
            int stateVal = (int)values.GetValue(i);
            _stateResists.Add(stateVal, new AdjustableProp(0, 0));
        }
    }

    /// <summary>
    /// The base class gives no soul reward; subclasses override this.
    /// </summary>
    public virtual int SoulReward { get { return 0; } }

    #region property and capacity

    /// <summary>
    /// These getters return an AdjustableProp where a float is expected, which relies on
    /// AdjustableProp's implicit conversion to float.
    /// </summary>
    public virtual float StrengthAdd { get { return _adjustableProps[(int)EAdjustPropType.StrengthAdd]; } }
    public virtual float ToughnessAdd { get { return _adjustableProps[(int)EAdjustPropType.ToughnessAdd]; } }

    public virtual float AttackFactor { get { return _adjustableProps[(int)EAdjustPropType.AttackFactor]; } }
    public virtual float TakeDamageFactor { get { return _adjustableProps[(int)EAdjustPropType.TakeDamageFactor]; } }
    public virtual float LifeStealRate { get { return _adjustableProps[(int)EAdjustPropType.LifeStealRate]; } }
    public virtual float SoulRewardFactor { get { return _adjustableProps[(int)EAdjustPropType.SoulRewardFactor]; } }
    public virtual float MoveSpeedFactor { get { return _adjustableProps[(int)EAdjustPropType.MoveSpeedFactor]; } }
    public virtual float FatalAttackFactor { get { return _adjustableProps[(int)EAdjustPropType.FatalAttackFactor]; } }
    public virtual float DodgeAttackFactor { get { return _adjustableProps[(int)EAdjustPropType.DodgeAttackFactor]; } }
    public virtual float BlockAttackFactor { get { return _adjustableProps[(int)EAdjustPropType.BlockAttackFactor]; } }
    public virtual float AirAttackFactor { get { return _adjustableProps[(int)EAdjustPropType.AirAttackFactor]; } }
    public virtual float FallAttackFactor { get { return _adjustableProps[(int)EAdjustPropType.FallAttackFactor]; } }
    public virtual float TakeHealFactor { get { return _adjustableProps[(int)EAdjustPropType.TakeHealFactor]; } }
    public virtual float PotionFactor { get { return _adjustableProps[(int)EAdjustPropType.PotionFactor]; } }
    public virtual float SlaughtAttackFactor { get { return _adjustableProps[(int)EAdjustPropType.SlaughtAttackFactor]; } }
    

    /// <summary>
    /// Example: AttackBase 20 with AttackFactor 1.5 gives 30.
    /// </summary>
    public virtual float Attack {
        get {
            return AttackBase * AttackFactor;
        }
    }

    /// <summary>
    /// Strength has no base field and comes only from StrengthAdd.
    /// </summary>
    public virtual float Strength {
        get {
            return StrengthAdd;
        }
    }

    /// <summary>
    /// Example: ToughnessBase 5 plus ToughnessAdd -8 gives -3, which sends DizzyRecoverSpeed into
    /// its negative branch.
    /// </summary>
    public virtual float Toughness {
        get {
            return ToughnessBase + ToughnessAdd;
        }
    }

    /// <summary>
    /// Recovery speed rises linearly with positive toughness and shrinks toward 0 with negative
    /// toughness, with no jump at 0. With a factor of 0.1: toughness 10 gives 1 + 10 × 0.1 = 2, and
    /// toughness -10 gives 1/(1+1) = 0.5.
    /// </summary>
    public virtual float DizzyRecoverSpeed {
        get
		{
			if (Toughness >= 0)
			{
				return 1 + Toughness * XUtil.GetGGC().DizzyRecoverFactor;
			}

			return 1.0f / (1.0f - Toughness * XUtil.GetGGC().DizzyRecoverFactor);
        }
    }

    /// <summary>
    /// Every character uses the global PlayerMoveSpeed as its base. Example: 6 × a MoveSpeedFactor
    /// of 0.5 gives 3.
    /// </summary>
    public virtual float MoveSpeed {
        get {
            return Singleton<ManagerRoot>.Instance.GlobalCfg.PlayerMoveSpeed * MoveSpeedFactor;
        }
    }

    public CapacityProp Hp { get; private set; }

    /// <summary>
    /// At 0 HP, IsNearDeath and IsDead are both true.
    /// </summary>
    public virtual bool IsNearDeath {
        get {
            return Hp.PropPercent <= Singleton<ManagerRoot>.Instance.GlobalCfg.NearDeathPercent;
        }
    }

    /// <summary>
    /// Negative HP also counts as dead.
    /// </summary>
    public virtual bool IsDead { get { return Hp.PropValue <= 0; } }

    /// <summary>
    /// Always false in the base class. OnWeak raises the weak listeners separately from this flag.
    /// </summary>
    public virtual bool IsWeak { get { return false; } }

    /// <summary>
    /// Null unless a subclass assigns it; HasShield and IsShieldValid guard every use in this
    /// class.
    /// </summary>
    public ShieldProperty Shield { get; protected set; }

    #endregion

    #region shield

    public bool HasShield { get { return Shield != null; } }

    public bool IsShieldValid { get {
            if (HasShield)
            {
                return Shield.IsValid;
            }
            return false;
        } }

    #endregion

    #region base prop and dynamic prop

    /// <summary>
    /// The owner sets these public fields directly; Attack and Toughness read them on every access.
    /// </summary>
    public float AttackBase;
    public float ToughnessBase;
    protected Dictionary<int, AdjustableProp> _adjustableProps = new Dictionary<int, AdjustableProp>();

    protected Dictionary<int, AdjustableProp> _stateResists = new Dictionary<int, AdjustableProp>();

    /// <summary>
    /// Returns null for any type that is not in the table, for example HpCapFactor, which lives on
    /// Hp.
    /// </summary>
    public AdjustableProp GetAdjustableProp(EAdjustPropType adType)
	{
		AdjustableProp prop;
		if (_adjustableProps.TryGetValue((int)adType, out prop))
		{
			return prop;
		}
		return null;
	}

	/// <summary>
	/// Returns 0 when no resist is registered for the state.
	/// </summary>
	public float GetStateResistRate(EBuffState stateType)
	{
		int key = (int)stateType;
		AdjustableProp prop;
		if (_stateResists.TryGetValue(key, out prop))
		{
			return prop.CurrValue;
		}

		return 0.0f;
	}

	#endregion

	#region interfaces

	/// <summary>
	/// A dead character skips the HP update and the modifier recomputation. State resists are not
	/// recomputed here; only RefreshAllAdjustableProps does that.
	/// </summary>
	public virtual void Update()
    {
        if (IsDead) {
            return;
        }

        Hp.Update();

        var enumerator = _adjustableProps.GetEnumerator();
        while (enumerator.MoveNext()) {
            enumerator.Current.Value.UpdateCurrValue();
        }
	}

    /// <summary>
    /// The base class owns only HP. For any other type, these capacity methods return false, null
    /// or the given default, or do nothing.
    /// </summary>
    public virtual bool HasCapacityProp(ECharPropType type)
    {
        return type == ECharPropType.HP;
    }

    public virtual CapacityProp GetCapacityProp(ECharPropType type)
    {
        switch (type)
        {
            case ECharPropType.HP:
                return Hp;
        }
        return null;
    }

    /// <summary>
    /// Example: asking for EP returns defaultValue, which is 1 unless given.
    /// </summary>
    public virtual float GetCapacityPropValue(ECharPropType type, float defaultValue = 1)
    {
        switch (type)
        {
            case ECharPropType.HP:
                return Hp.PropValue;
        }
        return defaultValue;
    }

    /// <summary>
    /// Only HP is affected here; None and EP fall through as no-ops.
    /// </summary>
    public virtual void StopPropRecover(ECharPropType type, bool stop)
    {
        switch (type)
        {
            case ECharPropType.None:
                break;
            case ECharPropType.HP:
                Hp.StopRecover = stop;
                break;
            case ECharPropType.EP:
                break;
            default:
                break;
        }
    }

    public virtual float GetCapacityPropCap(ECharPropType type, float defaultCap = 1)
    {
        switch (type)
        {
            case ECharPropType.HP:
                return Hp.PropCap;
        }
        return defaultCap;
    }

    public virtual void Consume(ECharPropType type, float cost)
    {
        switch (type)
        {
            case ECharPropType.None:
                break;
            case ECharPropType.HP:
                Hp.Consume(cost);
                break;
            case ECharPropType.EP:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The damage is scaled before it reaches Hp and the scaled amount is returned. Example: 50
    /// damage × TakeDamageFactor 0.8 takes 40.
    /// </summary>
    public virtual float TakeDamage(float damage)
    {
        var damageFinal = damage * TakeDamageFactor;
		Hp.Consume(damageFinal);
        return damageFinal;
    }

    /// <summary>
    /// Returns the computed amount, not the change that Hp actually shows after it applies its own
    /// rules.
    /// </summary>
    public virtual float TakeHeal(float amount)
    {
        var healFinal = amount * TakeHealFactor;
		Hp.PropValue += healFinal;
        return healFinal;
    }

    /// <summary>
    /// Example: 0.25 of a 200 cap × TakeHealFactor 1 adds 50.
    /// </summary>
    public virtual float TakeHealByPercent(float percent)
    {
        var healFinal = percent * Hp.PropCap * TakeHealFactor;
		Hp.PropValue += healFinal;
		return healFinal;
    }

    /// <summary>
    /// Neither TakeHealFactor nor TakeDamageFactor applies here; the raw amount goes straight to
    /// Hp.
    /// </summary>
    public virtual void ChangeHp(float amount)
    {
        Hp.PropValue += amount;
    }

    public virtual float ChangeHpByPercent(float percent)
    {
        return Hp.AdjustByPercent(percent);
    }

    public virtual void SetHp(float amount)
    {
        Hp.PropValue = amount;
    }
	
    public virtual bool TakeDispel(bool ignoreWeakAnim = false)
    {
        return false;
    }

    /// <summary>
    /// Resist changes take priority over AdjustType. A resist adjustment for a state with no entry
    /// is dropped.
    /// </summary>
    public virtual void AddPropAdjust(PropAdjust pa)
	{
        if (pa.IsChangingResist) {
            AdjustableProp resProp;
            if (_stateResists.TryGetValue((int)pa.StateResistType, out resProp)) {
                resProp.AddAdjust(pa);
            }
        } else {
            switch (pa.AdjustType) {
            case EAdjustPropType.HpCapFactor:
                // The HP percentage is saved before the cap changes and restored after. Example:
                // 60/100 (0.6) with the cap raised to 150 becomes 90/150.
                var hpP = Hp.PropPercent;
                Hp.PropCapFactor.AddAdjust(pa);
                Hp.PropPercent = hpP;
                break;
            case EAdjustPropType.HpCapAdd:
                var hpC = Hp.PropPercent;
                Hp.PropCapAdd.AddAdjust(pa);
                Hp.PropPercent = hpC;
                break;
            case EAdjustPropType.HpRecoveryAdd:
                Hp.Recovery.AddAdjust(pa);
                break;
            case EAdjustPropType.EpCapFactor:
                // EP adjustments only apply when a subclass's GetCapacityProp returns an EP prop.
                // The base class returns null, so they are skipped.
                var epF = GetCapacityProp(ECharPropType.EP);
                if (epF != null) {
                    var oldValue = epF.PropPercent;
                    epF.PropCapFactor.AddAdjust(pa);
                    epF.PropPercent = oldValue;
                }
                break;
            case EAdjustPropType.EpCapAdd:
                var epC = GetCapacityProp(ECharPropType.EP);
                if (epC != null) {
                    var oldPer = epC.PropPercent;
                    epC.PropCapAdd.AddAdjust(pa);
                    epC.PropPercent = oldPer;
                }
                break;
            case EAdjustPropType.EpRecoveryAdd:
                var epR = GetCapacityProp(ECharPropType.EP);
                if (epR != null) {
                    epR.Recovery.AddAdjust(pa);
                }
                break;
            default:
                // Types that are neither capacity modifiers nor in the table are ignored without
                // notice.
                var rProp = GetAdjustableProp(pa.AdjustType);
                if (rProp != null) {
                    rProp.AddAdjust(pa);
                }
                break;
            }
        }
	}

    /// <summary>
    /// Unlike AddPropAdjust, removing a cap modifier does not save and restore the percentage, so
    /// current HP or EP keeps whatever value the capacity prop leaves.
    /// </summary>
    public virtual void RemovePropAdjust(PropAdjust pa)
	{
        if (pa.IsChangingResist) {
            AdjustableProp resProp;
            if (_stateResists.TryGetValue((int)pa.StateResistType, out resProp)) {
                resProp.RemoveAdjust(pa);
            }
        } else {
            switch (pa.AdjustType) {
            case EAdjustPropType.HpCapAdd:
                Hp.PropCapAdd.RemoveAdjust(pa);
                break;
            case EAdjustPropType.HpCapFactor:
                Hp.PropCapFactor.RemoveAdjust(pa);
                break;
            case EAdjustPropType.EpCapAdd:
                var epC = GetCapacityProp(ECharPropType.EP);
                if (epC != null) {
                    epC.PropCapAdd.RemoveAdjust(pa);
                }
                break;
            case EAdjustPropType.EpCapFactor:
                var epF = GetCapacityProp(ECharPropType.EP);
                if (epF != null) {
                    epF.PropCapFactor.RemoveAdjust(pa);
                }
                break;
            case EAdjustPropType.HpRecoveryAdd:
                Hp.Recovery.RemoveAdjust(pa);
                break;
            case EAdjustPropType.EpRecoveryAdd:
                var epR = GetCapacityProp(ECharPropType.EP);
                if (epR != null) {
                    epR.Recovery.RemoveAdjust(pa);
                }
                break;
            default:
                var rProp = GetAdjustableProp(pa.AdjustType);
                if (rProp != null) {
                    rProp.RemoveAdjust(pa);
                }
                break;
            }
        }
	}

    /// <summary>
    /// Recomputes both tables at once, including the state resists that Update never touches. Call
    /// it to see new adjustments before the next Update.
    /// </summary>
    public virtual void RefreshAllAdjustableProps()
    {
        foreach (var pair in _adjustableProps) {
            pair.Value.UpdateCurrValue();
        }
        foreach (var pair in _stateResists) {
            pair.Value.UpdateCurrValue();
        }
    }

    /// <summary>
    /// These listeners are attached only to Hp; EP changes are not reported through them.
    /// </summary>
    public virtual void AddPropChangeListoner(Action<ECharPropType, ECharPropPart, float> listoner)
    {
        Hp.AddPropChangeListoner(listoner);
    }

    public virtual void RemovePropChangeListoner(Action<ECharPropType, ECharPropPart, float> listoner)
    {
        Hp.RemovePropChangeListoner(listoner);
    }

    public virtual void AddDeadListoner(Action listoner)
	{
        // Removing before adding keeps a delegate registered at most once, even if Add is called
        // repeatedly.
        _onDead -= listoner;
        _onDead += listoner;
    }

    public virtual void RemoveDeadListoner(Action listoner)
	{
        _onDead -= listoner;
    }

    public virtual void AddWeakListoner(Action<bool> listoner)
	{
        _onWeak -= listoner;
        _onWeak += listoner;
    }

    public virtual void RemoveWeakListoner(Action<bool> listoner)
	{
        _onWeak -= listoner;
    }

    /// <summary>
    /// With no shield this does nothing, and the listener is not attached when a shield is assigned
    /// later.
    /// </summary>
    public virtual void AddShieldValueListoner(Action<int, int> listoner)
	{
        if (HasShield) {
            Shield.AddValueChangeListoner(listoner);
        }
    }

    public virtual void RemoveShieldValueListoner(Action<int, int> listoner)
	{
        if (HasShield) {
            Shield.RemoveValueChangeListoenr(listoner);
        }
    }

    public virtual void GetKilled()
    {
        OnDead();
    }

    public virtual void OnDead()
    {
        // HP is zeroed on every call, but the listeners fire only once per life. The flag is set
        // only when listeners exist, so a death with no listeners does not use up the
        // notification.
        Hp.SetZeroImmediately();

        if (_onDead != null && !_deadEventTriggered) {
            _deadEventTriggered = true;
            _onDead();
        }
    }

    public void OnWeak(bool isWeak)
    {
        if (_onWeak != null) {
            _onWeak(isWeak);
        }
    }

    /// <summary>
    /// Clearing the flag lets the next OnDead notify the listeners again.
    /// </summary>
    public void Revive()
    {
        _deadEventTriggered = false;
        Hp.AdjustByPercent(1.0f);
    }
    #endregion

    bool _deadEventTriggered = false;
    Action _onDead;
    Action<bool> _onWeak;
}
