/*
 * Represents one node of an artifact's skill tree. It is a button whose icon, lock overlay, grey
 * tint and line colour show whether the node is locked, unlocked or active. SetSkillNodeData or
 * SetMasterSkill binds it to data, and UpdateNodeItemState redraws it. During battle a click only
 * shows a tip; otherwise clicks go to listeners. TryActiveSkill and TryDeacitveSkill change the
 * node's state on the artifact. GeneratePoints can lay out a right-angled line between this item
 * and a prerequisite item from their anchored positions.
 */
using Artifact;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// <summary>
/// 技能按钮贴图与连线
/// </summary>
[ExecuteInEditMode]
public class ArtifactSkillItem : MonoBehaviour
{
	#region ===========技能属性与状态=============
	private Image m_IconBg;
	private Image m_Lock;
	private Image m_Icon;

	public string SkillName;
	public bool IsMasterRoot;
	public Artifact.Artifact Artifact;
	public Artifact.SkillNodeData SkillNodeD { get; private set; }
	public int MasterSkillId { get; private set; }
	/// <summary>
	/// This is true when the artifact's active id list holds this node's skill id. Failing that, it
	/// is true when the artifact's node of the same name reports itself active.
	/// </summary>
	public bool IsActivated
	{
		get
		{
			var SkillIds = Artifact.ActivedSkillIds;
			if (SkillIds.Contains(SkillNodeD.SkillId))
				return true;
			var oldNode = Artifact.GetSkillNode(SkillNodeD.NodeName);
			return oldNode != null && oldNode.IsActivated;
		}
	}

	#endregion

	#region 连接两个节点
	/// <summary>
	/// The side of an item's box that a connector leaves from or enters.
	/// </summary>
	private enum ELinkPort
	{
		Left,
		Up,
		Right,
		Down
	}

	[Header("连线点")]
	public Material LineMat;
	public List<ArtifactSkillItem> PreSkillItems;

	public List<LineRenderer> LinkLines;
	private RectTransform _rTransform;
	private RectTransform rectTransform
	{
		get
		{
			if (_rTransform == null)
			{
				_rTransform = GetComponent<RectTransform>();
			}
			return _rTransform;
		}
	}
	[Range(0.05f, 2f)]
	public float LineWidth = 0.5f;

	void Update()
	{

	}

	[ContextMenu("生成连线")]
	void GenerateSkillLine()
	{
	}

