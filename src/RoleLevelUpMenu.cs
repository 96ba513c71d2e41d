/*
 * Lets the current protagonist spend Soul to raise its character level and activate artifact skill
 * nodes, showing stat previews and cost counters. Awake wires the child UI once: two PropertyItem
 * rows (HP and Attack) that read the live agent's PlayerProperties, and one ArtifactTxt panel that
 * shows a selected skill node's name, description, image or bundled video, and its Soul and item
 * costs. Select and click callbacks from both ProtagArtifactMain trees feed OnSelectArtifact and
 * OnClickArtifact, and the upgrade button feeds OnClickUpgrade. After a level change or skill
 * activation, AftetLevelUp re-reads level and Soul and refreshes both rows, and SycnUnlockFxPoints
 * re-places the unlock effects. VideoPlaySubtitle separately keeps subtitle entries of one type
 * and shows the one covering a given playback time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



using Rewired;

public class RoleLevelUpMenu : MenuBase
{
    /// <summary>
    /// Picks the stat a PropertyItem row shows. Each Update switch has cases only for HP and
    /// Attack, so any other value would leave icon and name unchanged and show 0 for both numbers.
    /// </summary>
    public enum ElevelUpProp
    {
        HP = 0,
        Attack,
    }

    /// <summary>
    /// One stat row. The constructor caches the row's child widgets once, and UpdateView pulls
    /// fresh numbers from the current agent on each call.
    /// </summary>
    public class PropertyItem
    {
        ElevelUpProp m_ItemPropType;

        Image m_ItemIcon = null;
        XTextMeshUGUI m_ItemName = null;
        XTextMeshUGUI m_ItemValue = null;
        XTextMeshUGUI m_ItemAddValue = null;

        /// <summary>
        /// Each Update step checks its own widget for null, so a row whose lookup yields nothing
        /// for a child just skips that part.
        /// </summary>
        public PropertyItem(Transform itemTransform, ElevelUpProp propType)
        {
            m_ItemPropType = propType;

            m_ItemIcon = itemTransform.FindComponentAtPath<Image>("Icon");
            m_ItemName = itemTransform.FindComponentAtPath<XTextMeshUGUI>("Name");
            m_ItemValue = itemTransform.FindComponentAtPath<XTextMeshUGUI>("Value");
            m_ItemAddValue = itemTransform.FindComponentAtPath<XTextMeshUGUI>("addValue");
        }

        /// <summary>
        /// Resolved on every access, not cached, so the row reflects whichever agent is current
        /// when UpdateView runs. The menu only calls UpdateView after checking this same cast for
        /// null.
        /// </summary>
        PlayerProperties m_AgentProp
        {
            get
            {
                PlayerProperties self = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.Properties as PlayerProperties;
                return self;
            }
        }

        public void UpdateView()
        {
            UpdateIcon();
            UpdateName();
            UpdateValue();
            UpdateAddValue();
        }

        void UpdateIcon()
        {
            if (m_ItemIcon == null)
                return;

            switch (m_ItemPropType)
            {
                case ElevelUpProp.HP:
                    {
                        m_ItemIcon.OrderSetSprite("Health");
                    }
                    break;
                case ElevelUpProp.Attack:
                    {
                        m_ItemIcon.OrderSetSprite("Attack");
                    }
                    break;
            }
        }

        void UpdateName()
        {
            if (m_ItemName == null)
                return;

            switch (m_ItemPropType)
            {
                case ElevelUpProp.HP:
                    {
                        m_ItemName.SetMultipleLText(1000);
                    }
                    break;
                case ElevelUpProp.Attack:
                    {
                        m_ItemName.SetMultipleLText(1002);
                    }
                    break;
            }
        }

        void UpdateValue()
        {
            if (m_ItemValue == null)
                return;

            // Stays 0 for a prop type with no case, so the row then shows 0.
            float originValue = 0;

            switch (m_ItemPropType)
            {
                case ElevelUpProp.HP:
                    {
                        originValue = m_AgentProp.Hp.PropCap;
                    }
                    break;
                case ElevelUpProp.Attack:
                    {
                        originValue = m_AgentProp.Attack;
                    }
                    break;
            }

            // Rounded up, so 12.1 displays as 13. UpdateAddValue rounds the same way, which keeps
            // the current value and the preview consistent.
            m_ItemValue.SetNumber(Mathf.CeilToInt(originValue));
        }

        void UpdateAddValue()
        {
            if (m_ItemAddValue == null)
                return;

            // Compares the next level with the cap. At level 9 with a cap of 10, 10 > 10 is false
            // and a preview is shown. At level 10, 11 > 10, so the text reads Max in CustomRed.
            if (m_AgentProp.CharLevel + 1 > Singleton<ManagerRoot>.Instance.GlobalCfg.LevelCapacity)
            {
                m_ItemAddValue.SetText("Max");
                m_ItemAddValue.color = StaticColor.CustomRed;
                return;
            }

            float AddNewValue = 0;
            float delta = 0;

            var configData = m_AgentProp.ConfigData;

            switch (m_ItemPropType)
            {
                case ElevelUpProp.HP:
                    {
                        // Adds only the curve's step from this level to the next onto the current
                        // cap, so anything else already in the cap carries into the preview. If
                        // the curve gives 120 at level 5 and 135 at level 6, and the cap is 140,
                        // the preview is 140 + 15 = 155.
                        delta = XUtil.CalculateGrowedValue(m_AgentProp.CharLevel + 1, configData.Hp, configData.HpLinear, configData.HpPower)
                         - XUtil.CalculateGrowedValue(m_AgentProp.CharLevel, configData.Hp, configData.HpLinear, configData.HpPower);

                        AddNewValue = m_AgentProp.Hp.PropCap + delta;
                    }
                    break;
                case ElevelUpProp.Attack:
                    {
                        delta = XUtil.CalculateGrowedValue(m_AgentProp.CharLevel + 1, configData.Attack, configData.AtkLinear, configData.AtkPower)
                            - XUtil.CalculateGrowedValue(m_AgentProp.CharLevel, configData.Attack, configData.AtkLinear, configData.AtkPower);

                        AddNewValue = m_AgentProp.Attack + delta;
                    }
                    break;
            }
            m_ItemAddValue.SetNumber(Mathf.CeilToInt(AddNewValue));

            // Overwrites the CustomRed set by the Max branch, because the same widget is reused as
            // the level changes.
            m_ItemAddValue.color = new Color(0.92f, .72f, .06f, 1f);
        }
    }

    /// <summary>
    /// Detail panel for one artifact skill node. SetArtifactItem fills title, description, media
    /// and cost counters on selection, while RefreshCost redoes only the costs after a click. Media
    /// is either a sprite or a clip loaded asynchronously from an asset bundle.
    /// </summary>
    public class ArtifactTxt
    {
        XTextMeshUGUI _txtTitle;
        XTextMeshUGUI _txtDescription;

        UnityEngine.Video.VideoPlayer _videoPlayer;
        Image _img;

        Image _imgSoul;
        Image _imgMaterial;
        Image _imgOther;

        XTextMeshUGUI _costSoulNumber;
        XTextMeshUGUI _unlockMaterialNumber;
        XTextMeshUGUI _unlockOtherNumber;

        /// <summary>
        /// Name of the clip requested and not yet playing. It is emptied when an image is shown,
        /// when a load returns a mismatch, or when playback starts, so RefreshVideo skips only a
        /// repeat request for a clip still loading.
        /// </summary>
        string _currVideoName = string.Empty;

        public ArtifactTxt(Transform root)
        {
            _txtTitle = root.FindComponentAtPath<XTextMeshUGUI>("Title");
            _txtDescription = root.FindComponentAtPath<XTextMeshUGUI>("Description");

            _videoPlayer = root.FindComponentAtPath<UnityEngine.Video.VideoPlayer>("Video");
            _img = root.FindComponentAtPath<Image>("Image");
            _imgSoul = root.FindComponentAtPath<Image>("Soul_Pic");
            _imgMaterial = root.FindComponentAtPath<Image>("Ensense_Pic");
            _imgOther = root.FindComponentAtPath<Image>("Ensense_Other");

            _costSoulNumber = root.FindComponentAtPath<XTextMeshUGUI>("CostSoulNumber");
            _unlockMaterialNumber = root.FindComponentAtPath<XTextMeshUGUI>("UnlockMaterialNumber");
            _unlockOtherNumber = root.FindComponentAtPath<XTextMeshUGUI>("UnlockOtherNumber");
        }

        public void RefreshCost(ArtifactSkillItem item)
        {
            // With no node found by name, the panel is left as it was.
            var node = item.Artifact.GetSkillNode(item.SkillNodeD.NodeName);
            if (node == null)
                return;

            if (node != null)
            {
                // Activation hides every cost widget. Otherwise all are enabled here, and the
                // Refresh calls below switch off only the rows whose cost is zero or less.
                RefreshActive(node.IsActivated);
            }

            //激活的时候,没有提示
            if (node == null || !node.IsActivated)
            {
                // Owned amount is the current protagonist's Soul; price is the node's PriseInSoul.
                RefreshCostSoul(Singleton<SaveDataManager>.Instance.CurrProtagData.Soul, node.PriseInSoul);
                RefreshUnLock(XUtil.GetGGC().EssenceItemId, node.UnlockItemAmount, node.UnlockItemAmount_CanPian, node.UnlockItemAmount_JieKuai, node.UnlockItemAmount_JieJing);
            }
        }

        void RefreshActive(bool isActive)
        {
            _imgSoul.enabled = !isActive;
            _imgMaterial.enabled = !isActive;
            _costSoulNumber.enabled = !isActive;
            _unlockMaterialNumber.enabled = !isActive;

            _imgOther.enabled = !isActive;
            _unlockOtherNumber.enabled = !isActive;
        }

        /// <summary>
        /// Shows owned/price: 30/50 in red, 60/50 in CustomYellow. A price of 0 or less hides the
        /// icon and empties the text.
        /// </summary>
        void RefreshCostSoul(int remainSoul, int costP)
        {
            if (costP > 0)
            {
                _imgSoul.enabled = true;
                _costSoulNumber.text = string.Format("{0}/{1}", remainSoul, costP);
                _costSoulNumber.color = remainSoul >= costP ? StaticColor.CustomYellow : Color.red;
            }
            else
            {
                _imgSoul.enabled = false;
                _costSoulNumber.EmptyLText();
            }
        }

        /// <summary>
        /// The essence row and the other row are independent. The other row shows at most one
        /// material, chosen by the first positive amount in the order CanPian, JieKuai, JieJing, so
        /// a node needing two of them displays only the first.
        /// </summary>
        void RefreshUnLock(int itemId, int itemAmount, int unlockItem_CanPian, int unlockItem_JieKuai, int unlockItem_JieJing)
        {
            if (itemAmount > 0)
            {
                _imgMaterial.enabled = true;

                // Count comes from GetStoryItemCount here, whereas RefreshUnlockOther reads the
                // item itself.
                int remain = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItemCount(itemId);
                _unlockMaterialNumber.text = string.Format("{0}/{1}", remain, itemAmount);
                _unlockMaterialNumber.color = remain >= itemAmount ? StaticColor.CustomYellow : Color.red;
            }
            else
            {
                _imgMaterial.enabled = false;
                _unlockMaterialNumber.EmptyLText();
            }

            if (unlockItem_CanPian > 0)
            {
                _imgOther.enabled = true;
                RefreshUnlockOther(XUtil.GetGGC().CanPianItemId, unlockItem_CanPian, XUtil.GetRealseCfg().IconName_CanPian);
            }
            else if (unlockItem_JieKuai > 0)
            {
                _imgOther.enabled = true;
                RefreshUnlockOther(XUtil.GetGGC().JieKuaiItemId, unlockItem_JieKuai, XUtil.GetRealseCfg().IconName_JieKuai);
            }
            else if (unlockItem_JieJing > 0)
            {
                _imgOther.enabled = true;
                RefreshUnlockOther(XUtil.GetGGC().JieJingItemId, unlockItem_JieJing, XUtil.GetRealseCfg().IconName_JieJing);
            }
            else
            {
                _imgOther.enabled = false;
                _unlockOtherNumber.EmptyLText();
            }
        }

        void RefreshUnlockOther(int storyid, int unlockCount, string iconName)
        {
            var item = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItem(storyid);
            // A missing story item counts as 0 owned, so the counter reads 0/n in red.
            int remain = item != null ? item.Count : 0;

            _unlockOtherNumber.text = string.Format("{0}/{1}", remain, unlockCount);
            _unlockOtherNumber.color = remain >= unlockCount ? StaticColor.CustomYellow : Color.red;
            _imgOther.OrderSetSprite(iconName, true);
        }

        /// <summary>
        /// Full refresh on selection: title and description by language ids derived from the node's
        /// SkillId, costs as in RefreshCost, then the node's video if it names one, or else its
        /// image.
        /// </summary>
        public void SetArtifactItem(ArtifactSkillItem item)
        {
            var node = item.Artifact.GetSkillNode(item.SkillNodeD.NodeName);
            if (node == null)
                return;

            // Unity's bool conversion skips a widget that is null or destroyed.
            if (_txtTitle)
            {
                _txtTitle.SetMultipleLText(XUtil.GetSkillNameLanguageId(node.SkillId));
            }

            if (_txtDescription)
            {
                _txtDescription.SetMultipleLText(XUtil.GetSkillDescriptionLanguageId(node.SkillId));
            }

            //更新消耗
            if (node != null)
            {
                RefreshActive(node.IsActivated);
            }

            //激活的时候,没有提示
            if (node == null || !node.IsActivated)
            {
                RefreshCostSoul(Singleton<SaveDataManager>.Instance.CurrProtagData.Soul, node.PriseInSoul);
                RefreshUnLock(XUtil.GetGGC().EssenceItemId, node.UnlockItemAmount, node.UnlockItemAmount_CanPian, node.UnlockItemAmount_JieKuai, node.UnlockItemAmount_JieJing);
            }

            // A video name takes priority. The bundle name comes from the artifact and the clip
            // name from the node.
            if (!string.IsNullOrEmpty(node.DescriptionVideoName))
            {
                RefreshVideo(item.Artifact.VideoBundleName, node.DescriptionVideoName);
            }
            else
            {
                RefreshImage(node.DescriptionImageName);
            }
        }

        void RefreshImage(string name)
        {
            // Emptying the pending name first makes a late OnVideoReturn for an earlier clip see a
            // mismatch and drop it.
            _currVideoName = string.Empty;

            _videoPlayer.gameObject.SetActive(false);
            _img.gameObject.SetActive(true);

            _img.OrderSetSprite(name);

            StopVideo();
        }

        void RefreshVideo(string bundleName, string videoName)
        {
            // A repeat request for the clip already loading returns here, so the load is not
            // restarted.
            if (string.Equals(_currVideoName, videoName))
                return;

            _currVideoName = videoName;

            _img.gameObject.SetActive(false);

            StopVideo();

            // StopVideo deactivates the player object, so it must be reactivated after that call
            // and before loading.
            _videoPlayer.gameObject.SetActive(true);
            SetupContent(bundleName, _currVideoName);
        }

        /// <summary>
        /// Stops playback, drops the clip and releases the render texture's contents. A
        /// targetTexture must be assigned, since Release is called on it directly.
        /// </summary>
        public void StopVideo()
        {
            _videoPlayer.Stop();
            _videoPlayer.clip = null;
            _videoPlayer.targetTexture.Release();
            _videoPlayer.gameObject.SetActive(false);
        }

        /// <summary>
        /// OnVideoReturn is the completion callback. Several loads can be in flight at once;
        /// OnVideoReturn tells them apart by clip name.
        /// </summary>
        void SetupContent(string bundleName, string videoName)
        {
            MonoBehaviourSingleton<PreloadAssetMono>.Instance.LoadAssetVideoFromBundle(bundleName, videoName, OnVideoReturn);
        }

        /// <summary>
        /// Only a clip whose name equals _currVideoName plays. A null clip, or one from an older
        /// request, clears the pending name and is discarded. For example, if node A and then node
        /// B are selected quickly and A's clip returns first, it does not match B's name and is
        /// dropped.
        /// </summary>
        void OnVideoReturn(string orderName, UnityEngine.Video.VideoClip clip)
        {
            Singleton<ManagerRoot>.Instance.GM.StopCoroutine(PlayVideo(clip));

            //角色切换等快速切换动画, 当前names不存在了
            if (clip == null || (clip != null && !string.Equals(clip.name, _currVideoName)))
            {
                _currVideoName = string.Empty;
                return;
            }

            // Runs on GM because ArtifactTxt is a plain class and cannot host coroutines.
            Singleton<ManagerRoot>.Instance.GM.StartCoroutine(PlayVideo(clip));
        }

        /// <summary>
        /// Prepare is asynchronous, so the loop yields one frame at a time until isPrepared. It
        /// then clears the pending name, so a later request for the same clip reloads it, and
        /// starts playback.
        /// </summary>
        System.Collections.IEnumerator PlayVideo(UnityEngine.Video.VideoClip clip)
        {
            _videoPlayer.source = UnityEngine.Video.VideoSource.VideoClip;
            _videoPlayer.clip = clip;

            _videoPlayer.Prepare();

            while (!_videoPlayer.isPrepared)
            {
                yield return null;
            }

            _currVideoName = string.Empty;
            _videoPlayer.Play();
        }
    }

    /// <summary>
    /// When set, HandleInputCommand logs every command it receives.
    /// </summary>
    public bool showDebug = false;

    /// <summary>
    /// Objects meant for one protagonist only. RefreshProtagSelect toggles each one by the current
    /// CharacterEnum and skips null entries.
    /// </summary>
    public List<GameObject> LYCActiveObjs;
    public List<GameObject> XHXActiveObjs;

    public GameObject SelectProtag;
    public GameObject SelectArtifact;

    /// <summary>
    /// One skill tree per protagonist. Both get the same callbacks in Awake, so switching
    /// protagonists needs no rewiring, but only the current one is shown and refreshed.
    /// </summary>
    public ProtagArtifactMain LYCArtifactMain;
    public ProtagArtifactMain XHXArtifactMain;

    /// <summary>
    /// Moved onto the selected control: half scale over artifact items, full scale over the upgrade
    /// button.
    /// </summary>
    public Transform SelectFx;
    public GameObject ActiveFx;
    public GameObject UpgradFx;
    public GameObject CanUpgradFx;

    /// <summary>
    /// lsMaxLevel parses this text with int.Parse, so it must hold a plain integer. AftetLevelUp
    /// writes it from CharLevel.
    /// </summary>
    XText m_AgentLevel = null;

    XTextMeshUGUI _needUpgradeSoul;
    XTextMeshUGUI _currentSoul;

    XButton _upgradeBtn;


    List<PropertyItem> m_propertyItemS = new List<PropertyItem>();

    ArtifactTxt _txtArtifact;

    /// <summary>
    /// Guards Awake so listeners are added only once.
    /// </summary>
    bool m_bInit = false;

    public Transform UnlockFxRoot;
    /// <summary>
    /// Taken from this GameObject. SycnUnlockFxPoints uses it to place unlock effects under
    /// UnlockFxRoot.
    /// </summary>
    ArtifactFxPool _artifactFxPool;

    /// <summary>
    /// Needs positive Soul and at least the next level's cost, so Soul 0 fails even when the cost
    /// is 0. It ignores the level cap, so callers pair it with lsMaxLevel.
    /// </summary>
    bool CanLevelUp()
    {
        return (Singleton<SaveDataManager>.Instance.CurrProtagData.Soul > 0) &&
            (Singleton<SaveDataManager>.Instance.CurrProtagData.Soul >= this.GetCurrExpUpgrade());
    }

    /// <summary>
    /// Reads the level from the displayed text, not the agent, so it reflects the last
    /// AftetLevelUp.
    /// </summary>
    bool lsMaxLevel()
    {
        return int.Parse(m_AgentLevel.text) >= Singleton<ManagerRoot>.Instance.GlobalCfg.LevelCapacity;
    }

    #region 监听

    /// <summary>
    /// All UI paths are fixed relative to this transform. The rows and the panel built here are
    /// reused on every show.
    /// </summary>
    void Awake()
    {
        if (m_bInit == false)
        {
            m_bInit = true;

            _artifactFxPool = GetComponent<ArtifactFxPool>();

            m_AgentLevel = this.transform.FindComponentAtPath<XText>("DownCanvas/RoleLevel");

            _needUpgradeSoul = transform.FindComponentAtPath<XTextMeshUGUI>("DownCanvas/ProtagRoot/NeedLevlUp/UpgradeSoul");
            _currentSoul = transform.FindComponentAtPath<XTextMeshUGUI>("DownCanvas/ProtagRoot/NeedLevlUp/CurrentSoul");

            m_propertyItemS.Add(new PropertyItem(this.transform.Find("DownCanvas/ProtagRoot/Health"), ElevelUpProp.HP));
            m_propertyItemS.Add(new PropertyItem(this.transform.Find("DownCanvas/ProtagRoot/Attack"), ElevelUpProp.Attack));

            _txtArtifact = new ArtifactTxt(this.transform.Find("DownCanvas/ArTxtRoot"));

            _upgradeBtn = transform.FindComponentAtPath<XButton>("BtnUpgrade");
            if (_upgradeBtn)
            {
                FirstSelectButton = _upgradeBtn;
                _upgradeBtn.onClick.AddListener(OnClickUpgrade);
                _upgradeBtn.AddOnSelectAct(OnSelectUpgrade);
            }

            LYCArtifactMain.AddSelectButtonAct((item) => { OnSelectArtifact(item); });
            XHXArtifactMain.AddSelectButtonAct((item) => { OnSelectArtifact(item); });

            LYCArtifactMain.AddClickButtonAct((item) => { OnClickArtifact(item); });
            XHXArtifactMain.AddClickButtonAct((item) => { OnClickArtifact(item); });

            var btnBack = transform.FindComponentAtPath<XButton>("DownCanvas/BtnBack_AND");
            if (btnBack)
                btnBack.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Polls CanLevelUp and lsMaxLevel every frame. The activeSelf checks call SetActive only when
    /// the state changes.
    /// </summary>
    void Update()
    {
        if (CanUpgradFx)
        {
            if (CanLevelUp() && !lsMaxLevel())
            {
                if (!CanUpgradFx.activeSelf)
                    CanUpgradFx.SetActive(true);
            }
            else
            {
                if (CanUpgradFx.activeSelf)
                    CanUpgradFx.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A successful activation replays ActiveFx at the item, plays a sound, refreshes the level and
    /// Soul texts and re-syncs unlock effects. Whether or not it succeeds, the current
    /// protagonist's tree and the cost panel are then redrawn.
    /// </summary>
    void OnClickArtifact(ArtifactSkillItem artItem)
    {
        if (artItem)
        {
            if (artItem.TryActiveSkill())
            {
                if (ActiveFx)
                {
                    ActiveFx.transform.position = artItem.transform.position;
                    // Turning the effect off and then on restarts it, even if it is still playing
                    // from a previous click.
                    ActiveFx.SetActive(false);
                    ActiveFx.SetActive(true);
                }

                Singleton<AudioManager>.Instance.PlayUISound(EUISound.AddSkillPoint);
                this.AftetLevelUp();

                SycnUnlockFxPoints();
            }

            //强制更新一次
            var protagData = Singleton<SaveDataManager>.Instance.CurrProtagData;
            if (protagData.CharacterEnum == EProtagnist.LuYunChuan)
            {
                if (LYCArtifactMain != null)
                    LYCArtifactMain.UpdateView();
            }
            else if (protagData.CharacterEnum == EProtagnist.XiaHouXue)
            {
                if (XHXArtifactMain != null)
                    XHXArtifactMain.UpdateView();
            }

            if (_txtArtifact != null)
                _txtArtifact.RefreshCost(artItem);
        }
    }

    /// <summary>
    /// Swaps the info area from protagonist stats to artifact details. _txtArtifact exists by now,
    /// because Awake creates it before registering this callback.
    /// </summary>
    void OnSelectArtifact(ArtifactSkillItem artItem)
    {
        if (SelectProtag)
        {
            SelectProtag.SetActive(false);
        }

        if (SelectArtifact)
        {
            SelectArtifact.SetActive(true);
        }

        _txtArtifact.SetArtifactItem(artItem);

        this.ActiveSelectFx(artItem, artItem.transform);
    }

    /// <summary>
    /// Reverse of OnSelectArtifact: shows the protagonist stats and puts the select effect at full
    /// scale on the upgrade button.
    /// </summary>
    void OnSelectUpgrade()
    {
        if (SelectProtag)
        {
            SelectProtag.SetActive(true);
        }

        if (SelectArtifact)
        {
            SelectArtifact.SetActive(false);
        }
        ActiveSelectFx(null, _upgradeBtn.transform);
    }

    /// <summary>
    /// artItem only decides the scale; transf gives the position.
    /// </summary>
    void ActiveSelectFx(ArtifactSkillItem artItem, Transform transf)
    {
        if (SelectFx)
        {
            SelectFx.position = transf.position;
            SelectFx.localScale = artItem == null ? Vector3.one : Vector3.one * 0.5f;
        }
    }
    #endregion

    #region 页面消息
    protected override void OnShow()
    {
        base.OnShow();

        // Protagonist-specific objects and tree come first, then the level, Soul and stat texts.
        this.RefreshProtagSelect();
        this.AftetLevelUp();
    }

    void RefreshProtagSelect()
    {
        var protagData = Singleton<SaveDataManager>.Instance.CurrProtagData;
        if (protagData != null)
        {
            foreach (var item in LYCActiveObjs)
            {
                if (item)
                {
                    item.SetActive(protagData.CharacterEnum == EProtagnist.LuYunChuan);
                }
            }

            foreach (var item in XHXActiveObjs)
            {
                if (item)
                {
                    item.SetActive(protagData.CharacterEnum == EProtagnist.XiaHouXue);
                }
            }
        }

        // Shows only the tree that matches CharacterEnum and syncs its unlock effects. Any other
        // enum value shows no tree.
        if (protagData.CharacterEnum == EProtagnist.LuYunChuan)
        {
            LYCArtifactMain.Show();
            SycnUnlockFxPoints();
        }
        else if (protagData.CharacterEnum == EProtagnist.XiaHouXue)
        {
            XHXArtifactMain.Show();
            SycnUnlockFxPoints();
        }
    }

    /// <summary>
    /// Hands the nodes that GetAllOkUnlockNodes returns for the current protagonist's tree to the
    /// pool. It is called after each action here that can change which nodes qualify.
    /// </summary>
    void SycnUnlockFxPoints()
    {
        var protagData = Singleton<SaveDataManager>.Instance.CurrProtagData;
        if (protagData != null)
        {
            if (protagData.CharacterEnum == EProtagnist.LuYunChuan)
            {
                var pointS = LYCArtifactMain.GetAllOkUnlockNodes();
                _artifactFxPool.SyncPoints(pointS, UnlockFxRoot);
            }
            else if (protagData.CharacterEnum == EProtagnist.XiaHouXue)
            {
                var pointS = XHXArtifactMain.GetAllOkUnlockNodes();
                _artifactFxPool.SyncPoints(pointS, UnlockFxRoot);
            }
        }
    }

    void StopFx()
    {
    }


    /// <summary>
    /// The cap is checked first, so a maxed character gets tip 1242 even with enough Soul. Below
    /// the cap it either spends the cost and adds one level, or shows tip 1243 when Soul is short.
    /// </summary>
    void OnClickUpgrade()
    {
        if (lsMaxLevel())
        {
            StopFx();
            UIManager.Instance.ShowTip(1242, _upgradeBtn);
        }
        else if (CanLevelUp())
        {
            var protagData = Singleton<SaveDataManager>.Instance.CurrProtagData;
            if (protagData != null)
            {
                switch (protagData.CharacterEnum)
                {
                    case EProtagnist.LuYunChuan:
                        {
                        }
                        break;
                    case EProtagnist.XiaHouXue:
                        {
                        }
                        break;
                }
            }

            UpgradFx.SetActive(false);
            // Turning the effect off and then on replays it from the start.
            UpgradFx.SetActive(true);
            // The cost is read before ModifyLevel, so it is the price for the current level: at
            // level 4 it is GetPlayerExp(4).
            Singleton<SaveDataManager>.Instance.CurrProtagData.ModifySoul(-this.GetCurrExpUpgrade());

            PlayerProperties playerProp = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.Properties as PlayerProperties;
            if (playerProp != null)
            {
                Singleton<SaveDataManager>.Instance.CurrProtagData.ModifyLevel(1, true);
                Singleton<AudioManager>.Instance.PlayUISound(EUISound.LevelUp);
            }

            this.AftetLevelUp();

            SycnUnlockFxPoints();
        }
        else
        {
            StopFx();
            UIManager.Instance.ShowTip(1243, _upgradeBtn);
        }
    }

    /// <summary>
    /// At or above the cap the required Soul shows 0, so current Soul is drawn CustomGray whenever
    /// it is not negative.
    /// </summary>
    void AftetLevelUp()
    {
        PlayerProperties playerProp = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.Properties as PlayerProperties;
        if (playerProp != null)
        {
            m_AgentLevel.SetNumber(playerProp.CharLevel);

            int needExp = GetCurrExpUpgrade();
            if (playerProp.CharLevel >= Singleton<ManagerRoot>.Instance.GlobalCfg.LevelCapacity)
            {
                needExp = 0;
            }

            _needUpgradeSoul.SetNumber(needExp);
            _currentSoul.SetNumber(Singleton<SaveDataManager>.Instance.CurrProtagData.Soul);
            _currentSoul.color = Singleton<SaveDataManager>.Instance.CurrProtagData.Soul >= needExp ? StaticColor.CustomGray : StaticColor.CustomRed;


            m_propertyItemS.ForEach(item => { item.UpdateView(); });
        }

        // Removes the Upgrade entry from GameInfo's module set once a level-up is not possible.
        // Nothing in this menu adds it back.
        if (!CanLevelUp() || lsMaxLevel())
        {
            Singleton<GameInfo>.Instance.RemoveModule(ENewModule.Upgrade);
        }
    }


    /// <summary>
    /// Cost of the next level, GetPlayerExp(CharLevel). It returns 0 when the agent has no
    /// PlayerProperties.
    /// </summary>
    int GetCurrExpUpgrade()
    {
        PlayerProperties playerProp = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.Properties as PlayerProperties;
        if (playerProp != null)
        {
            return Singleton<ManagerRoot>.Instance.GlobalCfg.GetPlayerExp(playerProp.CharLevel);
        }

        return 0;
    }

    /// <summary>
    /// Sums GetPlayerExp from startlv+increaseLv down to startlv+1. For startlv 3 and increaseLv 2
    /// it adds GetPlayerExp(5) and GetPlayerExp(4). Zero or negative increaseLv returns 0.
    /// </summary>
    int GetExpLevelUp(int startlv, int increaseLv)
    {
        int currExp = 0;
        while (increaseLv > 0)
        {
            currExp += Singleton<ManagerRoot>.Instance.GlobalCfg.GetPlayerExp(startlv + increaseLv);
            --increaseLv;
        }

        return currExp;
    }
    #endregion

    #region 操作消息
    /// <summary>
    /// Only a UI_Cancel press is handled here: it goes back to the previous UI, marks the command
    /// done and plays the back sound. Every command, handled or not, still reaches the base
    /// handler.
    /// </summary>
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        if (showDebug)
        {
            Debug.Log("RoleLevelUp=>" + inCmdState.InputCommand + "     " + inCmdState.InputState);
        }

        EInGameCommand cmd = inCmdState.InputCommand;
        switch (cmd)
        {
            case EInGameCommand.UI_Cancel:
                {
                    if (EInputState.Press == inCmdState.InputState)
                    {
                        UIManager.Instance.BackToPrevUI(this.UIType);
                        inCmdState.Do();

                        this.PlayBackAudio();
                    }
                }
                break;
        }

        base.HandleInputCommand(inCmdState);
    }

    #endregion

    /// <summary>
    /// Hides the one-shot effects so they are inactive the next time the menu opens.
    /// </summary>
    protected override void OnHide()
    {
        if (ActiveFx)
        {
            ActiveFx.SetActive(false);
        }

        if (UpgradFx)
        {
            UpgradFx.SetActive(false);
        }
    }
}

/// <summary>
/// Keeps subtitle entries of one ESubTitleType and shows the entry that covers a playback time.
/// Refresh sets the type and clears, AddSubtitle filters by type, and UpdateTime is polled with the
/// current time.
/// </summary>
public class VideoPlaySubtitle : MonoBehaviour
{
    XTextMeshUGUI _txtSubtitle;

    ESubTitleType _sutitleType;
    bool _bInitUI;
    List<JsonConfig.SubtitleItem> _lstSubtitles = new List<JsonConfig.SubtitleItem>();
    JsonConfig.SubtitleItem _currentSubtitle;

    void Awake()
    {
        InitiUI();
    }

    /// <summary>
    /// Called from Awake and from Clear, so Clear works even before Awake. The flag limits the
    /// lookup to one run.
    /// </summary>
    void InitiUI()
    {
        if (!_bInitUI)
        {
            _bInitUI = true;

            _txtSubtitle = GetComponent<XTextMeshUGUI>();
            _txtSubtitle.EmptyLText();
        }
    }

    public void Clear()
    {
        InitiUI();

        _lstSubtitles.Clear();

        _txtSubtitle.EmptyLText();
    }

    /// <summary>
    /// The type must be set before AddSubtitle calls, because entries of other types are rejected
    /// when added.
    /// </summary>
    public void Refresh(ESubTitleType subtitleType)
    {
        _sutitleType = subtitleType;
        Clear();
    }

    public void AddSubtitle(JsonConfig.SubtitleItem item)
    {
        if (item && item.ShowType == _sutitleType)
        {
            _lstSubtitles.Add(item);
        }
    }

    /// <summary>
    /// Both ends are inclusive, and FindLast makes the last added entry win on overlap: entries 1–3
    /// and 2–5 at time 2.5 show the second. At exactly HideTime the text is cleared and then set
    /// again by the inclusive match. With an empty list the text is left unchanged.
    /// </summary>
    public void UpdateTime(float playTime)
    {
        if (_lstSubtitles.Count > 0)
        {
            if (_currentSubtitle && playTime >= _currentSubtitle.HideTime)
            {
                _txtSubtitle.EmptyLText();
                _currentSubtitle = null;
            }

            _currentSubtitle = _lstSubtitles.FindLast(subtitle => { return (playTime >= subtitle.ShowTime && playTime <= subtitle.HideTime); });
            if (_currentSubtitle)
            {
                _txtSubtitle.SetMultipleLText(_currentSubtitle.SubtitleLId);
            }
        }
    }
}
