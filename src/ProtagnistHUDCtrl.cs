/*
 * Drives the protagonist's battle HUD. It covers the HP and EP bars, mana line, artifact icon and
 * seal lock, potion display, page title, artifact slot bar and a five-item combo bar. Outside
 * callers push values in through HUDHandler, SetManaAmount, the skill methods and
 * UpdateCombatCapScore. Update animates the bars each frame and re-reads seal state from the
 * battle and save singletons. InitView builds all cached references once, guarded by m_Initialize.
 * Methods that touch the bars or combo items check that flag or call InitView first. Skills are
 * routed to the story-skill or normal-skill icon controller by the skill's data flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ProtagnistHUDCtrl : UIBase
{
    public ProtagnistHUDCtrl() { }

    /// <summary>
    /// Looked up lazily by child path and cached, so the first access after the child appears fills
    /// the field.
    /// </summary>
    private SkillHUDCtrl SkillCtrl
    {
        get
        {
            if (m_SkillCtrl == null)
            {
                m_SkillCtrl = transform.FindComponentAtPath<SkillHUDCtrl>("skillList");
            }
            return m_SkillCtrl;
        }
    }

    private ProtagStorySkillCtrl StorySkillCtrl
    {
        get
        {
            if (_storySkillCtrl == null)
            {
                _storySkillCtrl = transform.FindComponentAtPath<ProtagStorySkillCtrl>("StorySkill");
            }
            return _storySkillCtrl;
        }
    }

    public BuffHUDCtrl BuffCtrl
    {
        get
        {
            if (m_BuffCtrl == null)
            {
                m_BuffCtrl = transform.FindComponentAtPath<BuffHUDCtrl>("buffList");
            }

            return m_BuffCtrl;
        }
    }

    /// <summary>
    /// Story skills go to the story-skill slots. All other skills go to the normal skill list. The
    /// same split is used for removal and cooldown fill.
    /// </summary>
    public void AddSkillCtrl(Skill skill)
    {
        if (skill.SrcData.IsStorySkill)
        {
            StorySkillCtrl.AddSkillIconCtrl(skill.Id, skill.IconName);
        }
        else
        {
            SkillCtrl.AddSkillIconCtrl(skill.Id, skill.IconName);
        }
    }

    public void RemoveSkillCtrl(Skill skill)
    {
        if (skill.SrcData.IsStorySkill)
        {
            StorySkillCtrl.RemoveSkillIconCtrl(skill.Id);
        }
        else
        {
            SkillCtrl.RemoveSkillIconCtrl(skill.Id);
        }
    }

    public void SetSkillFillPercent(Skill skill)
    {
        if (skill.SrcData.IsStorySkill)
        {
            StorySkillCtrl.SetSkillFillPercent(skill.Id, skill.CDPercent);
        }
        else
        {
            SkillCtrl.SetSkillFillPercent(skill.Id, skill.CDPercent);
        }
    }

    public void ClearSkillIcon()
    {
        StorySkillCtrl.ClearIcons();
        SkillCtrl.ClearIcons();
    }

    void Awake()
    {
        InitView();
    }

    /// <summary>
    /// Runs once, from Awake or from the first HUDHandler call. The HUDHandler call covers property
    /// updates that arrive before Awake has run. The later Init calls rely on the references found
    /// above, so this order must be kept.
    /// </summary>
    private void InitView()
    {
        if (!m_Initialize)
        {
            m_Initialize = true;
            m_ImgArtifactGray = transform.FindComponentAtPath<Image>("artifactIconGray");
            m_ImgArtifactIcon = transform.FindComponentAtPath<Image>("artifactIcon");
            _artifactLock = transform.FindComponentAtPath<Image>("artifactLock");

            m_ImgManaGlowObj = transform.Find("ManaLineGlow").gameObject;
            m_ImgManaPre = transform.FindComponentAtPath<Image>("manaPre");
            m_ImgManaRate = transform.FindComponentAtPath<Image>("manaRate");
            m_TxtManaNumber = transform.FindComponentAtPath<XTextMeshUGUI>("manaNumber");

            m_ImgPotionGlow = transform.FindComponentAtPath<Image>("PotionGlow");
            m_ImgPotionGray = transform.FindComponentAtPath<Image>("PotionGray");
            m_ImgPotionColor = transform.FindComponentAtPath<Image>("PotionColor");
            m_TxtPotionCount = transform.FindComponentAtPath<XTextMeshUGUI>("PotionCount");

            _rtransPageBg = transform.FindComponentAtPath<RectTransform>("pageBg");
            m_TxtPageName = transform.FindComponentAtPath<XTextMeshUGUI>("pageName");
            _rtransPageName = transform.FindComponentAtPath<RectTransform>("pageName");
            _IconScaleFx = transform.Find("IconScaleFx").gameObject;
            _IconScaleRenderer = _IconScaleFx.GetComponent<Renderer>();
            _IconScaleFx.SetActive(false);
            // Registers ShowIconFxScale so the buff list can trigger the scale effect on one of
            // its own icons.
            BuffCtrl.AddScaleFxAction(new System.Action<Image>(ShowIconFxScale));

            ManaGlowObj.SetActive(false);
            SetArtSealState(false);
            SetStorySealState(false);
            InitHPAndEP();
            InitRecover();
            InitArtifactSlots();
            InitCombatCap();
        }
    }

    void OnEnable()
    {
        SetCurrentPage();
    }

    void OnDisable()
    {
        if (ManaGlowObj)
        {
            ManaGlowObj.SetActive(false);
        }
        if (_IconScaleFx)
        {
            _IconScaleFx.SetActive(false);
        }

        // The slot bar is scaled to zero whenever the HUD is disabled. OnUseSkillHandle shows it
        // again on the next skill use.
        ClearASlotBar();
    }

    void Update()
    {
        UpdateManaLine();
        UpdateHpAndEP();
        CheckEquipArtSeal();
        UpdateCombatCap();
    }

    /// <summary>
    /// Setting the same value is ignored. _comboScore starts at -1, so the first update always
    /// proceeds.
    /// </summary>
    float ComboScore
    {
        get { return _comboScore; }
        set
        {
            if (_comboScore == value) { return; }

            //看看是增加还是减少分数
            bool UpOrDown = value > _comboScore;
            int oldCombo= Mathf.FloorToInt(_comboScore / XUtil.GetRealseCfg().FullProcessBarNeed);
            int combo = Mathf.FloorToInt(value / XUtil.GetRealseCfg().FullProcessBarNeed);
            // The sound plays only when the score crosses a multiple of FullProcessBarNeed upward.
            bool NoComboUp = combo > oldCombo;

            _comboScore = value;

            if (NoComboUp)
            {
                Singleton<AudioManager>.Instance.PlaySoundClip(XUtil.GetRealseCfg().UpgradeBarSound, XUtil.GetUIAudioABName(), false, null, true);
            }

            UpdateCombatCapFire();

            //播放特效
            if (UpOrDown && _comboScore <= XUtil.GetRealseCfg().FullProcessBarNeed * ComboInfos.Count)
            {
                //计算要播特效的item位置
                int curFollowItem = Mathf.FloorToInt(_comboScore % XUtil.GetRealseCfg().FullProcessBarNeed);
                int index = (curFollowItem == 0 ? ComboItems.Count : curFollowItem) - 1;
                if (index < ComboItems.Count)
                {
                    ComboItem item = ComboItems[index];
                    FxComboUp.transform.position = item.ItemTransform.position;
                    // Deactivating and reactivating restarts the effect even if it is already
                    // active.
                    FxComboUp.SetActive(false);
                    FxComboUp.SetActive(true);
                }
            }
        }
    }

    void InitCombatCap()
    {
        _comboCanvasGroup = transform.FindComponentAtPath<CanvasGroup>("ComboBar");
        // Exactly five items are read from fixed child paths. UpdateCombatCapFire and the effect
        // indexing assume this list.
        ComboItems.Add(new ComboItem(transform.Find("ComboBar/Combo1"), ComboInfos));
        ComboItems.Add(new ComboItem(transform.Find("ComboBar/Combo2"), ComboInfos));
        ComboItems.Add(new ComboItem(transform.Find("ComboBar/Combo3"), ComboInfos));
        ComboItems.Add(new ComboItem(transform.Find("ComboBar/Combo4"), ComboInfos));
        ComboItems.Add(new ComboItem(transform.Find("ComboBar/Combo5"), ComboInfos));
        FxComboUp.SetActive(false);

        foreach (GameObject obj in HideNoCombatCap)
        {
            if (obj) obj.SetActive(false);
        }
    }

    internal void PlayCombatCapLightFx()
    {
        foreach (ComboItem combo in ComboItems)
        {
            if (combo != null)
                combo.HightFx(false);
        }

        // Clears every highlight, then starts a pass that lights all visible items for
        // HightDuration seconds and turns them off again.
        StopCoroutine(PlayLightFx());
        StartCoroutine(PlayLightFx());
    }

    IEnumerator PlayLightFx()
    {
        foreach (ComboItem combo in ComboItems)
        {
            if (combo != null)
                combo.HightFx(true);
        }
        yield return new WaitForSeconds(HightDuration);
        foreach (ComboItem combo in ComboItems)
        {
            if (combo != null)
                combo.HightFx(false);
        }
    }

    internal void UpdateCombatCapScore(float sumScore)
    {
        // Ignored until InitView has built the combo items and canvas group.
        if (m_Initialize)
        {
            ComboScore = sumScore;
        }
    }

    void UpdateCombatCapFire()
    {
        ComboItem item = null;
        // When the score is at least the item count, scores are dealt round-robin, so each item
        // keeps the last value it received. With five items and a score of 7, the items hold 6, 7,
        // 3, 4 and 5.
        if (ComboScore >= ComboItems.Count)
        {
            int index = 0;
            for (int i = 0; i < ComboScore; i++)
            {
                if (index >= ComboItems.Count) { index = 0; }
                item = ComboItems[index];
                item.Score = i + 1;
                index++;
            }
        }
        else
        {
            // Below the item count, earlier items get higher values. A score of 3 gives 3, 2, 1, 0
            // and 0, and zero-score items are hidden by RefreshSprite.
            int remainScore = Mathf.FloorToInt(ComboScore);
            for (int i = 0; i < ComboItems.Count; i++)
            {
                item = ComboItems[i];
                item.Score = Mathf.Max(0, remainScore--);
            }
        }

        foreach (ComboItem combo in ComboItems)
        {
            combo.RefreshSprite();
        }
    }

    internal void SetFadeEffect(bool fadeReducing)
    {
        _bFadeEffect = fadeReducing;
    }

    void UpdateCombatCap()
    {
        if (_bFadeEffect)
        {
            UpdateAlpha();
        }
        else
        {
            // Alpha is reset every frame while fading is off, so turning the fade off restores
            // full opacity at once.
            _comboCanvasGroup.alpha = 1;
        }
    }

    void UpdateAlpha()
    {
        // One unit of timer equals one ArrowFlashLoopTime, and the sine completes one cycle per
        // unit. Rescale is given the sine's range of -1 to 1 and a target of 0 to 1.
        _alphaTimer += (Time.deltaTime / Singleton<ManagerRoot>.Instance.GlobalCfg.ArrowFlashLoopTime);
        float alpha = XMath.Rescale(Mathf.Sin(_alphaTimer * Mathf.PI * 2), -1, 1, 0, 1);
        _comboCanvasGroup.alpha = alpha;
    }

    private void ShowIconFxScale(Image icon)
    {
        // Computes the sprite's rectangle as a fraction of its texture so the effect material
        // shows only that sprite. For example, a 64×64 sprite at (128, 0) in a 256×256 texture
        // gives a scale of 0.25, 0.25 and an offset of 0.5, 0.
        var mainTextureWidth = icon.mainTexture.width;
        var mainTextureHeight = icon.mainTexture.height;

        Vector2 _mainTexSize = new Vector2(mainTextureWidth, mainTextureHeight);
        Vector2 scale = new Vector2(icon.sprite.textureRect.width / _mainTexSize.x, icon.sprite.textureRect.height / _mainTexSize.y);
        Vector2 offset = new Vector2(icon.sprite.textureRect.x / _mainTexSize.x, icon.sprite.textureRect.y / _mainTexSize.y);

        _IconScaleRenderer.material.SetTexture(m_propertyMainTex, icon.sprite.texture);
        _IconScaleRenderer.material.SetTextureOffset(m_propertyMainTex, offset);
        _IconScaleRenderer.material.SetTextureScale(m_propertyMainTex, scale);

        _IconScaleFx.transform.position = icon.transform.position;
        _IconScaleFx.SetActive(false);
        _IconScaleFx.SetActive(true);
    }

    void SetCurrentPage()
    {
        if (Singleton<GameInfo>.Instance.IsTAMode)
        {
            m_TxtPageName.SetMultipleLText(1439, MultipleLanguageParam.GetNumber(Singleton<GameInfo>.Instance.TALevel));
            // The background is resized a frame later so the name's rect reflects the new text.
            StartCoroutine(SyncPageBgSize());
        }
        else if (m_TxtPageName && Singleton<StageManager>.Instance.CurrPageId > 0)
        {
            m_TxtPageName.SetMultipleLText(XUtil.GetPageNameLanguageId(Singleton<StageManager>.Instance.CurrPageId));
            StartCoroutine(SyncPageBgSize());
        }
    }

    IEnumerator SyncPageBgSize()
    {
        yield return null;
        if (_rtransPageBg)
        {
            // The background is 100 wider than the name and 50 high. A 220-wide name gives a 320 ×
            // 50 background.
            _rtransPageBg.sizeDelta = new Vector2(_rtransPageName.sizeDelta.x + 100f, 50f);
        }
    }

    public void RecoverFlash(ECharPropType hudProp, float recoverNumber)
    {
        // HpBar and EpBar exist only after InitView, so earlier calls are dropped.
        if (!m_Initialize) return;
        switch (hudProp)
        {
            case ECharPropType.HP:
                HpBar.StartRecover(recoverNumber);
                break;
            case ECharPropType.EP:
                EpBar.StartRecover(recoverNumber);
                break;
            default:
                break;
        }
    }

    void InitRecover()
    {
        // HP and EP recover effects run in opposite directions.
        HpBar.RefreshRecover(Vector2.right, RecoverDuration, RecoverRoundTime);
        EpBar.RefreshRecover(Vector2.left, RecoverDuration, RecoverRoundTime);
    }

    void UpdateHpAndEP()
    {
        HpBar.Update();
        EpBar.Update();
    }

    public void HUDHandler(ECharPropType hudProp, ECharPropPart propPart, float propValue)
    {
        InitView();

        // Each property part maps to one bar field. Other types or parts change nothing.
        switch (hudProp)
        {
            case ECharPropType.HP:
                switch (propPart)
                {
                    case ECharPropPart.Base: HpBar.CapBase = propValue; break;
                    case ECharPropPart.Capacity: HpBar.Capacity = propValue; break;
                    case ECharPropPart.Value: HpBar.CurrentValue = propValue; break;
                    case ECharPropPart.Follow: HpBar.FollowValue = propValue; break;
                    default:
                        break;
                }
                break;
            case ECharPropType.EP:
                switch (propPart)
                {
                    case ECharPropPart.Base: EpBar.CapBase = propValue; break;
                    case ECharPropPart.Capacity: EpBar.Capacity = propValue; break;
                    case ECharPropPart.Value: EpBar.CurrentValue = propValue; break;
                    case ECharPropPart.Follow: EpBar.FollowValue = propValue; break;
                    default:
                        break;
                }
                break;
            default:
                break;
        }
    }

    void InitHPAndEP()
    {
        // The near-death flick threshold is written into BarInfoHp before HpBar is constructed
        // from it.
        BarInfoHp.FlickPercent = Singleton<ManagerRoot>.Instance.GlobalCfg.NearDeathPercent;
        HpBar = new MultipleHUDBar(BarInfoHp);
        EpBar = new MultipleHUDBar(BarInfoEp);
        // Both bars start at a value of 1 until HUDHandler supplies real numbers.
        HpBar.Refresh(1, 1, 1, 1);
        EpBar.Refresh(1, 1, 1, 1);
        EpBar.LineColor = Color.white;
    }

    private void SetArtSealState(bool isSealed)
    {
        _artifactLock.enabled = isSealed;
        m_ImgArtifactIcon.enabled = !isSealed;
        SkillCtrl.SetSealState(isSealed);
    }

    private void SetStorySealState(bool isSealed)
    {
        StorySkillCtrl.SetSealState(isSealed);
    }

    /// <summary>
    /// Runs every frame. Story skills are sealed only by the Seal buff state. The artifact icon and
    /// normal skills are also sealed when the equipped artifact reports IsSealed. Without a valid
    /// player agent, both seal states are cleared.
    /// </summary>
    void CheckEquipArtSeal()
    {
        bool playerAgentValid = Singleton<BattleManager2D>.Instance.IsPlayerAgentValid;
        if (playerAgentValid)
        {
            bool isSeal = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.IsInState(EBuffState.Seal);
            SetStorySealState(isSeal);
            Artifact.Artifact artifact = Singleton<SaveDataManager>.Instance.CurrProtagData.EquipedArtifact;
            if (artifact != null)
            {
                isSeal |= artifact.IsSealed;
            }
            SetArtSealState(isSeal);
        }
        else
        {
            SetArtSealState(false);
            SetStorySealState(false);
        }
    }

    public void ResetArtifact()
    {
        SetArtifactIcon(null);
        SetManaAmount(0, 0, false);
    }

    public void SetArtifactIcon(Artifact.Artifact artifact)
    {
        if (artifact != null)
        {
            // The sprite arrives through OnIconReturn, which sets both the color icon and the gray
            // icon.
            Singleton<UIManager>.Instance.OrderLoadIcon(artifact.IconNameHUD, OnIconReturn);
        }
        else
        {
            m_ImgArtifactIcon.overrideSprite = null;
            m_ImgArtifactGray.overrideSprite = null;
            m_TxtManaNumber.gameObject.SetActive(false);
        }
    }

    private void OnIconReturn(string name, Sprite sprite)
    {
        m_ImgArtifactIcon.overrideSprite = sprite;
        m_ImgArtifactGray.overrideSprite = sprite;
    }

    private bool IsManaFullFilled
    {
        // A full mana bar fills to m_FullAmount, not 1, so reaching that value counts as full.
        get { return m_ImgManaPre.fillAmount >= m_FullAmount; }
    }

    void UpdateManaLine()
    {
        // Reacts only to changes in fullness. Becoming full also restarts ManaGlowObj.
        if (IsManaFullFilled != m_ImgManaGlowObj.activeSelf)
        {
            m_ImgManaGlowObj.SetActive(IsManaFullFilled);
            if (IsManaFullFilled)
            {
                ManaGlowObj.SetActive(false);
                ManaGlowObj.SetActive(true);
            }
        }

        // The rate line waits ManaLineFollowDelay seconds after a mana gain and then eases up
        // toward the current fill. If the current fill is at or below the rate line, the rate line
        // snaps to it.
        m_ManaLineFollowDelayTimer += Time.deltaTime;
        if (m_ManaLineFollowDelayTimer > ManaLineFollowDelay)
        {
            if (m_ImgManaPre.fillAmount > m_ImgManaRate.fillAmount)
            {
                m_ImgManaRate.fillAmount = XMath.LinearLerp(m_ImgManaRate.fillAmount, m_ImgManaPre.fillAmount, ManaLineFollowSpeed * Time.deltaTime, true);
            }
            else
            {
                m_ImgManaRate.fillAmount = m_ImgManaPre.fillAmount;
            }
        }
    }

    public void SetManaAmount(int remainMana, int manaCap, bool follow = true)
    {
        // A capacity of 0 hides the number and empties both lines, which also avoids dividing by
        // zero in GetAmount.
        if (manaCap == 0)
        {
            m_TxtManaNumber.gameObject.SetActive(false);
            m_ImgManaPre.fillAmount = 0;
            m_ImgManaRate.fillAmount = 0;
        }
        else
        {
            m_TxtManaNumber.gameObject.SetActive(true);
            m_TxtManaNumber.SetNumber(Mathf.Max(0, remainMana));
            // 30 mana out of 60 gives 30/60 × 0.84 = 0.42.
            m_ImgManaPre.fillAmount = GetAmount(remainMana, manaCap, 0, m_FullAmount);
            //变化就立即修改
            if (m_PrevRemainMana != remainMana)
            {
                m_PrevRemainMana = remainMana;
                // The rate line jumps straight to the new fill when following is off, when mana is
                // full, or when mana dropped. Otherwise the follow delay restarts so the rate line
                // trails the gain.
                if (!follow || remainMana == manaCap || m_ImgManaPre.fillAmount < m_ImgManaRate.fillAmount)
                {
                    m_ImgManaRate.fillAmount = m_ImgManaPre.fillAmount;
                }
                else
                {
                    m_ManaLineFollowDelayTimer = 0;
                }
            }
        }
    }

    float GetAmount(float value, float capacity, float min, float max)
    {
        // With the only call passing a min of 0, this yields value / capacity * max.
        return value / capacity * (max - min);
    }

    public void UsePotion()
    {
        ShowIconFxScale(m_ImgPotionColor);
    }

    public void SetPotionCDPercent(float percent)
    {
        m_ImgPotionColor.fillAmount = percent;
        // The glow shows while the cooldown fill is anything other than exactly 1.
        if (percent != 1f)
        {
            m_ImgPotionGlow.enabled = true;
        }
        else
        {
            m_ImgPotionGlow.enabled = false;
        }
    }

    public void SetPotionCount(int count)
    {
        m_TxtPotionCount.SetNumber(count);
    }

    Transform _artifactSlotRoot;
    ProtagnistASlotItem[] _artifactSlots;

    [Header("隐藏战斗力系统")]
    public List<GameObject> HideNoCombatCap = new List<GameObject>();
    /// <summary>
    /// Starts at -1 so the first real score, including 0, passes the equality check in ComboScore.
    /// </summary>
    float _comboScore = -1;
    public List<ComboInfo> ComboInfos = new List<ComboInfo>();
    List<ComboItem> ComboItems = new List<ComboItem>();
    public float HightDuration = 1f;
    /// <summary>
    /// Shader property id cached once and used for the texture, offset and scale in
    /// ShowIconFxScale.
    /// </summary>
    readonly int m_propertyMainTex = Shader.PropertyToID("_MainTex");

    void InitArtifactSlots()
    {
        _artifactSlotRoot = transform.Find("ArtifactRoot");
        // Each slot's Index follows child order, and that is the index SelectASlot and
        // OnUseSkillHandle refer to.
        _artifactSlots = _artifactSlotRoot.GetComponentsInChildren<ProtagnistASlotItem>();
        for (int i = 0; i < _artifactSlots.Length; i++)
        {
            _artifactSlots[i].Index = i;
        }
        ClearASlotBar();
        Singleton<GameInfo>.Instance.AddUseSkillAct(OnUseSkillHandle);
    }

    void ShowASlotBar()
    {
        _artifactSlotRoot.ScaleOne();
        RefreshSlotView(Singleton<SaveDataManager>.Instance.CurrProtagData.ArtifactSlots);
        RefreshSlotState();
    }

    void RefreshSlotView(string[] slots)
    {
        // Slots beyond the saved names keep their previous name.
        if (_artifactSlots != null && slots != null)
        {
            for (int i = 0; i < _artifactSlots.Length; i++)
            {
                if (i < slots.Length)
                {
                    _artifactSlots[i].SetArtifactName(slots[i]);
                }
            }
        }
    }

    void ClearASlotBar()
    {
        HideASlotBar();
    }

    void HideASlotBar()
    {
        _artifactSlotRoot.ScaleZero();
    }

    void RefreshSlotState()
    {
        for (int i = 0; i < _artifactSlots.Length; i++)
        {
            _artifactSlots[i].UpdateSelectState();
        }
    }

    public void SelectASlot(int index)
    {
        for (int i = 0; i < _artifactSlots.Length; i++)
        {
            _artifactSlots[i].SelectIndex(index);
        }
    }

    void OnUseSkillHandle(int useSkillSlot)
    {
        if (_artifactSlotRoot)
        {
            // A slot index of 0 or more shows the bar if it is scaled to zero and then selects
            // that slot. Any negative index hides the bar.
            if (useSkillSlot > -1)
            {
                if (_artifactSlotRoot.IsZero())
                {
                    ShowASlotBar();
                }
                SelectASlot(useSkillSlot);
            }
            else
            {
                if (!_artifactSlotRoot.IsZero())
                {
                    HideASlotBar();
                }
            }
        }
    }

    private SkillHUDCtrl m_SkillCtrl;
    private BuffHUDCtrl m_BuffCtrl;
    private bool m_Initialize = false;

    private Image m_ImgArtifactGray;
    private Image m_ImgArtifactIcon;
    private Image _artifactLock;
    public GameObject ManaGlowObj;
    private GameObject m_ImgManaGlowObj;
    private Image m_ImgManaPre;
    private Image m_ImgManaRate;
    private XTextMeshUGUI m_TxtManaNumber;

    private Image m_ImgPotionGlow;
    private Image m_ImgPotionGray;
    private Image m_ImgPotionColor;
    private XTextMeshUGUI m_TxtPotionCount;

    private RectTransform _rtransPageBg;
    private RectTransform _rtransPageName;
    private XTextMeshUGUI m_TxtPageName;

    private GameObject _IconScaleFx;
    private Renderer _IconScaleRenderer;
    [SpaceAttribute(5)]
    public float RecoverDuration = 3;
    public float RecoverRoundTime = 1;

    private StringBuilder m_HpEpStrBuilder = new StringBuilder();

    ProtagStorySkillCtrl _storySkillCtrl;

    CanvasGroup _comboCanvasGroup;
    bool _bFadeEffect = false;
    float _alphaTimer = 0;
    public MLHUDBarInfo BarInfoHp;
    public MLHUDBarInfo BarInfoEp;
    MultipleHUDBar HpBar;
    MultipleHUDBar EpBar;


    [HeaderAttribute("战斗力系统")]
    public GameObject FxComboUp;
    [RangeAttribute(0.25f, 4f)]
    public float ManaLineFollowSpeed = 1f;
    [RangeAttribute(0, 2f)]
    public float ManaLineFollowDelay = 0.5f;

    /// <summary>
    /// Fill amount that represents full mana. GetAmount scales remaining mana to it, and
    /// IsManaFullFilled compares against it.
    /// </summary>
    private float m_FullAmount = 0.84f;
    private int m_PrevRemainMana = 0;
    private float m_ManaLineFollowDelayTimer = 0;

    /// <summary>
    /// One combo bar cell. It holds a score, chooses its sprite from the shared ComboInfos
    /// thresholds, and is visible only while its score is above 0.
    /// </summary>
    public class ComboItem
    {
        public int Score;
        public Transform ItemTransform;
        private List<ComboInfo> ComboInfos;
        Image _img;
        Image _imgHight;

        public ComboItem(Transform root, List<ComboInfo> comboInfos)
        {
            ItemTransform = root;
            _img = root.GetComponent<Image>();
            _imgHight = root.FindComponentAtPath<Image>("Hight");
            ComboInfos = comboInfos;
            // Cells start hidden with no sprite until the first RefreshSprite call.
            _img.sprite = null;
            _img.enabled = false;
            _imgHight.enabled = false;
        }

        public void RefreshSprite()
        {
            _img.sprite = GetSpriteByScore(Score);
            _img.enabled = Score > 0;
        }

        public void HightFx(bool active)
        {
            // Only visible cells can be highlighted.
            _imgHight.enabled = _img.enabled && active;
        }

        Sprite GetSpriteByScore(int score)
        {
            Sprite s = null;
            // ComboInfos is read in ascending ScoreGreater order. The last threshold the score
            // exceeds wins, and the scan stops at the first one it does not exceed. With
            // thresholds 0, 3 and 6, a score of 4 picks the sprite for 3.
            foreach (ComboInfo info in ComboInfos)
            {
                if (score > info.ScoreGreater)
                {
                    s = info.ScoreSprite;
                }
                else
                {
                    break;
                }
            }
            return s;
        }
    }
}

/// <summary>
/// Serializable so threshold and sprite pairs can be edited in the inspector list ComboInfos.
/// </summary>
[System.Serializable]
public class ComboInfo
{
    public int ScoreGreater;
    public Sprite ScoreSprite;
}
