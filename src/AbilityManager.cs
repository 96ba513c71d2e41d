/*
 * Runs one agent's abilities: a default skill, equipped skills keyed by skill id, a set of sealed
 * skill ids, and active buffs keyed by buff id. Update advances the default skill, then the
 * equipped skills, then the buffs. New buffs go first into a queue, which UpdateBuffs applies at
 * its start. Buffs being removed are first added to _obsBuffIds and only taken out of Buffs
 * afterwards, so a buff can be taken off while the dictionary is being walked. Combat events fan
 * out to the owner, the default skill, the buffs and the equipped skills, with Seal-state and
 * per-skill seal rules filtering who responds.
 */
using System;
using System.Collections.Generic;


public class AbilityManager
{
    /// <summary>
    /// A queued buff request, held until the next UpdateBuffs applies it.
    /// </summary>
    public class PreBuffInfo
    {
        public int Id;
        public float Duration;
        public int Count;

        public PreBuffInfo(int id, float duration, int count)
        {
            Id = id;
            Duration = duration;
            Count = count;
        }
    }

    private Skill _defaultSkill = null;
    /// <summary>
    /// _preBuffs collects requests between updates; _addingBuffs is the snapshot UpdateBuffs works
    /// through.
    /// </summary>
    private List<PreBuffInfo> _preBuffs = new List<PreBuffInfo>();
    private List<PreBuffInfo> _addingBuffs = new List<PreBuffInfo>();
    /// <summary>
    /// Ids of buffs already taken off but still present in Buffs, waiting to be removed after
    /// iteration.
    /// </summary>
    private HashSet<int> _obsBuffIds = new HashSet<int>();
    private Dictionary<int, Skill> _equipedSkills = new Dictionary<int, Skill>();
    private HashSet<int> _sealSkills = new HashSet<int>();

    public AbilityManager(BaseAgent owner, int skillEquipCap)
    {
        Owner = new XWeakRef<BaseAgent>(owner);
        Buffs = new Dictionary<int, Buff>();
    }

    public XWeakRef<BaseAgent> Owner { get; private set; }
    /// <summary>
    /// Null whenever Owner tests false, so callers can check it like a Unity object.
    /// </summary>
    private BaseAgent _owner
    {
        get
        {
            return Owner ? Owner.Target : null; 
        }
    }

    public Dictionary<int, Buff> Buffs { get; private set; }
    public bool IsPlayerAgent { get; private set; }

    public void SetAsPlayerAgent(bool isPlayerAgent)
    {
        IsPlayerAgent = isPlayerAgent;
    }

    public void Update(float deltaTime)
    {
        if (_defaultSkill != null)
        {
            _defaultSkill.Update(deltaTime);
        }

        UpdateEquipedSkills(deltaTime);
        UpdateBuffs(deltaTime);      
    }

    /// <summary>
    /// Takes off the previous default skill first; an id with no config data leaves the agent with
    /// no default skill.
    /// </summary>
    public void SetDefaultSkill(int skillId)
    {
        if (_defaultSkill != null)
        {
            _defaultSkill.OnTakeOff(true);
        }

        var skillData = ConfigManager.SkillDatas.GetData(skillId);
        _defaultSkill = skillData ? new Skill(skillData) : null;
        if (_defaultSkill != null)
        {
            _defaultSkill.OnEquip(_owner);
        }
    }

    public void SetSkillLevel(int skillId, int level)
    {
        Skill skill = null;
        if(_equipedSkills.TryGetValue(skillId, out skill))
        {
            skill.SkillLevel = level;
        }
    }