	/// <summary>
	/// Uses the item width as the unit to pick an exit side and an entry side from the offset
	/// between the two centres. Each port sits half a width out from its centre.
	/// </summary>
	void GeneratePoints(ArtifactSkillItem preSkill, LineRenderer line)
	{
		Vector2 preCenter = preSkill.rectTransform.anchoredPosition;
		Vector2 curCenter = rectTransform.anchoredPosition;
		Vector2 deltaPos = curCenter - preCenter;
		float fDisH = rectTransform.sizeDelta.x;
		float fDisR = fDisH * 0.5f;
		Vector3[] arrPoints = new Vector3[0];

		// Items closer than 1.1 widths (1.21 is 1.1 squared) get an empty line. For example, with
		// width 100 and centres 105 apart, 11025 is below 12100, so nothing is drawn.
		if (deltaPos.sqrMagnitude < fDisH * fDisH * 1.21f)
		{
			line.SetPositions(arrPoints);
			return;
		}

		ELinkPort preLinkPort = ELinkPort.Right;
		ELinkPort curLinkPort = ELinkPort.Left;

		float deltaX = Mathf.Abs(deltaPos.x);
		float deltaY = Mathf.Abs(deltaPos.y);

		// With width 100, a horizontal gap under 62.5 links top or bottom to top or bottom. A gap
		// under 112.5 leaves vertically and enters from the side. Anything wider links side to
		// side.
		if (deltaX < fDisH * 0.625f)
		{
			preLinkPort = deltaPos.y > 0 ? ELinkPort.Up : ELinkPort.Down;
			curLinkPort = deltaPos.y > 0 ? ELinkPort.Down : ELinkPort.Up;
		}
		else if (deltaX < fDisH * 1.125f)
		{
			preLinkPort = deltaPos.y > 0 ? ELinkPort.Up : ELinkPort.Down;
			// In the mixed case the line enters on the side facing the prerequisite, so it enters
			// on the Left when this item lies further right.
			curLinkPort = deltaPos.x > 0 ? ELinkPort.Left : ELinkPort.Right;
		}
		else
		{
			preLinkPort = deltaPos.x > 0 ? ELinkPort.Right : ELinkPort.Left;
			curLinkPort = deltaPos.x > 0 ? ELinkPort.Left : ELinkPort.Right;
		}

		Vector3 preOrigin = ApplyOffset(preCenter, preLinkPort, fDisR);
		Vector3 curOrigin = ApplyOffset(curCenter, curLinkPort, fDisR);

		if (preLinkPort == ELinkPort.Up || preLinkPort == ELinkPort.Down)
		{
			if (curLinkPort == ELinkPort.Left || curLinkPort == ELinkPort.Right)
			{
				// One corner: the line runs along the exit axis to this item's port height, then
				// across to the port.
				Vector3 linkPos = new Vector3(preOrigin.x, curOrigin.y, rectTransform.anchoredPosition3D.z);
				arrPoints = new[] { preOrigin, linkPos, curOrigin };
			}
			else
			{
				// When the columns are within a quarter width of each other, both ends snap to
				// their mean x to give one straight segment.
				if (deltaX < fDisR * 0.5f)
				{
					float center = (preOrigin.x + curOrigin.x) * 0.5f;
					preOrigin.x = center;
					curOrigin.x = center;
					arrPoints = new[] { preOrigin, curOrigin };
				}
				else
				{
					// Otherwise the line forms a Z shape whose crossbar sits 0.618 of the way from
					// the prerequisite's port to this item's port.
					float linkY = Mathf.Lerp(preOrigin.y, curOrigin.y, 0.618f);
					Vector3 link1 = new Vector3(preOrigin.x, linkY, rectTransform.anchoredPosition3D.z);
					Vector3 link2 = new Vector3(curOrigin.x, linkY, rectTransform.anchoredPosition3D.z);
					arrPoints = new[] { preOrigin, link1, link2, curOrigin };
				}
			}
		}
		else
		{
			if (curLinkPort == ELinkPort.Up || curLinkPort == ELinkPort.Down)
			{
				// This mirrors the vertical case with the axes swapped: close rows give one
				// straight horizontal segment, and the others bend at 0.618 of the way across.
				Vector3 linkPos = new Vector3(curOrigin.x, preOrigin.y, rectTransform.anchoredPosition3D.z);
				arrPoints = new[] { preOrigin, linkPos, curOrigin };
			}
			else
			{
				if (deltaY < fDisR * 0.5f)
				{
					float center = (preOrigin.y + curOrigin.y) * 0.5f;
					preOrigin.y = center;
					curOrigin.y = center;
					arrPoints = new[] { preOrigin, curOrigin };
				}
				else
				{
					float linkX = Mathf.Lerp(preOrigin.x, curOrigin.x, 0.618f);
					Vector3 link1 = new Vector3(linkX, preOrigin.y, rectTransform.anchoredPosition3D.z);
					Vector3 link2 = new Vector3(linkX, curOrigin.y, rectTransform.anchoredPosition3D.z);
					arrPoints = new[] { preOrigin, link1, link2, curOrigin };
				}
			}
		}

		// SetPositions only fills as many points as positionCount allows, so the count is set
		// first.
		line.positionCount = arrPoints.Length;
		line.SetPositions(arrPoints);
	}

