/*
 * Runtime node of an artifact skill tree that wraps a SkillNodeData. A node is unlocked or locked
 * and activated or inactive. Activating it requires it to be unlocked and inactive, with a living
 * artifact, enough soul and every required node already activated; it then spends PriseInSoul and
 * reports the change to a listener. Deactivating it re-locks any node that costs items, reports
 * the change, and cascades to each node in PassToNodes. Init creates RequiredNodes and PassToNodes
 * empty, and nothing in this class fills them.
 */
using System;
using System.Collections.Generic;

namespace Artifact
{
    public class SkillNode
    {
        public SkillNodeData ConfigData { get; private set; }
        public string NodeName { get { return ConfigData.NodeName; } }
        public string DescriptionVideoName { get { return ConfigData.DescriptionVideoName; } }
        public string DescriptionImageName { get { return ConfigData.DescriptionImageName; } }
        public int UnlockItemAmount { get { return ConfigData.UnlockItemAmount; } }
        public int UnlockItemAmount_CanPian { get { return ConfigData.UnlockItemAmount_CanPian; } }
        public int UnlockItemAmount_JieKuai { get { return ConfigData.UnlockItemAmount_JieKuai; } }
        public int UnlockItemAmount_JieJing { get { return ConfigData.UnlockItemAmount_JieJing; } }
        public int SkillId { get { return ConfigData.SkillId; } }
        /// <summary>
        /// Returns the constant 1 and does not read ConfigData.SkillPointCost.
        /// </summary>
        public int SkillPtsCost { get { return 1; } }
        public int PriseInSoul { get { return ConfigData.PriseInSoul; } }
        public int ChangeArtifactManaCap { get { return ConfigData.ChangeArtifactManaCap; } }
        public List<RequiredSkillNodeData> DatasOfRequiredNode { get { return ConfigData.DatasOfRequiredNodes; } }

        public bool IsUnlocked { get; set; }
        public bool IsActivated { get; set; }
        public HashSet<SkillNode> RequiredNodes { get; private set; }
        public HashSet<SkillNode> PassToNodes { get; private set; }
        public XWeakRef<Artifact> ArtifactContainer { get; private set; }

        /// <summary>
        /// Called with the artifact, the node's SkillId and the new activation state.
        /// </summary>
        public System.Action<Artifact, int, bool> _onSkillNodeActivationChange;

        public SkillNode(SkillNodeData configData, Artifact container)
        {
            Init(configData, container);

            // A node that needs none of the four items starts unlocked; any nonzero amount means
            // it starts locked.
            IsUnlocked = this.UnlockItemAmount == 0 && this.UnlockItemAmount_CanPian == 0
                && this.UnlockItemAmount_JieKuai == 0 && this.UnlockItemAmount_JieJing == 0;
            IsActivated = false;
        }

        /// <summary>
        /// Restores saved state; Init must run first because it resets the node sets.
        /// </summary>
        public SkillNode(SkillNodeData configData, Artifact container, SkillNodeSaveData savedData)
        {
            Init(configData, container);

            SetupBySavedData(savedData);
        }

        public void Init(SkillNodeData configData, Artifact container)
        {
            this.ConfigData = configData;
            this.ArtifactContainer = new XWeakRef<Artifact>(container);
            RequiredNodes = new HashSet<SkillNode>();
            PassToNodes = new HashSet<SkillNode>();
        }

        public void SetupBySavedData(SkillNodeSaveData savedData)
        {
            IsUnlocked = savedData.IsUnlocked;
            IsActivated = savedData.IsActivated;
        }

        public bool IsOkToSkillPts
        {
            get
            {
                // False when no protagonist save is loaded; otherwise the current Soul must cover
                // PriseInSoul.
                return Singleton<SaveDataManager>.Instance.CurrProtagData != null ? (Singleton<SaveDataManager>.Instance.CurrProtagData.Soul >= PriseInSoul) : false;
            }
        }

        /// <summary>
        /// Checks the four item amounts in a fixed order and writes the id of the first one that
        /// falls short into itemId. Example: needing 3 essence with 2 held sets itemId to
        /// EssenceItemId and returns false. On success itemId is left unchanged, and no items are
        /// spent nor IsUnlocked set here.
        /// </summary>
        public bool CheckOkUnlock(ref int itemId)
        {
            var essenceAmount = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItemCount(XUtil.GetGGC().EssenceItemId);
            var cpAmount = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItemCount(XUtil.GetGGC().CanPianItemId);
            var jkAmount = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItemCount(XUtil.GetGGC().JieKuaiItemId);
            var jjAmount = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItemCount(XUtil.GetGGC().JieJingItemId);
            if (essenceAmount < this.UnlockItemAmount)
            {
                itemId = XUtil.GetGGC().EssenceItemId;
                return false;
            }
            
            if (cpAmount < this.UnlockItemAmount_CanPian)
            {
                itemId = XUtil.GetGGC().CanPianItemId;
                return false;
            }

            if (jkAmount < this.UnlockItemAmount_JieKuai)
            {
                itemId = XUtil.GetGGC().JieKuaiItemId;
                return false;
            }

            if (jjAmount < this.UnlockItemAmount_JieJing)
            {
                itemId = XUtil.GetGGC().JieJingItemId;
                return false;
            }

            return true;
        }

        public bool IsOkRequiredNodes
        {
            get
            {
                // An empty RequiredNodes set passes.
                foreach (var item in RequiredNodes)
                {
                    if (!item.IsActivated)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public bool IsOKToAcitvate()
        {
            // The artifact weak reference must still resolve; otherwise the node can never
            // activate.
            if (IsUnlocked && !IsActivated && ArtifactContainer && IsOkToSkillPts)
            {
                return IsOkRequiredNodes;
            }
            return false;
        }

        public bool Activate()
        {
            if (IsOKToAcitvate())
            {
                IsActivated = true;
                // Soul is spent only after all checks pass, so a failed activation costs nothing.
                Singleton<SaveDataManager>.Instance.CurrProtagData.ModifySoul(-PriseInSoul);
                if (_onSkillNodeActivationChange != null)
                {
                    _onSkillNodeActivationChange(ArtifactContainer.Target, SkillId, true);
                }

                return true;
            }

            return false;
        }

        public void Deactivate()
        {
            IsActivated = false;

            // Restores the initial unlock rule, so a node that cost items becomes locked again.
            IsUnlocked = UnlockItemAmount == 0 && UnlockItemAmount_CanPian == 0
                && UnlockItemAmount_JieKuai == 0 && UnlockItemAmount_JieJing == 0;

            if (_onSkillNodeActivationChange != null)
            {
                _onSkillNodeActivationChange(ArtifactContainer.Target, SkillId, false);
            }

            // Recursive: every downstream node is deactivated too, and each one notifies its own
            // listener.
            foreach (var nextNode in PassToNodes)
            {
                nextNode.Deactivate();
            }
        }

        /// <summary>
        /// Assignment replaces any earlier listener instead of adding to it.
        /// </summary>
        public void SetSkillNodeActivationListoner(Action<Artifact, int, bool> act)
        {
            _onSkillNodeActivationChange = act;
        }
    }

}
