/*
 * Binds a protagonist's artifact to a skill-tree view made of child ArtifactSkillItem and
 * ArtifactSkillLine components. Show looks up the protagonist's artifact name in the release
 * config and fetches the owned artifact from save data. It then pushes that artifact's node data
 * into every item and line and refreshes their states. Clicks and selections on items are
 * forwarded to externally registered handlers, and a click also refreshes all states.
 * GetAllOkUnlockNodes reports which item transforms could be unlocked right now.
 */
using System;
using System.Collections.Generic;
using Artifact;
using UnityEngine;

public class ProtagArtifactMain : MonoBehaviour
{
    private ArtifactSkillItem[] m_SkillItemS;
    private ArtifactSkillLine[] m_SKillLineS;
    /// <summary>
    /// Guards InitializeView so the child lookup and callback registration happen once, whether
    /// first reached from Awake or from SetArtifact.
    /// </summary>
    private bool _Initialize = false;
    private Action<ArtifactSkillItem> _onClickAct = null;
    private Action<ArtifactSkillItem> _onSelectAct = null;
    public Artifact.Artifact Artifact { get; private set; }

    public EProtagnist ArtifactProtag;

    void Awake()
    {
        InitializeView();
    }

    void InitializeView()
    {
        if (!_Initialize)
        {
            _Initialize = true;
            m_SkillItemS = transform.GetComponentsInChildren<ArtifactSkillItem>();
            m_SKillLineS = transform.GetComponentsInChildren<ArtifactSkillLine>();
            for (int i = 0; i < m_SkillItemS.Length; i++)
            {
                m_SkillItemS[i].AddClickButtonAct(OnClickCall);
                m_SkillItemS[i].AddSelectButtonAct(OnSelectCall);
            }
        }
    }

    public void Show()
    {
        string artifactName = string.Empty;
        if(ArtifactProtag == EProtagnist.LuYunChuan)
        {
            artifactName = XUtil.GetRealseCfg().LYCArtifactMain;
        }
        else  if (ArtifactProtag == EProtagnist.XiaHouXue)
        {
            artifactName = XUtil.GetRealseCfg().XHXArtifactMain;
        }
        // A null result from GetOwnedArtifact makes SetArtifact return early, so the previously
        // set Artifact stays in place.
        SetArtifact(Singleton<SaveDataManager>.Instance.CurrProtagData.GetOwnedArtifact(artifactName));
    }

    public List<Transform> GetAllOkUnlockNodes()
    {
        List<Transform> nodes = new List<Transform>();
        if (Artifact != null)
        {
            // One counter is shared across all items and passed by ref, so CheckOkUnlock on each
            // node sees whatever earlier nodes, in child order, left in it.
            int skillNodeTypeCount = 0;
            foreach (var itm in m_SkillItemS)
            {
                if (itm.SkillNodeD != null)
                {
                    SkillNode node = Artifact.GetSkillNode(itm.SkillNodeD.NodeName);
                    
                    var isActivited = node.IsActivated;
                    var isOkToSkillPts = node.IsOkToSkillPts;
                    var isOkRequiredNodes = node.IsOkRequiredNodes;
                    var isOkUnlockSkillTypeCount = node.CheckOkUnlock(ref skillNodeTypeCount);
                    var isPriseOkMoney = Singleton<SaveDataManager>.Instance.CurrProtagData.Soul >= node.PriseInSoul;

                    // A node qualifies only if it is not yet activated, passes the skill-point,
                    // prerequisite and type-count checks, and the current Soul covers its price.
                    if (!isActivited && isOkToSkillPts && isOkRequiredNodes && isOkUnlockSkillTypeCount && isPriseOkMoney)
                    {
                        nodes.Add(itm.transform);
                    }
                }
            }
        }
        return nodes;
    }

    public void AddClickButtonAct(Action<ArtifactSkillItem> clickAct)
    {
        // Removing before adding keeps a handler from being subscribed twice when it is registered
        // repeatedly.
        _onClickAct -= clickAct;
        _onClickAct += clickAct;
    }

    public void AddSelectButtonAct(Action<ArtifactSkillItem> selectAct)
    {
        _onSelectAct -= selectAct;
        _onSelectAct += selectAct;
    }

    private void OnSelectCall(ArtifactSkillItem skillitem)
    {
        if (_onSelectAct != null)
        {
            _onSelectAct(skillitem);
        }
    }

    private void OnClickCall(ArtifactSkillItem skillitem)
    {
        if(_onClickAct != null)
        {
            _onClickAct(skillitem);
        }
        // The refresh runs after the handlers, so any change they make to the artifact is
        // reflected on items and lines.
        UpdateArtifactItemState();
    }

    public void UpdateView()
    {
        UpdateArtifactItemState();
    }

    void SetArtifact(Artifact.Artifact artifact)
    {
        if (artifact == null)
            return;
        Artifact = artifact;
        // Also called here because Awake does not run on an inactive GameObject; if Show came
        // first, m_SkillItemS would still be null.
        InitializeView();
        if (m_SkillItemS != null)
        {
            SetArtifactItemS(artifact);
        }
    }

    void SetArtifactItemS(Artifact.Artifact artifact)
    {
        // Each node data is passed to each item, so N node datas and M items make N×M
        // SetSkillNodeData calls.
        artifact.SkillNodeDatas.ForEach(skillNodeD =>
        {
            for (int i = 0; i < m_SkillItemS.Length; i++)
            {
                m_SkillItemS[i].SetSkillNodeData(artifact, skillNodeD);
            }
        });
        for (int i = 0; i < m_SKillLineS.Length; i++)
        {
            m_SKillLineS[i].SetArtifact(artifact);
        }
        UpdateArtifactItemState();
    }

    void UpdateArtifactItemState()
    {
        for (int i = 0; i < m_SkillItemS.Length; i++)
        {
            m_SkillItemS[i].UpdateNodeItemState();
        }
        for (int i = 0; i < m_SKillLineS.Length; i++)
        {
            m_SKillLineS[i].UpdateLineState();
        }
    }
}
