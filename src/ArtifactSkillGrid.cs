/*
 * Drives one artifact's skill-tree panel. It collects the child skill items and line connectors
 * once, hands them the artifact's node data, and redraws all of them after every click. Item
 * select events move the selection marker before they reach this grid's listeners. Item clicks
 * reach the listeners first and are then followed by a redraw. SetArtifact binds the data, and
 * GetAllOkUnlockNodes reports which nodes can be bought right now.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Artifact;

public class ArtifactSkillGrid : MonoBehaviour
{
	public Transform SelectFx;
	public GameObject ActiveFx;

	#region 解锁相关

	public Artifact.Artifact Artifact { get; private set; }

	ArtifactSkillItem[] m_SkillItemS;
	ArtifactSkillLine[] m_SKillLineS;
	ArtifactSkillItem m_SkillMaster;


	public void Show()
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
	}

	public void Hide()
	{
		if (gameObject.activeSelf)
			gameObject.SetActive(false);

		if (ActiveFx)
			ActiveFx.SetActive(false);
	}

	public void PlayActiveFx(ArtifactSkillItem skillitem)
	{
		if (ActiveFx)
		{
			ActiveFx.transform.localPosition = skillitem.transform.localPosition;
			// Turning the effect off and then on restarts it, even when it is already showing.
			ActiveFx.SetActive(false);
			ActiveFx.SetActive(true);
		}
	}

	void Awake()
	{
		InitializeView();
	}

	bool m_Initialize = false;
	/// <summary>
	/// This is called from both Awake and SetArtifact, because data can arrive before this object
	/// has woken; the flag keeps the child lookups to a single run.
	/// </summary>
	private void InitializeView()
	{
		if (!m_Initialize)
		{
			m_Initialize = true;

			if (ActiveFx)
			{
				ActiveFx.SetActive(false);
			}

			// GetComponentsInChildren skips inactive children by default, and the lookup never
			// runs again, so items that are inactive at this point are never bound.
			m_SkillItemS = transform.GetComponentsInChildren<ArtifactSkillItem>();
			m_SKillLineS = transform.GetComponentsInChildren<ArtifactSkillLine>();
			for (int i = 0; i < m_SkillItemS.Length; i++)
			{
				m_SkillItemS[i].AddClickButtonAct(OnClickCall);
				m_SkillItemS[i].AddSelectButtonAct(OnSelectCall);
			}
		}
	}

	/// <summary>
	/// 返回所有可激活的物件
	/// </summary>
	/// <returns></returns>
	public List<Transform> GetAllOkUnlockNodes()
	{
		List<Transform> nodes = new List<Transform>();

		if (Artifact != null)
		{
			// The value that CheckOkUnlock writes into itemId is not read here.
			int itemId = 0;
			foreach (var item in m_SkillItemS)
			{
				if (item.SkillNodeD != null)
				{
					var SNode = Artifact.GetSkillNode(item.SkillNodeD.NodeName);
					bool bActiveState = SNode.IsActivated;
					bool bOkPts = SNode.IsOkToSkillPts;
					bool bOkRequired = SNode.IsOkRequiredNodes;
					bool bOkUnlock = SNode.CheckOkUnlock(ref itemId);

					bool bOkPrise = Singleton<SaveDataManager>.Instance.CurrProtagData.Soul >= SNode.PriseInSoul;
					// A node is listed only if it is not yet active and it passes the skill-point,
					// required-node and unlock checks, and the protagonist's Soul also covers its
					// price.
					if (!bActiveState && bOkPts && bOkRequired && bOkUnlock && bOkPrise)
					{
						nodes.Add(item.transform);
					}
				}
			}
		}

		return nodes;
	}

	void OnSelectCall(ArtifactSkillItem skillitem)
	{
		if (SelectFx)
		{
			SelectFx.localPosition = skillitem.transform.localPosition;
			// The marker shows at full size on the master root and at half size on every other
			// node.
			SelectFx.localScale = skillitem.IsMasterRoot ? Vector3.one : Vector3.one * 0.5f;
		}

		if (m_OnSelectAct != null)
		{
			m_OnSelectAct(skillitem);
		}
	}

	void OnClickCall(ArtifactSkillItem skillitem)
	{
		if (m_OnClickAct != null)
		{
			m_OnClickAct(skillitem);
		}

		// The redraw runs after the listeners, so any state they change on click shows at once.
		UpdateArtifactItemState();
	}

	private Action<ArtifactSkillItem> m_OnClickAct;
	public void AddClickButtonAct(Action<ArtifactSkillItem> clickAct)
	{
		m_OnClickAct -= clickAct;
		m_OnClickAct += clickAct;
	}

	private Action<ArtifactSkillItem> m_OnSelectAct;
	public void AddSelectButtonAct(Action<ArtifactSkillItem> selectAct)
	{
		m_OnSelectAct -= selectAct;
		m_OnSelectAct += selectAct;
	}

	public void UpdateView()
	{
		UpdateArtifactItemState();
	}

	public void SetArtifact(Artifact.Artifact artifact)
	{
		this.Artifact = artifact;
		InitializeView();

		if (m_SkillItemS != null)
		{
			SetArtifactItemS(artifact);
			SelectFirstButton(artifact);
		}
	}

	private void SelectFirstButton(Artifact.Artifact artifact)
	{
		if (m_SkillMaster != null)
		{
			m_SkillMaster.SkillButton.Select();
			m_SkillMaster.SkillButton.ForceHighlight();
		}
	}

	private void SetArtifactItemS(Artifact.Artifact artifact)
	{
		for (int i = 0; i < m_SkillItemS.Length; i++)
		{
			if (m_SkillItemS[i].CheckMasterSkill(artifact.UniqueName))
			{
				m_SkillMaster = m_SkillItemS[i];
				m_SkillMaster.SetMasterSkill(artifact);
				break;
			}
		}

		// Every node record is offered to every item; each item keeps only the record whose
		// NodeName matches its own SkillName.
		artifact.SkillNodeDatas.ForEach((skillNodeD) =>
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

	private void UpdateArtifactItemState()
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
	#endregion
}
