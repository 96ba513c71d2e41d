/*
 * Drives the artifact skill-tree window. SetParameter or RefreshArtifact chooses the artifact. If
 * the window is visible, it builds the artifact's grid at once; otherwise it waits for OnShow. The
 * grid is reused from m_ArtifactObjs or fetched from the preload cache, parented under PrefabRoot
 * and given click and select callbacks. Selecting a skill fills the nested SkillDescription panel.
 * Clicking a skill activates it or, after confirmation, deactivates it together with the activated
 * nodes depending on it and refunds soul and essence. After each change, the unlock effect pool is
 * re-synced with the grid.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class ArtifactSkillWindow : MenuBase
{
    #region 变量
    /// <summary>
    /// Grids created so far. ShowArtifact matches them by artifact reference, so a grid is fetched
    /// from the cache only once per artifact instance.
    /// </summary>
    private List<ArtifactSkillGrid> m_ArtifactObjs = new List<ArtifactSkillGrid>();
    private ArtifactSkillItem m_CurrentSelectItem;
    private SkillDescription m_SkillDescription;
    private Artifact.Artifact m_ShowArtifact;
    private Transform m_PrefabRoot;
    private bool m_Initialize = false;
    public Transform UnlockFxRoot;
    private ArtifactFxPool _artifactFxPool;
    private ArtifactSkillGrid m_CurrentArtifacts;
    /// <summary>
    /// Scratch list filled by CaculateChildSkillNoe. CaculateSoulNumUndoSkill clears it first, so
    /// its contents are only meaningful right after that call.
    /// </summary>
    private List<Artifact.SkillNodeData> _listSkillNode = new List<Artifact.SkillNodeData>();
    /// <summary>
    /// Marks a pending build. It is consumed either immediately in RefreshArtifact or later in
    /// OnShow, and it is reset there so the build runs once per new artifact.
    /// </summary>
    private bool _bShowNewArtifact = false;
    #endregion

    #region  MonoBehaviour
    void Awake()
    {
        this.InitializeView();
    }

    void InitializeView()
    {
        if (!m_Initialize)
        {
            // m_Initialize also gates HandleInputCommand, so base input handling is skipped until
            // this has run.
            m_Initialize = true;
            _artifactFxPool = GetComponent<ArtifactFxPool>();
            m_SkillDescription = new SkillDescription(this.transform.Find("SkillDescription"));
            m_PrefabRoot = this.transform.Find("PrefabRoot");
        }
    }

    void Update()
    {

    }
    #endregion

    #region Method
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        if (inCmdState.InputState == EInputState.Press)
        {
            switch (inCmdState.InputCommand)
            {
                case EInGameCommand.UI_Cancel:
                case EInGameCommand.UI_Escape:
                    Singleton<UIManager>.Instance.BackToPrevUI(this.UIType);
                    // Hides every created grid so none stays visible after returning to the
                    // previous UI.
                    m_ArtifactObjs?.ForEach(item => item.Hide());
                    this.PlayBackAudio();
                    inCmdState.Do();
                    break;
            }
        }

        // IsOkeyStep returns true, so once initialized the base handler receives every command,
        // including cancel commands already handled above.
        if (m_Initialize && m_SkillDescription.IsOkeyStep)
        {
            base.HandleInputCommand(inCmdState);
        }
    }

    public override void SetParameter(EUIParameterType type, string value)
    {
        if (type == EUIParameterType.ShowArtifact)
        {
            Artifact.Artifact artifact = Singleton<SaveDataManager>.Instance.CurrProtagData.GetOwnedArtifact(value);
            // An exercise artifact overrides the owned one looked up by value. If neither yields
            // an artifact, the window keeps showing what it had.
            if (Singleton<GameInfo>.Instance.HasExerciseArtifact)
            {
                artifact = Singleton<GameInfo>.Instance.ExerciseArtifact;
            }

            if (artifact != null)
            {
                this.RefreshArtifact(artifact);
            }
        }
    }

    public void RefreshArtifact(Artifact.Artifact artifact)
    {
        m_ShowArtifact = artifact;

        _bShowNewArtifact = true;
        //这里判断显示，是有可能存在这样的情况 在Active界面 而此时调用到了这个函数  如果不做判断  menu就是两个  1.
        if (IsShowing && _bShowNewArtifact)
        {
            _bShowNewArtifact = false;
            this.ShowArtifact();
            this.CreatePrefab();
        }
    }

    void SycnUnlockFxPoints()
    {
        // Effects are synced only for a non-simulated artifact that has a grid. Exercise mode, a
        // simulated artifact or a missing grid all clear the pool instead.
        if (m_CurrentArtifacts != null && m_ShowArtifact != null && !Singleton<GameInfo>.Instance.IsSimulateArtifact(m_ShowArtifact.UniqueName))
        {
            if (Singleton<GameInfo>.Instance.IsExerciseMode)
            {
                _artifactFxPool.Clear();
            }
            else
            {
                List<Transform> ls = m_CurrentArtifacts.GetAllOkUnlockNodes();
                _artifactFxPool.SyncPoints(ls, UnlockFxRoot);
            }
        }
        else
        {
            _artifactFxPool.Clear();
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        if (_bShowNewArtifact)
        {
            _bShowNewArtifact = false;
            this.ShowArtifact();
            this.CreatePrefab();
        }
    }

    /// <summary>
    /// 显示一个神器
    /// </summary>
    void ShowArtifact()
    {
        // Reset first so CreatePrefab can tell that no existing grid matched. Matching uses
        // reference equality, so a different Artifact instance gets its own grid.
        m_CurrentArtifacts = null;
        for (int i = 0; i < m_ArtifactObjs.Count; i++)
        {
            if (System.Object.ReferenceEquals(m_ShowArtifact, m_ArtifactObjs[i].Artifact))
            {
                m_CurrentArtifacts = m_ArtifactObjs[i];
                m_CurrentArtifacts.Show();
                break;
            }
        }
    }

    void CreatePrefab()
    {
        if (m_CurrentArtifacts == null)
        {
            // Only reached on a miss. If the cache returns null, m_CurrentArtifacts stays null and
            // the rest of CreatePrefab does nothing.
            GameObject go = MonoBehaviourSingleton<PreloadAssetMono>.Instance.TryGetArtifactObj(m_ShowArtifact.UIPrefabName);

            if (go != null)
            {
                go.SetActive(true);
                go.transform.parent = m_PrefabRoot;
                go.transform.ResetLocalPropertyS();
                m_CurrentArtifacts = go.GetComponent<ArtifactSkillGrid>();
                // Callbacks are attached only when a grid is first created. A reused grid keeps
                // the ones it already has.
                m_CurrentArtifacts.AddClickButtonAct(OnClickArtifact);
                m_CurrentArtifacts.AddSelectButtonAct(OnSelectArtiface);
                m_ArtifactObjs.Add(m_CurrentArtifacts);
            }
        }

        if (m_CurrentArtifacts != null)
        {
            // Runs for new and reused grids alike, so the grid shows the artifact's current state
            // before effects are synced.
            m_CurrentArtifacts.SetArtifact(m_ShowArtifact);
            this.SycnUnlockFxPoints();
        }
    }

    private void OnSelectArtiface(ArtifactSkillItem skillitem)
    {
        //点击以后，在下方显示对应的简介
        if (m_SkillDescription != null)
        {
            // RefreshSkillDescription reads this stored item, including when OnClickArtifact calls
            // it after a click.
            m_CurrentSelectItem = skillitem;
            this.RefreshSkillDescription();
        }
    }

    void RefreshSkillDescription()
    {
        // Requires a prior selection, because m_CurrentSelectItem is only set by OnSelectArtiface.
        if (m_CurrentSelectItem.IsMasterRoot)
        {
            m_SkillDescription.SetMasterSkill(m_ShowArtifact, m_CurrentSelectItem.MasterSkillId);
        }
        else
        {
            m_SkillDescription.SetSkillNodeD(m_ShowArtifact, m_CurrentSelectItem.SkillNodeD);
        }
    }
    /// <summary>
    /// 点击神器里面的某个技能
    /// </summary>
    /// <param name="skillitem"></param>
    void OnClickArtifact(ArtifactSkillItem skillitem)
    {
        // In exercise or instance mode a click changes nothing, not even the description.
        if (Singleton<GameInfo>.Instance.IsExerciseMode
            || Singleton<GameInfo>.Instance.IsInstanceMode)
        {
            return;
        }

        if (m_ShowArtifact != null && skillitem)
        {
            // Master-root items cannot be toggled. For them, only the grid view and the
            // description are refreshed below.
            if (!skillitem.IsMasterRoot && m_CurrentArtifacts)
            {
                if (skillitem.IsActivated)//首先判断是否被激活，被激活则撤销激活
                {
                    // This only opens a confirmation. The deactivation happens later in its
                    // callback, so the UpdateView below runs before any change.
                    this.UndoActivetedArtifact(skillitem);
                }
                else if (skillitem.TryActiveSkill())
                {
                    m_CurrentArtifacts.PlayActiveFx(skillitem);
                    Singleton<AudioManager>.Instance.PlayUISound(EUISound.AddSkillPoint);
                    this.SycnUnlockFxPoints();
                }
            }

            if (m_CurrentArtifacts != null)
            {
                m_CurrentArtifacts.UpdateView();
            }
            this.RefreshSkillDescription();
        }
    }


    /// <summary>
    /// 点击撤销按钮
    /// </summary>
    /// <param name="skillitem"></param>
    void UndoActivetedArtifact(ArtifactSkillItem skillitem)
    {
        int undoSoulNum = 0;
        int unlockItemNum = 0;
        this.CaculateSoulNumUndoSkill(skillitem, ref undoSoulNum, ref unlockItemNum);
        // Scales the total by the configured ArtifactUndoSoul percentage and rounds up to a
        // multiple of 5. For example, 130 soul at 60 gives 78, then 78 / 5 = 15.6, ceil gives 16,
        // and the result is 80.
        undoSoulNum = Mathf.CeilToInt(undoSoulNum * 0.01f * XUtil.GetGGC().ArtifactUndoSoul / 5) * 5;//转成5的倍数
        // Both refund amounts are fixed when the tip opens and captured by the lambda. If
        // TryDeacitveSkill fails on confirm, nothing is refunded or refreshed.
        Singleton<UIManager>.Instance.ShowInteractionArtifactTip(1271, skillitem.SkillButton,
        () =>
        {
            if (skillitem.TryDeacitveSkill())//回收
            {
                Singleton<SaveDataManager>.Instance.CurrProtagData.ModifySoul(undoSoulNum);
                Singleton<SaveDataManager>.Instance.CurrProtagData.ModifyEssence(unlockItemNum);

                if (m_CurrentArtifacts != null)
                {
                    m_CurrentArtifacts.UpdateView();
                }

                this.SycnUnlockFxPoints();
            }
        }, null, MultipleLanguageParam.GetParame(undoSoulNum, ELanguageParamType.Number, unlockItemNum, ELanguageParamType.Number));
    }

    void CaculateSoulNumUndoSkill(ArtifactSkillItem skillitem, ref int undoSoulNum, ref int unlockItemNum)
    {
        Artifact.Artifact artifact = skillitem.Artifact;
        Artifact.SkillNodeData data = skillitem.SkillNodeD;
        // Starts from the clicked node's own soul price and item amount, then adds every dependent
        // node that was collected.
        undoSoulNum += data.PriseInSoul;
        unlockItemNum += data.UnlockItemAmount;
        _listSkillNode.Clear();
        CaculateChildSkillNoe(artifact, data);
        foreach (var item in _listSkillNode)
        {
            undoSoulNum += item.PriseInSoul;
            unlockItemNum += item.UnlockItemAmount;
        }
    }

    /// <summary>
    /// Collects every activated node whose required nodes include node, then recurses from each
    /// one. With A required by B and B required by C, all activated, undoing A collects B and C, so
    /// the refund sums A, B and C. The Contains check keeps a node reached through two paths from
    /// being counted twice.
    /// </summary>
    void CaculateChildSkillNoe(Artifact.Artifact artifact, Artifact.SkillNodeData node)
    {
        List<Artifact.SkillNodeData> ls = artifact.SkillNodeDatas;
        foreach (var item in ls)
        {
            var dls = item.DatasOfRequiredNodes;
            foreach (var item1 in dls)
            {
                // t is the runtime state of item. It is checked for each of item's requirements,
                // so an unactivated node and everything above it are left out.
                var t = artifact.GetSkillNode(item.NodeName);
                if (t != null && t.IsActivated && item1.NodeName.Equals(node.NodeName, System.StringComparison.Ordinal))
                {
                    if (!_listSkillNode.Contains(item))
                    {
                        _listSkillNode.Add(item);
                    }

                    this.CaculateChildSkillNoe(artifact, item);
                }
            }
        }
    }
    #endregion

    #region 细分功能
    /// <summary>
    /// Panel under the window's SkillDescription child. It shows the name, the description, the
    /// soul and material counts with their icons, and either a picture or a video. Every control is
    /// found by path once, in the constructor.
    /// </summary>
    public class SkillDescription
    {
        private XTextMeshUGUI m_Name;
        private XTextMeshUGUI m_Description;
        private Image _imgSoul;
        private Image _imgMaterial;
        private XTextMeshUGUI _costSoulNumber;
        private XTextMeshUGUI _unlockMaterialNumber;
        private Image m_Image;
        private VideoPlayer m_VideoPlayer;
        private GameObject _resetFlag;

        private string _currVideoName = string.Empty;
        public SkillDescription(Transform transform)
        {
            _resetFlag = transform.Find("ResetFlag").gameObject;
            // Starts hidden. RefreshActive shows it only for an activated non-master node.
            _resetFlag.SetActive(false);

            m_Name = transform.FindComponentAtPath<XTextMeshUGUI>("Name");
            m_Description = transform.FindComponentAtPath<XTextMeshUGUI>("Description");
            _imgSoul = transform.FindComponentAtPath<Image>("Soul_Pic");
            _imgMaterial = transform.FindComponentAtPath<Image>("Ensense_Pic");
            _costSoulNumber = transform.FindComponentAtPath<XTextMeshUGUI>("CostSoulNumber");
            _unlockMaterialNumber = transform.FindComponentAtPath<XTextMeshUGUI>("UnlockMaterialNumber");
            m_Image = transform.FindComponentAtPath<Image>("SkillImage");
            m_VideoPlayer = transform.FindComponentAtPath<VideoPlayer>("SkillVideo");
        }

        public bool IsOkeyStep
        {
            get
            {
                return true;
            }
        }

        public void SetMasterSkill(Artifact.Artifact artifact, int skillId)
        {
            // For the master skill, RefreshActive hides the cost icons and the reset flag. The
            // zero cost and -1 item id then also empty both count texts.
            this.RefreshActive(true, true);
            this.RefreshName(skillId);
            this.RefreshDescription(skillId);
            this.RefreshCostSoul(Singleton<SaveDataManager>.Instance.CurrProtagData.Soul, 0);
            this.RefreshUnLock(-1, -1);

            if (!string.IsNullOrEmpty(artifact.VideoName))
            {
                this.RefreshVideo(artifact.VideoBundleName, artifact.VideoName);
            }
            else
            {
                this.RefreshImage(artifact.ImageName);
            }
        }

        public void SetSkillNodeD(Artifact.Artifact artifact, Artifact.SkillNodeData nodeD)
        {
            this.RefreshName(nodeD.SkillId);
            this.RefreshDescription(nodeD.SkillId);
            // When no runtime node exists, RefreshActive is skipped and the reset flag keeps its
            // previous state. Costs are still shown below as for an unactivated node.
            Artifact.SkillNode skillNode = artifact.GetSkillNode(nodeD.NodeName);
            if (skillNode != null)
            {
                this.RefreshActive(false, skillNode.IsActivated);
            }

            // For an activated node the count texts are not rewritten. RefreshActive has already
            // disabled them.
            if (skillNode == null || !skillNode.IsActivated)
            {
                this.RefreshCostSoul(Singleton<SaveDataManager>.Instance.CurrProtagData.Soul, nodeD.PriseInSoul);
                this.RefreshUnLock(XUtil.GetGGC().EssenceItemId, nodeD.UnlockItemAmount);
            }

            // A video takes precedence over the image. The bundle always comes from the artifact,
            // not from the node.
            if (!string.IsNullOrEmpty(nodeD.DescriptionVideoName))
            {
                this.RefreshVideo(artifact.VideoBundleName, nodeD.DescriptionVideoName);
            }
            else
            {
                this.RefreshImage(nodeD.DescriptionImageName);
            }
        }

        private void RefreshActive(bool isMain, bool isActive)
        {

            _imgSoul.enabled = !isActive;
            _imgMaterial.enabled = !isActive;
            _costSoulNumber.enabled = !isActive;
            _unlockMaterialNumber.enabled = !isActive;

            // Shown only when an activated non-master node is displayed, which is the case where a
            // click undoes activation.
            _resetFlag.SetActive(!isMain && isActive);
        }

        private void RefreshName(int skillId)
        {
            m_Name.SetMultipleLText(XUtil.GetSkillNameLanguageId(skillId));
        }

        private void RefreshDescription(int skillId)
        {
            m_Description.SetMultipleLText(XUtil.GetSkillDescriptionLanguageId(skillId));
        }

        private void RefreshCostSoul(int remainSoul, int costP)
        {
            if (costP > 0)
            {
                _imgSoul.enabled = true;
                // For example, 40 soul against a cost of 60 shows "40/60" in red, while 60 against
                // 60 shows it in CustomYellow.
                _costSoulNumber.text = string.Format("{0}/{1}", remainSoul, costP);
                _costSoulNumber.color = remainSoul >= costP ? StaticColor.CustomYellow : Color.red;
            }
            else
            {
                _imgSoul.enabled = false;
                _costSoulNumber.EmptyLText();
            }
        }

        private void RefreshUnLock(int itemId, int itemAmount)
        {
            if (itemAmount > 0)
            {
                _imgMaterial.enabled = true;
                // Reads the inventory count of itemId. For example, owning 2 when 3 are needed
                // shows "2/3" in red.
                int inventoryAmount = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItemCount(itemId);
                _unlockMaterialNumber.text = string.Format("{0}/{1}", inventoryAmount, itemAmount);
                _unlockMaterialNumber.color = inventoryAmount >= itemAmount ? StaticColor.CustomYellow : Color.red;
            }
            else
            {
                _imgMaterial.enabled = false;
                _unlockMaterialNumber.EmptyLText();
            }
        }

        private void RefreshImage(string name)
        {
            // Clearing the name means a later RefreshVideo with the same name loads again instead
            // of returning early.
            _currVideoName = string.Empty;
            m_VideoPlayer.gameObject.SetActive(false);
            m_Image.gameObject.SetActive(true);
            m_Image.OrderSetSprite(name, false);
            StopVideo();
        }

        private void RefreshVideo(string bundleName, string videoName)
        {
            // Returns early while the same name is still pending, so repeated selection of one
            // node does not restart the load.
            if (string.Equals(_currVideoName, videoName))// 名称没改变不刷新
            {
                return;
            }
            _currVideoName = videoName;

            m_Image.gameObject.SetActive(false);
            m_VideoPlayer.gameObject.SetActive(true);
            StopVideo();
            this.SetupContent(bundleName, _currVideoName);
        }

        private void StopVideo()
        {
            m_VideoPlayer.Stop();
            m_VideoPlayer.clip = null;
            m_VideoPlayer.targetTexture.Release();
        }

        private void SetupContent(string bundleName, string videoName)
        {
            MonoBehaviourSingleton<PreloadAssetMono>.Instance.LoadAssetVideoFromBundle(bundleName, videoName, OnVideoReturn);
        }

        private void OnVideoReturn(string orderName, VideoClip clip)
        {
            this.StopVideo();
            Singleton<ManagerRoot>.Instance.GM.StopCoroutine(PlayVideo(clip));
            // A null clip, or one whose name no longer matches _currVideoName because a newer
            // request replaced it, is dropped. The name is cleared so the next request loads
            // again.
            if (clip == null || (clip != null && !string.Equals(clip.name, _currVideoName)))
            {
                _currVideoName = string.Empty;
                return;
            }
            //限制：需要确保上一绑他清理后才能够进行这一步
            Singleton<ManagerRoot>.Instance.GM.StartCoroutine(PlayVideo(clip));
        }

        private IEnumerator PlayVideo(VideoClip clip)
        {
            m_VideoPlayer.source = VideoSource.VideoClip;
            m_VideoPlayer.clip = clip;
            m_VideoPlayer.Prepare();
            // Waits one frame per loop until Prepare finishes.
            while (!m_VideoPlayer.isPrepared)
            {
                yield return null;
            }
            // Cleared once playback starts, so selecting the same video again reloads and restarts
            // it.
            _currVideoName = string.Empty;
            m_VideoPlayer.Play();
        }

    }
    #endregion
}