    /// <summary>
    /// Equipping an id that is already equipped does nothing.
    /// </summary>
    public void EquipSkill(int skillId)
    {
        Skill skill = null;
        if (!_equipedSkills.TryGetValue(skillId, out skill))
        {
            var skillData = ConfigManager.SkillDatas.GetData(skillId);
            if (skillData != null)
            {
                // Skills marked NotForEasy are silently skipped when the current save's difficulty
                // is Easy.
                if (skillData.NotForEasy && (EDifficultyType)Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.Difficulty == EDifficultyType.Easy)
                {
                    return;
                }

                skill = new Skill(skillData);
                _equipedSkills.Add(skillId, skill);
                skill.OnEquip(_owner);

                // Only the player's agent mirrors skills in the HUD, and only those with
                // ShowIconInHUD.
                if (IsPlayerAgent && skill.ShowIconInHUD)
                {
                    ProtagnistHUDCtrl ctrl = Singleton<UIManager>.Instance.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD);
                    if (ctrl) ctrl.AddSkillCtrl(skill);
                }
            }
        }
    }

    public void TakeOffSkill(int skillId)
    {
        Skill skill = null;
        if(_equipedSkills.TryGetValue(skillId, out skill))
        {
            skill.OnTakeOff(true);
            _equipedSkills.Remove(skillId);

            if (IsPlayerAgent && skill.ShowIconInHUD)
            {
                ProtagnistHUDCtrl ctrl = Singleton<UIManager>.Instance.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD);
                if (ctrl) ctrl.RemoveSkillCtrl(skill);
            }

            // Takes off every buff whose state is None, not only buffs that came from this skill.
            ClearNoneStateBuff();
        }

    }

    /// <summary>
    /// The default float.MaxValue is meant to cool every skill all the way.
    /// </summary>
    public void FillAllSkills(float coolAmount = float.MaxValue)
    {
        foreach (var skillPair in _equipedSkills)
        {
            var skill = skillPair.Value;
            if (skill != null)
            {
                skill.Cool(coolAmount);
            }
        }
    }

    public void ForceSkillStartCooldown(int skillId)
    {
        Skill skill = null;
        if(_equipedSkills.TryGetValue(skillId, out skill))
        {
            skill.StartCooldown();
        }
    }

    public void CooldownAllSkills()
    {
        foreach (var skillPair in _equipedSkills)
        {
            var skill = skillPair.Value;
            if (skill != null)
            {
                // Cools each skill by its full actual cooldown, then forces every ability inside
                // it to cool as well.
                skill.Cool(skill.GetActuralCooldown());

                foreach (var abiPair in skill.Abilities)
                {
                    var abilities = abiPair.Value;
                    foreach (var ability in abilities)
                    {
                        ability.ForceCooldown();
                    }
                }
            }
        }    
    }

    /// <summary>
    /// An unequipped skill id counts as cooled.
    /// </summary>
    public bool IsKillCooled(int skillId)
    {
        Skill skill = null;
        if (_equipedSkills.TryGetValue(skillId, out skill))
        {
            return skill.IsCooled;
        }

        return true;
    }

    /// <summary>
    /// An unequipped skill id counts as ready.
    /// </summary>
    public bool IsSkillReadyToUse(int skillId)
    {
        Skill skill = null;
        if (_equipedSkills.TryGetValue(skillId, out skill))
        {
            return skill.IsReadyToUse;
        }

        return true;
    }

    public void UpdateEquipedSkills(float deltaTime)
    {
        foreach (var skillPair in _equipedSkills)
        {
            var skill = skillPair.Value;
            // Sealed skills stop advancing, but their HUD fill is still refreshed below.
            if (skill != null && !IsSealSkill(skill.Id))
            {
                skill.Update(deltaTime);
            }

            if(IsPlayerAgent && skill.ShowIconInHUD)
            {
                ProtagnistHUDCtrl ctrl = Singleton<UIManager>.Instance.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD);
                if (ctrl) ctrl.SetSkillFillPercent(skill);
            }
        }
    }

    /// <summary>
    /// A count of 0 does nothing. A positive count with a positive duration is queued for the next
    /// update. Any other request goes straight to RemoveBuff with the count negated, so
    /// AddPreBuff(5, 10, -2) removes two stacks of buff 5 at once.
    /// </summary>
    public void AddPreBuff(int buffId, float duration = 100000000f, int count = 1, bool triggerDisapear = false)
    {
        if(count == 0)
        {
            return;
        }

        if(duration > 0 && count > 0)
        {
            _preBuffs.Add(new PreBuffInfo(buffId, duration, count));
        }
        else
        {
            RemoveBuff(buffId, -count, triggerDisapear);
        }
    }

    /// <summary>
    /// Applies one queued buff. A resisted buff is dropped entirely, a buff already present gains
    /// stacks, and a new buff is created only for a positive count.
    /// </summary>
    private void AddBuff(int buffId, float duration, int count)
    {
        if (count == 0)
        {
            return;
        }

        var buffData = ConfigManager.BuffDatas.GetData(buffId);
        if (buffData != null)
        {
            // True means the owner resisted, based on its resist rate for this buff's state.
            var resistSucess = CheckBuffResist(buffData.StateType);

            if (resistSucess)
            {
                return;
            }
            
            // A buff that was taken off this frame is discarded, so re-adding it builds a fresh
            // instance instead of reviving the old one.
            if (_obsBuffIds.Remove(buffId))
            {
                Buffs.Remove(buffId);
            }

            Buff buff = null;
            if (Buffs.TryGetValue(buffId, out buff))
            {
                // same buff exists already
                buff.StackCount += count;
                // Example: buff 7 with 2 stacks, given count 3, ends with 5 stacks and a refreshed
                // duration.
                buff.RefreshDuration(duration);
            }
            else if(count > 0)
            {
                buff = new Buff(buffData, duration);
                Buffs.Add(buffId, buff);
                // The stack count is set before OnEquip, so the buff sees its starting stacks when
                // it equips.
                buff.StackCount = count;
                buff.OnEquip(Owner.Target);
            }
        }
    }

    private void UpdateBuffs(float deltaTime)
    {
        // A dead owner loses every buff, including queued ones, and nothing new is applied.
        if (Owner.Target.IsDead)
        {
            ClearAllBuffs();
        }
        else
        {
            if (_preBuffs.Count > 0)
            {
                // The queue is copied and cleared before applying it, so any AddPreBuff made while
                // these buffs are added lands in _preBuffs for the next update instead of altering
                // the list being walked.
                _addingBuffs.AddRange(_preBuffs);
                _preBuffs.Clear();
                foreach (var item in _addingBuffs)
                {
                    AddBuff(item.Id, item.Duration, item.Count);
                }
                _addingBuffs.Clear();
            }

            try
            {
                // Buffs cannot be removed from the dictionary while it is enumerated, so expiring
                // buffs are only taken off here and recorded in _obsBuffIds.
                var itr = Buffs.GetEnumerator();
                while (itr.MoveNext())
                {
                    var buff = itr.Current.Value;
                    buff.Update(deltaTime);
                    // A stack count of zero retires the buff, unless it was already taken off and
                    // waits for removal.
                    if ((buff.IsOutOfTime || buff.StackCount == 0) && !_obsBuffIds.Contains(itr.Current.Key))
                    {
                        // out of time
                        buff.OnTakeOff(true);
                        _obsBuffIds.Add(itr.Current.Key);
                    }
                }
            }
            catch(Exception ex)
            {
                // Logs and rethrows the error, so the exception still reaches the caller.
                UnityEngine.Debug.LogError(ex);
                throw;
            }

            // Removal happens only after the loop; clearing _obsBuffIds afterwards resets the
            // deferred set for the next frame.
            foreach (var key in _obsBuffIds)
            {
                Buffs.Remove(key);
            }

            _obsBuffIds.Clear();
        }
    }

    public bool IsSealSkill(int skillId)
    {
        return _sealSkills.Contains(skillId);
    }

    /// <summary>
    /// Buffs that were taken off but not yet removed still count here.
    /// </summary>
    public bool IsInState(EBuffState state)
    {
        var itr = Buffs.GetEnumerator();
        while (itr.MoveNext())
        {
            var buff = itr.Current.Value;
            if (buff.StateType == state)
            {
                return true;
            }
        }

        return false;
    }

    public void EraseState(EBuffState state)
    {
        var itr = Buffs.GetEnumerator();
        while (itr.MoveNext())
        {
            var buff = itr.Current.Value;
            // HashSet.Add returns false for an id already pending removal, so each buff gets
            // OnTakeOff at most once.
            if (buff.StateType == state && _obsBuffIds.Add(itr.Current.Key))
            {
                buff.OnTakeOff(true);
            }
        }
    }

    public void RemoveBuff(int buffId, int Count = int.MaxValue, bool triggerDisapearEvent = true)
    {
        Buff buff = null;
        if (Buffs.TryGetValue(buffId, out buff))
        {
            // The StackCount setter clamps at zero, so the default int.MaxValue takes off every
            // stack.
            buff.StackCount -= Count;
            // Example: 3 stacks minus 1 leaves 2 and nothing else happens; only reaching zero
            // takes the buff off.
            if (buff.StackCount == 0 && _obsBuffIds.Add(buffId))
            {
                buff.OnTakeOff(triggerDisapearEvent);
            }
        }
    }

    /// <summary>
    /// Returns 0 when the buff is absent.
    /// </summary>
    public int GetBuffStackCount(int buffId)
    {
        Buff buff = null;
        if (Buffs.TryGetValue(buffId, out buff))
        {
            return buff.StackCount;
        }

        return 0;
    }

    public void ClearDebuffs()
    {
        foreach (var buffPair in Buffs)
        {
            var buff = buffPair.Value;
            // Removes every stateful buff except Story; buffs with state None are kept.
            if (buff.StateType != EBuffState.None && buff.StateType != EBuffState.Story && _obsBuffIds.Add(buffPair.Key))
            {
                buff.OnTakeOff(true);
            }
        }
    }

    public void ClearNoneStateBuff()
    {
        foreach (var buffPair in Buffs)
        {
            var buff = buffPair.Value;
            if (buff.StateType == EBuffState.None && _obsBuffIds.Add(buffPair.Key))
            {
                buff.OnTakeOff(true);
            }
        }
    }

    /// <summary>
    /// Drops queued requests too; buffs already taken off are not taken off a second time.
    /// </summary>
    public void ClearAllBuffs()
    {
        _preBuffs.Clear();
        var itr = Buffs.GetEnumerator();
        while(itr.MoveNext())
        {
            if (!_obsBuffIds.Contains(itr.Current.Key))
            {
                itr.Current.Value.OnTakeOff(true);
            }
        }
        Buffs.Clear();
        _obsBuffIds.Clear();
    }

    private bool CheckBuffResist(EBuffState buffState)
    {
        // Rolls against the owner's resist rate for this state through XMath.ChanceCheck.
        float resistProb = Owner.Target.Properties.GetStateResistRate(buffState);
        return XMath.ChanceCheck(resistProb);          
    }

    /// <summary>
    /// Takes off and forgets every equipped skill, then every buff; the default skill and the
    /// sealed ids are left as they are.
    /// </summary>
    public void OnRecycle()
    {
        foreach (var skillPair in _equipedSkills)
        {
            if(skillPair.Value != null)
                skillPair.Value.OnTakeOff(true);
        }
        _equipedSkills.Clear();
        ClearAllBuffs();
    }

    /// <summary>
    /// Order matters: the owner, then the default skill (never blocked by a seal), then the buffs,
    /// then the equipped skills.
    /// </summary>
    public void ResponseCombatEvent(ECombatEventType eventType, BaseAgent target = null)
    {
        if (_owner)
        {
            _owner.RaiseCombatEvent(eventType, target);
        }

        if (_defaultSkill != null)
        {
            _defaultSkill.OnCombatEvent(eventType, target);
        }

        foreach (var buffPair in Buffs)
        {
            if(buffPair.Value != null)
            {
                // Only story buff can response in sealed situation.
                if (buffPair.Value.StateType == EBuffState.Story || !IsInState(EBuffState.Seal))
                {
                     buffPair.Value.OnCombatEvent(eventType, target);
                }
            }
        }

        foreach (var skillPair in _equipedSkills)
        {
            // Skills are silenced both by a Seal-state buff and by their own id being in
            // _sealSkills.
            if (skillPair.Value != null && !IsInState(EBuffState.Seal) && !IsSealSkill(skillPair.Value.Id))
            {
                skillPair.Value.OnCombatEvent(eventType, target);
            }
        }
    }

    internal void RemoveSealSkill(int skillId)
    {
        if(_sealSkills.Contains(skillId))
        {
            _sealSkills.Remove(skillId);
        }
    }

    /// <summary>
    /// Seals only affect skill updates and event responses; the skill stays equipped.
    /// </summary>
    internal void SetSealSkill(int skillId)
    {
        if(!_sealSkills.Contains(skillId))
        {
            _sealSkills.Add(skillId);
        }
    }

    internal void RemoveSealSkill(HashSet<int> skillIds)
    {
        foreach(var skillId in skillIds)
        {
            RemoveSealSkill(skillId);
        }
    }

    internal void SetSealSkill(HashSet<int> skillIds)
    {
        foreach (var skillId in skillIds)
        {
            SetSealSkill(skillId);
        }
    }

    /// <summary>
    /// Searches the default skill, then the equipped skills, then the buffs, and returns true at
    /// the first mark with this name.
    /// </summary>
    public bool HasAbilityMark(string markName)
    {
        if (_defaultSkill != null)
        {
            foreach (var data in _defaultSkill.MarkDatas)
            {
                if (data.MarkName == markName)
                {
                    return true;
                }
            }
        }

        foreach (var skillPair in _equipedSkills)
        {
            foreach (var data in skillPair.Value.MarkDatas)
            {
                if (data.MarkName == markName)
                {
                    return true;
                }
            }

        }

        foreach (var buffPair in Buffs)
        {
            foreach (var data in buffPair.Value.MarkDatas)
            {
                if (data.MarkName == markName)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool DoseNotHaveAbilityMark(string markName)
    {
        return !HasAbilityMark(markName);
    }
    
    /// <summary>
    /// Listeners get the OnShieldBreak event before the owner's own OnShieldBreak handler runs.
    /// </summary>
    public void OnShieldBreaked()
    {
        ResponseCombatEvent(ECombatEventType.OnShieldBreak, null);
        Owner.Target.OnShieldBreak();
    }

    public void OnShieldFinishRebuild()
    {
        ResponseCombatEvent(ECombatEventType.OnShieldFinishRebuild, null);
    }
}