	private Vector3 ApplyOffset(Vector3 center, ELinkPort port, float radius)
	{
		// Every point takes this item's z, so the whole line lies in one plane.
		center.z = rectTransform.anchoredPosition3D.z;
		Vector3 result = center;
		if (port == ELinkPort.Left)
			result = center + Vector3.left * radius;
		else if (port == ELinkPort.Right)
			result = center + Vector3.right * radius;
		else if (port == ELinkPort.Up)
			result = center + Vector3.up * radius;
		else if (port == ELinkPort.Down)
			result = center + Vector3.down * radius;
		return result;
	}

	/// <summary>
	/// Lines of inactive nodes are drawn in grey at 30% alpha; lines of active nodes are drawn in
	/// white.
	/// </summary>
	static Color _inactiveSkillColor = new Color(0.5F, 0.5F, 0.5F, 0.3f);
	[ContextMenu("InactiveSkillLine")]
	void InactiveSkillLine()
	{
		foreach (var line in LinkLines)
		{
			if (line)
			{
				line.startColor = _inactiveSkillColor;
				line.endColor = _inactiveSkillColor;
			}
		}
	}

	[ContextMenu("ActiveSkillLine")]
	void ActiveSkillLine()
	{
		foreach (var line in LinkLines)
		{
			if (line)
			{
				line.startColor = Color.white;
				line.endColor = Color.white;
			}
		}
	}
	#endregion

	#region =============按钮点击事件与刷新=============

	void Awake()
	{
		InitializeView();
	}

	bool m_Initialize = false;
	private void InitializeView()
	{
		if (!m_Initialize)
		{
			m_Initialize = true;

			// The Lock, Icon and IconBg child images are looked up by name only once.
			m_Lock = transform.FindComponentAtPath<Image>("Lock");
			m_Icon = transform.FindComponentAtPath<Image>("Icon");
			m_IconBg = transform.FindComponentAtPath<Image>("IconBg");
			// SkillButton is overwritten with the XButton on this object, whatever was assigned to
			// it in the inspector.
			SkillButton = GetComponent<XButton>();
			SkillButton.onClick.AddListener(OnClickCall);
			SkillButton.AddOnSelectAct(OnSelectCall);
		}
	}

	void OnSelectCall()
	{
		if (m_OnSelectAct != null)
		{
			m_OnSelectAct(this);
		}
	}

