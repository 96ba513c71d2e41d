/*
 * Configuration for an artifact: display names, asset names, a mana capacity (100 by default), a
 * base skill id, and a list of skill-tree nodes. Each node names the nodes it requires by NodeName
 * and lists the item amounts, soul price and mana-cap change tied to it. GetName and SetName use
 * UniqueName as the name required by INamed.
 */
using System;
using System.Collections.Generic;

namespace Artifact
{
    [Serializable]
    public class RequiredSkillNodeData
    {
        /// <summary>
        /// Matched against SkillNodeData.NodeName.
        /// </summary>
        public string NodeName = string.Empty;
    }

    [Serializable]
    public class SkillNodeData
    {
        public string NodeName = string.Empty;
        public string DescriptionVideoName = string.Empty;
        public string DescriptionImageName = string.Empty;
        /// <summary>
        /// Amounts of four different story items; SkillNode counts a node as free to unlock only
        /// when all four are zero.
        /// </summary>
        public int UnlockItemAmount;
        public int UnlockItemAmount_CanPian;
        public int UnlockItemAmount_JieKuai;
        public int UnlockItemAmount_JieJing;
        public int SkillId;
        public int SkillPointCost;
        public List<RequiredSkillNodeData> DatasOfRequiredNodes = new List<RequiredSkillNodeData>();
        public int PriseInSoul;
        public int ChangeArtifactManaCap;
    }

    [Serializable]
    public class ArtifactData : Configure, INamed
    {
        public int NameMLId;
        public int DescriptionMLId;
        public string UniqueName = string.Empty;
        public string BundleName = string.Empty;
        public string VideoName = string.Empty;
        public string ImageName = string.Empty;
        public string IconNameWindow = string.Empty;
        public string IconNameHud = string.Empty;
        public string UIPrefabName = string.Empty;
        public int ManaCapacity = 100;
        public int BaseSkillId;
        public List<SkillNodeData> SkillNodeDatas = new List<SkillNodeData>();

        public string GetName()
        {
            return UniqueName;
        }

        public void SetName(string newName)
        {
            this.UniqueName = newName;
        }
    }
}
