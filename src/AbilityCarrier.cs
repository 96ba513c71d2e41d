/*
 * Holds a carrier's abilities, grouped by the combat event that fires them, plus the property
 * adjustments it applies to whoever equips it. The constructor builds both from the source data.
 * OnEquip records the owner and pushes each adjustment onto the owner's properties. OnTakeOff
 * undoes that and releases the effects and bullets kept by its abilities. Cast, OnCombatEvent and
 * Update route into the abilities only while an owner is set, and subclasses decide readiness,
 * buff status and stack count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Concept: Ability is the actual display for behavior 
/// AbilityCarrier hold one or more Ability as well as prop adjustment to change prop
/// </summary>
public abstract class AbilityCarrier
{
	/// <summary>
	/// Cast listeners, invoked only after a successful Cast has triggered the CarrierTrigger
	/// abilities.
	/// </summary>
	private Action _onCast;
	public AbilityCarrier(int id, AbilityCarriorData data)
	{
		Id = id;
		_sourceData = data;
		Abilities = new Dictionary<int, List<Ability>>();
		PropAdjusts = new List<PropAdjust>();
        MarkDatas = new List<AbilityMarkData>();
		// Runs after the containers above exist, since it fills them; Owner is still unset here,
		// so each PropAdjust is built with no owner until OnEquip assigns one.
		BuildUpAbilitiesAndPropAdjusts(data);
	}

	public int Id { get; private set; }

	public BaseAgent Owner { get; private set; }

	public Dictionary<int, List<Ability>> Abilities { get; private set; }

	public List<PropAdjust> PropAdjusts { get; private set; }

    public List<AbilityMarkData> MarkDatas { get; private set; }

	protected AbilityCarriorData _sourceData { get; private set; }

	/// <summary>
	/// Defaults to a single stack; the setter ignores writes unless a subclass overrides it.
	/// </summary>
	public virtual int StackCount { get { return 1; } set {} }

	public abstract bool IsReadyToUse { get; }

    public abstract bool IsBuff { get; }

	protected void BuildUpAbilitiesAndPropAdjusts(AbilityCarriorData data)
	{
		foreach(var abd in data.AbilityDatas)
		{
			AddAbility(abd);
		}
		foreach(var pad in data.PropAdjustDatas)
		{
			AddPropAdjust(pad);
		}
        // Replaces the empty list made in the constructor with the data's own list reference
        // rather than adding to it.
        MarkDatas = data.AbilityMarks;
	}

	public virtual void OnEquip(BaseAgent owner)
	{
		Owner = owner;
		// With no owner, Owner is still recorded but no adjustments are attached.
		if(Owner)
		{
			foreach(var a in PropAdjusts)
			{
				a.Owner = Owner;
                Owner.Properties.AddPropAdjust(a);
			}
		}
	}

	public virtual void OnTakeOff(bool triggerDisapearEvent = true)
	{
		if(Owner)
		{
			// Releases resources kept for fx-playing and bullet-shooting abilities, by sprite
			// name, particle id or bullet name, before the owner is cleared.
			foreach(var l in Abilities)
			{
				var abilities = l.Value;
				foreach(var a in abilities)
				{
					if(a is PlayFxAbility)
					{
						var paa = a as PlayFxAbility;
						if(paa.IsSpriteFx)
						{
							Singleton<SpriteFxManager>.Instance.UnkeepSpriteFx(paa.SpriteFxName);
						}
						else
						{
							Singleton<FXManager>.Instance.UnkeepFx(paa.ParcicleFxId);
						}
                    }
                    else if(a is ShootBulletAbility)
                    {
                        var sbA = a as ShootBulletAbility;
                        Singleton<BattleManager2D>.Instance.UnkeepBullet(sbA.BulletName);
                    }
				}
			}
			foreach(var a in PropAdjusts)
			{
                // Detaches each adjustment on both sides, so a later OnEquip can attach it to a
                // new owner.
                a.Owner = null;
                Owner.Properties.RemovePropAdjust(a);
			}
			Owner = null;
		}
	}

	public virtual bool Cast(BaseAgent target = null)
	{
		// Returns false with no side effects when unequipped or not ready.
		if(Owner && IsReadyToUse)
		{
            TriggerAbilities(ECombatEventType.CarrierTrigger, target);
			if(_onCast != null)
			{
				_onCast();
			}
			return true;
		}
		return false;
	}

	public void RefreshOwnerAdjustableProps()
	{
        // The carrier must be equipped, since Owner is used directly here.
        Owner.Properties.RefreshAllAdjustableProps();
	}

	public void AddCastListoner(Action listoner)
	{
		// Removing first makes registration idempotent: adding the same delegate twice leaves a
		// single subscription.
		_onCast -= listoner;
		_onCast += listoner;
	}

	public void RemoveCastListoner(Action listoner)
	{
		_onCast -= listoner;
	}

    /// <summary>
    /// update for abilities because periodic type ability need it
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
	public virtual void Update(float deltaTime)
	{
		// Periodic abilities stop advancing while unequipped or once the owner is dead.
		if(Owner && !Owner.IsDead)
		{
            foreach (var l in Abilities)
            {
                foreach (var a in l.Value)
                {
                    a.Update(deltaTime);
                }
            }
		}
	}

	public virtual void OnCombatEvent(ECombatEventType respType, BaseAgent target)
	{
		if(Owner)
		{
            TriggerAbilities(respType, target);
		}
	}

	public void AddAbility(AbilityData abd)
	{
		var a = Ability.Factory(this, abd);
		// The response type cast to int is the key TriggerAbilities later looks up; a list is
		// created the first time a type appears.
		var index = (int)abd.ResponseType;
		List<Ability> list;
		if(!Abilities.TryGetValue(index, out list))
		{
			list = new List<Ability>();
			Abilities.Add(index, list);
		}
		list.Add(a);	
	}

	public void AddPropAdjust(PropAdjustData data)
	{
		// Uses the current Owner, which is null when called from the constructor.
		var a = new PropAdjust(data, Owner);
		PropAdjusts.Add(a);
	}

    /// <summary>
    /// Trigger the specified ability type with response target and extra info
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="target">Target.</param>
    /// <param name="extraInfo">Extra info. Used when response type is equip or unequip buff notification, extra info is carrior id</param>
    protected void TriggerAbilities(ECombatEventType type, BaseAgent target = null, int? extraInfo = null)
    {
        List<Ability> abilities;
        // Event types with no registered abilities do nothing.
        if (Abilities.TryGetValue((int)type, out abilities))
        {
            foreach (var ability in abilities)
            {
                // For buff attach or disappear events, the method returns on the first ability
                // whose carrier is not a buff or whose id differs from extraInfo, or at once when
                // extraInfo is null, so later abilities in the list are not triggered.
                if (type == ECombatEventType.OnBuffAttached || type == ECombatEventType.OnBuffDisapear)
                {
                    if (extraInfo == null || !ability.Carrier.IsBuff || ability.Carrier.Id != extraInfo.Value)
                    {
                        return;
                    }
                }

                ability.Trigger(target);
            }
        }
    }
}
