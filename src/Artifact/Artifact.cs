/*
 * Builds a runtime artifact from its config data: a skill-node graph keyed by node name, the set
 * of all skill ids, mana whose capacity is raised by activated nodes, and a seal flag pushed to
 * the player's ability manager. Save data comes in through SetupBySavedData, which restores node
 * flags, then the seal, then recomputes active ids and capacity before restoring mana;
 * GenerateSaveData writes the same fields back out. Unlocking spends four kinds of story items
 * from the current protagonist's save. Activating or deactivating a node recomputes the active
 * skill ids and the capacity adjustment, and notifies the mana listener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Artifact
{
    public class Artifact
    {
        public ArtifactData ConfigData { get; private set; }
        public string UniqueName    {get{ return ConfigData.UniqueName ; }}
        public int NameMLId         {get{ return ConfigData.NameMLId; }}
        public int DescriptionMLId  {get{ return ConfigData.DescriptionMLId; }}
        public string VideoBundleName{get{ return ConfigData.BundleName; }}
        public string VideoName     {get{ return ConfigData.VideoName; }}
        public string ImageName     {get{ return ConfigData.ImageName; }}
        public string IconNameWindow{get{ return ConfigData.IconNameWindow; }}
        public string IconNameHUD   {get{ return ConfigData.IconNameHud; }}
        public string UIPrefabName  {get{ return ConfigData.UIPrefabName; }}
        public int BaseSkillId      {get{ return ConfigData.BaseSkillId; }}
        public int BaseManaCapacity {get{ return ConfigData.ManaCapacity; }}
        public List<SkillNodeData> SkillNodeDatas { get{ return ConfigData.SkillNodeDatas;} }

        /// <summary>
        /// Looks up the localized name by NameMLId through the UI manager each time it is read.
        /// </summary>
        public string MLName { get { return Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(ConfigData.NameMLId); } }

        public int UsedSkillPts { get; private set; }
        public int RemainSkillPts { get { return XUtil.CalculateSkillPointCountAtLevel(XUtil.GetCurrentProtagnistLevel()) - UsedSkillPts; } }
        /// <summary>
        /// 训练关卡中ActivedSkillIds由全部技能组成
        /// 普通关中ActivedSkillIds由存档动态生成
        /// </summary>
        public HashSet<int> ActivedSkillIds {
            // In exercise mode, or when game info marks this artifact as simulated, every
            // configured skill id counts as active; otherwise only ids from activated nodes do.
            get {
                if (Singleton<GameInfo>.Instance.GetCurrentLevelMode() == ELevelMode.Exercise ||  //训练关召唤所有法阵
                    Singleton<GameInfo>.Instance.IsSimulateArtifact(UniqueName) //道具设计召唤法阵
                    )
                    return _allSkillIds;
                return _activedSkillIdsInRuntimeData;
            }
        }
        /// <summary>
        /// Filled only by RefreshByActivedSkillNodes, from nodes whose IsActivated is true.
        /// </summary>
        HashSet<int> _activedSkillIdsInRuntimeData = new HashSet<int>();
        /// <summary>
        /// Base skill id plus each node's skill id, rebuilt in Init; this whole set is what sealing
        /// adds to or removes from the player.
        /// </summary>
        HashSet<int> _allSkillIds = new HashSet<int>();

        float _remainMana;
        public float RemainMana {
            get { return _remainMana; }
            set {
                if (_remainMana != value)
                {
                    // Clamped to 0..ManaCapacity; with capacity 100, setting 150 stores 100. The
                    // equality test uses the unclamped value, so setting 150 again still runs and
                    // notifies again.
                    _remainMana = Mathf.Clamp(value,0,ManaCapacity);
                    OnManaChanged();
                }
            }
        }
        public float RemainManaPercent { get { return Mathf.Clamp01(RemainMana / ManaCapacity); } }
        int _manaCapAdjust;
        public int ManaCapacityAdjust {
            get { return _manaCapAdjust; }
            private set {
                // A capacity that drops below remaining mana pulls mana down to it through
                // RemainMana, which notifies the mana listener.
                if (_manaCapAdjust != value) {
                    _manaCapAdjust = value;
                    if(ManaCapacity < RemainMana)
                        RemainMana = ManaCapacity;
                }
            }
        }
        public int ManaCapacity { get { return BaseManaCapacity + ManaCapacityAdjust; } }

        public bool IsSealed {
            get { return _isSealed; }
            set {
                // Every assignment re-applies the seal, even if unchanged; with no valid player
                // agent only the flag changes.
                _isSealed = value;
                if(Singleton<BattleManager2D>.Instance.IsPlayerAgentValid)
                {
                    var protagnist = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;
                    if (_isSealed)
                        protagnist.AbilityMgr.SetSealSkill(_allSkillIds);
                    else
                        protagnist.AbilityMgr.RemoveSealSkill(_allSkillIds);
                }
            }
        }
        public void SetSealState(bool state) { IsSealed = state; }
        bool _isSealed;

        /// <summary>
        /// Receives remaining mana truncated to int, the capacity, and false only for the call made
        /// at registration.
        /// </summary>
        Action<int, int, bool> _onManaChange;//(int RemainMana,int ManaCapacity,bool IsAdjust)
        Action<Artifact, int, bool> _onSkillActivationChange;
        /// <summary>
        /// Keyed by NodeName; a duplicate name in the config makes Dictionary.Add throw.
        /// </summary>
        Dictionary<string, SkillNode> _skillNodes = new Dictionary<string, SkillNode>();
        public Artifact(ArtifactData configData) { Init(configData); }
        public Artifact(ArtifactData configData, ArtifactSaveData savedData)
        {
            Init(configData);
            SetupBySavedData(savedData);
        }
        void Init(ArtifactData configData)
        {
            ConfigData = configData;
            RebuildAllSkillIds(ConfigData);
            RebuildSkillNodes();
        }

        void RebuildAllSkillIds(ArtifactData data)
        {
            _allSkillIds.Clear();
            _allSkillIds.Add(data.BaseSkillId);
            foreach (var d in data.SkillNodeDatas)
                _allSkillIds.Add(d.SkillId);
        }

        void RebuildSkillNodes()
        {
            _skillNodes.Clear();
            // With no config the node dictionary stays empty.
            if (ConfigData)
            {
                //create
                foreach (var d in SkillNodeDatas)
                {
                    var node = new SkillNode(d, this);
                    node.SetSkillNodeActivationListoner(OnSkillNodeActivationChange);
                    _skillNodes.Add(node.NodeName, node);
                }

                //link
                foreach (var nodePair in _skillNodes)
                {
                    var node = nodePair.Value;
                    foreach (var requiredData in node.DatasOfRequiredNode)
                    {
                        // Linking runs only after every node exists, so required nodes may appear
                        // in any order; requirements naming an unknown node are skipped.
                        var target = GetSkillNode(requiredData.NodeName);
                        if (target != null)
                        {
                            node.RequiredNodes.Add(target);
                            target.PassToNodes.Add(node);
                        }
                    }
                }
            }
        }

        public void SetupBySavedData(ArtifactSaveData savedData)
        {
            // Saved nodes absent from the config are ignored; config nodes absent from the save
            // keep their current flags.
            foreach(var nodeData in savedData.SkillNodeSavedDatas)
            {
                var node = GetSkillNode(nodeData.NodeName);
                if (node != null)
                {
                    node.IsUnlocked = nodeData.IsUnlocked;
                    node.IsActivated = nodeData.IsActivated;
                }
            }   

            //動態更新法陣集合
            IsSealed = savedData.IsSealed;

            // Recomputes active skill ids and capacity from the restored node flags, so the saved
            // mana is clamped to the full capacity and not to the base one.
            RefreshByActivedSkillNodes();
            RemainMana = savedData.RemainMana;
        }
        
        public ArtifactSaveData GenerateSaveData()
        {
            // Captures mana and seal state plus one entry per skill node with its unlock and
            // activation flags, the shape SetupBySavedData reads back.
            var savedData = new ArtifactSaveData()
            {
                UniqueName = UniqueName,
                RemainMana = RemainMana,
                IsSealed = IsSealed,
            };
            foreach (var kv in _skillNodes)
            {
                var node = new SkillNodeSaveData()
                {
                    NodeName = kv.Value.NodeName,
                    IsUnlocked = kv.Value.IsUnlocked,
                    IsActivated = kv.Value.IsActivated,
                };
                savedData.SkillNodeSavedDatas.Add(node);
            }
            return savedData;
        }

        public void RefreshByActivedSkillNodes()
        {
            // Rebuilt from scratch, so deactivated nodes drop out.
            _activedSkillIdsInRuntimeData.Clear();
            // Summed first and set once, so mana is clamped only to the new capacity.
            int manaCapAdjust = 0;
            foreach (var n in _skillNodes)
            {
                var node = n.Value;
                if (node.IsActivated)
                {
                    _activedSkillIdsInRuntimeData.Add(node.SkillId);
                    manaCapAdjust += node.ChangeArtifactManaCap;
                }
            }
            // Example: activated nodes adding 20 and 30 give an adjustment of 50; if remaining
            // mana exceeds the new capacity it is lowered.
            ManaCapacityAdjust = manaCapAdjust;
            // Notifies even when the adjustment is unchanged, so listeners see the refreshed
            // state.
            OnManaChanged();
        }

        public SkillNode GetSkillNode(string nodeName)
        {
            SkillNode node = null;
            // An unknown name yields null; a null name makes Dictionary.TryGetValue throw.
            _skillNodes.TryGetValue(nodeName, out node);
            return node;
        }

        public bool HasSkillNode(string nodeName)
        {
            return GetSkillNode(nodeName) != null;
        }

        public bool UnlockSkillNode(string nodeName)
        {
            var node = GetSkillNode(nodeName);
            // Unknown or already unlocked nodes return false without spending anything.
            if (node != null && !node.IsUnlocked)
            {
                var currHaveEssenceAmount   = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItemCount(XUtil.GetGGC().EssenceItemId);
                var currHaveCanpianAmount   = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItemCount(XUtil.GetGGC().CanPianItemId);
                var currHaveJiekuaiAmount   = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItemCount(XUtil.GetGGC().JieKuaiItemId);
                var currHaveJiejingAmount   = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItemCount(XUtil.GetGGC().JieJingItemId);

                // All four stocks must cover their costs; items are deducted only after the node
                // is unlocked, and nothing is deducted when any check fails.
                if ( currHaveEssenceAmount >= node.UnlockItemAmount 
                  && currHaveCanpianAmount >= node.UnlockItemAmount_CanPian 
                  && currHaveJiekuaiAmount >= node.UnlockItemAmount_JieKuai
                  && currHaveJiejingAmount >= node.UnlockItemAmount_JieJing
                  ) {
                    node.IsUnlocked = true;
                    
                    Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeStoryItemCount(XUtil.GetGGC().EssenceItemId,  -node.UnlockItemAmount);
                    Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeStoryItemCount(XUtil.GetGGC().CanPianItemId,  -node.UnlockItemAmount_CanPian);
                    Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeStoryItemCount(XUtil.GetGGC().JieKuaiItemId,  -node.UnlockItemAmount_JieKuai);
                    Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeStoryItemCount(XUtil.GetGGC().JieJingItemId,  -node.UnlockItemAmount_JieJing);
                    
                    Debug.Log("UnlockSkillNode=>" + nodeName + " IsUnlocked:" + node.IsUnlocked + "  UnlockItemAmount" + (-node.UnlockItemAmount));
                    return true;
                }
            }
            return false;
        }

        public bool ActiveSkillNode(string nodeName)
        {
            var node = GetSkillNode(nodeName);
            // Activate decides success; only then are active ids and capacity recomputed.
            if (node != null && node.Activate())
            {
                RefreshByActivedSkillNodes();
                return true;
            }
            return false;
        }

        public bool DeacitveSkillNode(string nodeName)
        {
            var node = GetSkillNode(nodeName);
            if (node != null)
            {
                // The result of Deactivate is not consulted, so any existing node returns true.
                node.Deactivate();
                RefreshByActivedSkillNodes();
                return true;
            }
            return false;
        }

        public bool IsSkillNodeOKToActivate(string nodeName)
        {
            var node = GetSkillNode(nodeName);
            if (node != null)
                return node.IsOKToAcitvate();
            return false;
        }

        public void SetManaChangeListoner(Action<int, int, bool> act)
        {
            // Replaces any previous listener instead of adding to it, and calls the new one at
            // once with false so it can show the current state.
            _onManaChange = act;
            if (_onManaChange != null)
                _onManaChange((int)RemainMana, ManaCapacity, false);
        }

        public void SetSkillNodeActivationChangeListoner(Action<Artifact, int, bool> act)
        {
            // Removing before adding keeps a listener from being registered twice.
            _onSkillActivationChange -= act;
            _onSkillActivationChange += act;
        }

        /// <summary>
        /// Given to every node at creation as its activation callback; forwards to the registered
        /// listeners.
        /// </summary>
        public void OnSkillNodeActivationChange(Artifact arti, int skillId, bool activation)
        {
            if (_onSkillActivationChange != null)
                _onSkillActivationChange(arti, skillId, activation);
        }

        void OnManaChanged()
        {
            if (_onManaChange != null)
                _onManaChange((int)RemainMana, ManaCapacity, true);
        }
    }
}