	void OnClickCall()
	{
		// During battle a click only shows a tip and plays no part in activation; listeners are
		// not told about it.
		if (Singleton<BattleManager2D>.Instance.IsInBattle)
		{
			Singleton<UIManager>.Instance.ShowTip(1259, SkillButton);
		}
		else
		{
			if (m_OnClickAct != null)
			{
				m_OnClickAct(this);
			}
		}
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

	public XButton SkillButton;

	/// <summary>
	/// Returns true only after the node has been unlocked and activated. Items with no data and
	/// nodes that are already active return false. The checks run in a fixed order: required nodes,
	/// then the item cost, then skill points. The first check that fails shows its tip, plays the
	/// negative sound and stops.
	/// </summary>
	public bool TryActiveSkill()
	{
		if (SkillNodeD != null)
		{
			SkillNode SNode = Artifact.GetSkillNode(SkillNodeD.NodeName);
			if (!SNode.IsActivated)
			{
				bool bActiveState = SNode.IsUnlocked;

				//请求激活或解锁
				bool bOkPts = SNode.IsOkToSkillPts;
				bool bOkRequired = SNode.IsOkRequiredNodes;

				if (!bOkRequired)
				{
					//请先解锁其它相关技能后再来尝试激活该技能
					Singleton<UIManager>.Instance.ShowTip(1263, SkillButton);
					Singleton<AudioManager>.Instance.PlayUISound(EUISound.Nagetive);
					return false;
				}

				int itemId = 0;
				// CheckOkUnlock reports the lacking item through itemId, and that id names the
				// item in the tip.
				if (!SNode.CheckOkUnlock(ref itemId))
				{
					//物品Id: {0} 数量不足，无法激活该技能
					Singleton<UIManager>.Instance.ShowTip(1282, SkillButton, null, null, MultipleLanguageParam.GetMultipLanguage(XUtil.GetItemNameLanguageId(itemId)));
					Singleton<AudioManager>.Instance.PlayUISound(EUISound.Nagetive);
					return false;
				}

				if (!bOkPts)
				{
					//技能点数不足，无法激活该技能
					Singleton<UIManager>.Instance.ShowTip(1262, SkillButton);
					Singleton<AudioManager>.Instance.PlayUISound(EUISound.Nagetive);
					return false;
				}

				//解锁技能节点
				Artifact.UnlockSkillNode(SkillNodeD.NodeName);
				//激活技能节点
				Artifact.ActiveSkillNode(SkillNodeD.NodeName);

				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// Returns true only when a node that was active has been deactivated.
	/// </summary>
	public bool TryDeacitveSkill()
	{
		InitializeView();
		if (SkillNodeD != null)
		{
			SkillNode SNode = Artifact.GetSkillNode(SkillNodeD.NodeName);
			if (SNode.IsActivated)
			{
				//去激活技能节点
				Artifact.DeacitveSkillNode(SkillNodeD.NodeName);
				return true;
			}
		}
		return false;
	}

	public bool CheckMasterSkill(string name)
	{
		// This sets IsMasterRoot as a side effect, so every item that gets checked is flagged
		// again.
		IsMasterRoot = string.Equals(SkillName, name);
		return IsMasterRoot;
	}

	public void SetMasterSkill(Artifact.Artifact artifact)
	{
		// MasterSkillId is set before the icon update, because a value above zero changes the flag
		// that UpdateButtonImage passes to OrderSetSprite.
		MasterSkillId = artifact.BaseSkillId;
		InitializeView();

		var skillData = ConfigManager.SkillDatas.GetData(MasterSkillId);
		if (skillData)
		{
			UpdateButtonImage(artifact.IconNameWindow);
			UpdateSkillNodeState();
		}
	}

	public void SetSkillNodeData(Artifact.Artifact artifact, Artifact.SkillNodeData skillNodeD)
	{
		InitializeView();
		// If the names do not match, Artifact and SkillNodeD stay as they were, including any
		// earlier binding.
		if (string.Equals(skillNodeD.NodeName, SkillName))
		{
			this.Artifact = artifact;
			this.SkillNodeD = skillNodeD;
		}
	}

	public void UpdateNodeItemState()
	{
		InitializeView();
		// Items that have no node data keep their current look.
		if (SkillNodeD != null)
		{
			SkillData data = ConfigManager.SkillDatas.GetData(SkillNodeD.SkillId);
			UpdateButtonImage(data.IconName);
			UpdateSkillNodeState();
		}
	}

	private void UpdateButtonImage(string iconName)
	{
		m_Icon.OrderSetSprite(iconName, MasterSkillId > 0 ? true : false);
	}

	private void UpdateSkillNodeState()
	{
		// The master root is always shown unlocked and in full colour, whatever state its node is
		// in.
		if (IsMasterRoot)
		{
			m_Lock.enabled = false;
			m_Icon.Grey(false);
		}
		else
		{
			if (Artifact != null)
			{
				var SkillIds = Artifact.ActivedSkillIds;
				bool bUnlock = false;
				bool bActive = false;
				// An id in the active list counts as both unlocked and active. Otherwise the
				// node's own flags decide, and a missing node leaves both values false.
				if (SkillIds.Contains(SkillNodeD.SkillId))
				{
					bUnlock = true;
					bActive = true;
				}
				else
				{
					SkillNode node = Artifact.GetSkillNode(SkillNodeD.NodeName);
					if (node != null)
					{
						bUnlock = node.IsUnlocked;
						bActive = node.IsActivated;
					}
				}
				m_Lock.enabled = !bUnlock;
				m_Icon.Grey(!bActive);

				if (bActive)
				{
					ActiveSkillLine();
				}
				else
				{
					InactiveSkillLine();
				}
			}
		}
	}
	#endregion
}
