/*
 * Runs a menu of up to six entries (level up, add potion, transfer, instance, supply, exercise),
 * each a FaneItem wrapping a child button found under Root. InitView runs once, creating items
 * only for children that exist and routing their clicks and selections to OnClickItem and
 * OnSelectItem. OnShow updates the tips, sets which entries are visible, restores a selection and
 * flags new modules. A click either spends save data directly (refilling potions for souls,
 * turning essence into souls), switches to the exercise page, or opens another menu. OnHide saves
 * the data when not in battle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FaneMenu : MenuBase {

    private readonly List<FaneItem> _faneItems = new List<FaneItem>();

    private GameObject _AddPotionTipObj;
    private GameObject _SupplyTipObj;
    private XTextMeshUGUI _txtAddPotion;
    private XTextMeshUGUI _txtSupply;
    private XTextMeshUGUI _txtMaterialNum;
    private XTextMeshUGUI _txtSoulNum;
    /// <summary>
    /// The item last clicked, which OnShow reselects. Cancel, escape and the exercise click clear
    /// it, so the default choice is used instead.
    /// </summary>
    private FaneItem _lastSelectItem;

    private Transform _tfLevelUp;
    private Transform _tfAddPotion;
    private Transform _tfInstrance;
    private Transform _tfSupply;
    private Transform _tfExercise;
    private Transform _tfTransfer;
    private bool m_bInitView;

    private void Awake() {
    }

    private bool _activeTransfer;

    /// <summary>
    /// Before InitView has run the transforms are not found yet, so the flag is only stored and
    /// OnShow applies it.
    /// </summary>
    public void SetTransfer(bool active) {
        _activeTransfer = active;

        if (m_bInitView) {
            RefreshLevelModeUI();
        }
    }

    protected override void OnShow() {
        InitView();
        UpdateAddPotionTip();
        UpdateSupplyTip();
        RefreshLevelModeUI();
        _faneItems.ForEach((item) => { item.Refresh(); });

        // Selection priority is the last clicked item, then the level-up item, then the menu's
        // FirstSelectButton.
        if (_lastSelectItem != null) {
            _lastSelectItem.Select();
        } else {
            FaneItem firstPreSelectedItem = _faneItems.Find(item => item != null && item.MenuExtends == EFaneMenuExtends.RoleLevelUp);

            if (firstPreSelectedItem != null) {
                firstPreSelectedItem.Select();
            } else if (FirstSelectButton != null) {
                FirstSelectButton.Select();
            }
        }

        CheckNewModule();
    }

    private void CheckNewModule() {
        bool isProtagCanLevelUp = false;
        PlayerProperties player = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.Properties as PlayerProperties;
        if (player != null) {
            // Level-up counts as possible when souls are above zero and at least the exp for the
            // current level. For example, at level 3 needing 100, 120 souls qualify.
            isProtagCanLevelUp = Singleton<SaveDataManager>.Instance.CurrProtagData.Soul > 0
                                 && Singleton<SaveDataManager>.Instance.CurrProtagData.Soul >= Singleton<ManagerRoot>.Instance.GlobalCfg.GetPlayerExp(player.CharLevel);
        }

        // The short-circuit reads player.CharLevel only when isProtagCanLevelUp is true, which
        // requires a non-null player. LevelCapacity caps the flag.
        if (isProtagCanLevelUp && player.CharLevel < Singleton<ManagerRoot>.Instance.GlobalCfg.LevelCapacity) {
            Singleton<GameInfo>.Instance.AddNewModule(ENewModule.Upgrade);
        }

        if (Singleton<SaveDataManager>.Instance.CurrProtagData.IsFirstExercise) {
            Singleton<GameInfo>.Instance.AddNewModule(ENewModule.Exercise);
        }

        //instance room check.
        List<int> hideInstances = Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.HideInstances;
        // Instances listed as hidden in the save lose their new-instance marker each time the menu
        // shows.
        foreach (var instanceId in hideInstances) {
            Singleton<GameInfo>.Instance.RemoveNewInstance(instanceId);
        }
    }

    private void RefreshLevelModeUI() {
        // In TA mode the instance, exercise and transfer entries are hidden; transfer also needs
        // SetTransfer(true).
        bool instAct = (!Singleton<GameInfo>.Instance.IsTAMode);
        bool exerAct = (!Singleton<GameInfo>.Instance.IsTAMode);
        bool transAct = (!Singleton<GameInfo>.Instance.IsTAMode) && _activeTransfer;

        if (_tfInstrance != null) {
            _tfInstrance.gameObject.SetActive(instAct);
        }

        if (_tfExercise != null) {
            _tfExercise.gameObject.SetActive(exerAct);
        }

        if (_tfTransfer != null) {
            _tfTransfer.gameObject.SetActive(transAct);
        }

        // Add potion is shown only when this menu is opened as the FaneMenu type itself.
        bool addPotionAct = UIType == EMenuType.FaneMenu;
        if (_tfAddPotion != null) {
            _tfAddPotion.gameObject.SetActive(addPotionAct);
        }

        //cant open now. 
        if (_tfSupply != null) {
            _tfSupply.gameObject.SetActive(false);
        }
    }

    private void InitView() {
        if (m_bInitView) {
            return;
        }

        m_bInitView = true;
        _tfLevelUp = transform.Find("Root/LevelUp");
        _tfAddPotion = transform.Find("Root/AddPotion");
        _tfInstrance = transform.Find("Root/Instance");
        _tfSupply = transform.Find("Root/Supply");
        _tfExercise = transform.Find("Root/Exercise");
        _tfTransfer = transform.Find("Root/Transfer");
        // Only children that exist become items, so _faneItems can hold fewer than six; its order
        // follows these calls.
        CreateFaneItem(_tfLevelUp, EFaneMenuExtends.RoleLevelUp);
        CreateFaneItem(_tfAddPotion, EFaneMenuExtends.AddPotion);
        CreateFaneItem(_tfTransfer, EFaneMenuExtends.RoleTransfer);
        CreateFaneItem(_tfInstrance, EFaneMenuExtends.RoleInstace);
        CreateFaneItem(_tfSupply, EFaneMenuExtends.RoleSupply);
        CreateFaneItem(_tfExercise, EFaneMenuExtends.Exercise);
        _faneItems.ForEach((item) => {
            if (item != null) {
                item.AddClickAction(OnClickItem);
                item.AddSelectAction(OnSelectItem);
            }
        });

        _AddPotionTipObj = transform.Find("Root/AddPotion/AddPotionTip").gameObject;
        _SupplyTipObj = transform.Find("Root/Supply/SupplyTip").gameObject;
        _txtAddPotion = transform.FindComponentAtPath<XTextMeshUGUI>("Root/AddPotion/AddPotionTip/Content");
        _txtSupply = transform.FindComponentAtPath<XTextMeshUGUI>("Root/Supply/SupplyTip/Content");
        _txtMaterialNum = transform.FindComponentAtPath<XTextMeshUGUI>("Root/Supply/SupplyTip/MaterialNum");
        _txtSoulNum = transform.FindComponentAtPath<XTextMeshUGUI>("Root/Supply/SupplyTip/SoulNum");
        // Both tips start hidden, and OnSelectItem shows the one matching the selected entry.
        _AddPotionTipObj.gameObject.SetActive(false);
        _SupplyTipObj.gameObject.SetActive(false);
    }

    /// <summary>
    /// The parameter hides the component's own transform inside this method.
    /// </summary>
    private void CreateFaneItem(Transform transform, EFaneMenuExtends extend) {
        if (transform != null) {
            _faneItems.Add(new FaneItem(transform, extend));
        }
    }

    private void OnClickItem(FaneItem item) {
        // Items made inactive through SetParameter ignore clicks.
        if (item == null || item.InActive) {
            return;
        }

        _lastSelectItem = item;

        if (item.MenuExtends == EFaneMenuExtends.AddPotion) {
            if (CheckAddPotion()) {
                int exSupplies = Singleton<SaveDataManager>.Instance.CurrProtagData.ExSupplies;
                // With ExSupplies at zero, the refill first goes through interaction tip 1362,
                // which receives ClickAddPotion as its callback. Later refills run at once.
                if (exSupplies == 0) {
                    Singleton<UIManager>.Instance.ShowInteractionTip(1362, _lastSelectItem.ItemButton, ClickAddPotion);
                } else {
                    ClickAddPotion();
                }
            }
        } else if (item.MenuExtends == EFaneMenuExtends.RoleSupply) {
            ClickSupply();
        } else if (item.MenuExtends == EFaneMenuExtends.Exercise) {
            // Cleared so the menu does not reselect exercise later. The new-module mark and the
            // first-exercise flag are dropped as the page transfer starts.
            _lastSelectItem = null;
            Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.Exercise);
            Singleton<StageManager>.Instance.TransferToPage(XUtil.GetGGC().ExercisePageId, XUtil.GetGGC().ExercisePort);
            Singleton<GameInfo>.Instance.RemoveModule(ENewModule.Exercise);
            Singleton<SaveDataManager>.Instance.CurrProtagData.IsFirstExercise = false;
        } else {
            // Of the remaining entries, only level up, transfer and instance map to a menu;
            // GetMenuType returns None for any other value.
            Singleton<UIManager>.Instance.ShowUI(GetMenuType(item.MenuExtends));
        }
    }

    private bool CheckAddPotion() {
        bool isKeeping = true;

        int curPotion = Singleton<SaveDataManager>.Instance.CurrProtagData.PotionCount;
        // At or above capacity, tip 1252 is shown and the refill is refused.
        if (curPotion >= Singleton<ManagerRoot>.Instance.GlobalCfg.PotionCapacity) {
            Singleton<UIManager>.Instance.ShowTip(1252, _lastSelectItem.ItemButton);
            isKeeping = false;
        }

        return isKeeping;
    }

    private void ClickAddPotion() {
        var player = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.Properties as PlayerProperties;
        if (player != null) {
            int curPotion = Singleton<SaveDataManager>.Instance.CurrProtagData.PotionCount;
            int addPotion = Singleton<ManagerRoot>.Instance.GlobalCfg.GetOverSupplyCost(player.CharLevel);

            int haveSouls = Singleton<SaveDataManager>.Instance.CurrProtagData.Soul;

            if (curPotion < Singleton<ManagerRoot>.Instance.GlobalCfg.PotionCapacity) {
                // Potions reported as added are capacity minus current, while the soul charge is
                // the level's cost capped at the souls held. Example: capacity 5, 2 potions, cost
                // 300, 200 souls: souls drop by 200 to 0, potions become 5 and the message shows
                // 3.
                int trueAdd = Mathf.Max(0, Singleton<ManagerRoot>.Instance.GlobalCfg.PotionCapacity - curPotion);

                Singleton<SaveDataManager>.Instance.CurrProtagData.ModifySoul(haveSouls >= addPotion ? -addPotion : -haveSouls);
                Singleton<SaveDataManager>.Instance.CurrProtagData.SetPotionCount(Singleton<ManagerRoot>.Instance.GlobalCfg.PotionCapacity);
                // Counts refills in the save and in a platform stat; the saved count decides
                // whether the next refill goes through the interaction tip.
                Singleton<SaveDataManager>.Instance.CurrProtagData.ExSupplies += 1;
                Singleton<PlatformManager>.Instance.IncreaseStat(EStat.NumExSupplies, 1);

                UpdateAddPotionTip();
                StoryItem storyData = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItem(XUtil.GetGGC().PotionItemId);
                if (storyData != null) {
                    var itemMsg = new ShowMessageWindow.ItemMessage(storyData.IconName, trueAdd, storyData.NameId, storyData.DescriptionId, 0);
                    // AfterAddPotionTip is passed as the callback; it reselects and highlights the
                    // last clicked button.
                    Singleton<UIManager>.Instance.ShowMessageOfItem(itemMsg, AfterAddPotionTip);
                }
            } else {
                Singleton<UIManager>.Instance.ShowTip(1249, _lastSelectItem.ItemButton);
            }
        }
    }

    private void AfterAddPotionTip() {
        if (_lastSelectItem.ItemButton != null) {
            _lastSelectItem.ItemButton.Select();
            _lastSelectItem.ItemButton.ForceHighlight();
        }
    }

    private void ClickSupply() {
        // Each click converts one essence into SoulOneMaterial souls. With no essence, tip 1409 is
        // shown instead.
        int matiral = Singleton<SaveDataManager>.Instance.CurrProtagData.Essence;
        int transSouls = XUtil.GetGGC().SoulOneMaterial;

        if (matiral > 0) {
            Singleton<AudioManager>.Instance.PlaySoundClip("Sound_UI_Lingyun", XUtil.GetUIAudioABName());
            //different with add potion.
            Singleton<SaveDataManager>.Instance.CurrProtagData.Essence--;
            Singleton<SaveDataManager>.Instance.CurrProtagData.ModifySoul(transSouls);
            //ui
            UpdateSupplyTip();
        } else {
            Singleton<UIManager>.Instance.ShowTip(1409, _lastSelectItem.ItemButton);
        }
    }

    private void OnSelectItem(FaneItem item) {
        if (item == null) {
            return;
        }

        if (_AddPotionTipObj) {
            // Each tip is visible only while its own entry is the selected one.
            _AddPotionTipObj.gameObject.SetActive(item.MenuExtends == EFaneMenuExtends.AddPotion);
        }

        if (_SupplyTipObj) {
            _SupplyTipObj.gameObject.SetActive(item.MenuExtends == EFaneMenuExtends.RoleSupply);
        }
    }

    private void UpdateAddPotionTip() {
        var player = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.Properties as PlayerProperties;
        if (player != null) {
            int addPotion = Singleton<ManagerRoot>.Instance.GlobalCfg.GetOverSupplyCost(player.CharLevel);

            int haveSouls = Singleton<SaveDataManager>.Instance.CurrProtagData.Soul;
            // Tip 1253 receives the cost that would be charged (capped by souls held), the potion
            // capacity and the current souls.
            _txtAddPotion.SetMultipleLText(1253, MultipleLanguageParam.GetNumber(
                haveSouls >= addPotion ? addPotion : haveSouls,
                Singleton<ManagerRoot>.Instance.GlobalCfg.PotionCapacity,
                Singleton<SaveDataManager>.Instance.CurrProtagData.Soul
                ));
        }
    }

    private void UpdateSupplyTip() {
        int matiral = Singleton<SaveDataManager>.Instance.CurrProtagData.Essence;
        int souls = Singleton<SaveDataManager>.Instance.CurrProtagData.Soul;
        // Refreshed after each conversion so the tip's essence and soul counts match the save
        // data.
        _txtSupply.SetMultipleLText(1408,
            MultipleLanguageParam.GetNumber(XUtil.GetGGC().SoulOneMaterial)
        );
        _txtMaterialNum.SetNumber(matiral);
        _txtSoulNum.SetNumber(souls);
    }

    private EMenuType GetMenuType(EFaneMenuExtends menuExtends) {
        switch (menuExtends) {
            case EFaneMenuExtends.RoleLevelUp:
                return EMenuType.RoleLevelUpMenu;
            case EFaneMenuExtends.RoleTransfer:
                return EMenuType.RoleMapMenu;
            case EFaneMenuExtends.RoleInstace:
                return EMenuType.RoleInstanceMenu;
        }

        return EMenuType.None;
    }

    public override void SetParameter(EUIParameterType type, string value) {
        switch (type) {
            case EUIParameterType.Btn_Disenable:
                // The value is a comma-separated list of item name texts. An item becomes inactive
                // when its name equals any entry, and every unlisted item becomes active again.
                // For example, "A,B" grays the items named A or B and restores the rest.
                string[] valueArray = value.Split(',');
                _faneItems.ForEach((item) => {
                    bool inActive = false;
                    for (int i = 0; i < valueArray.Length; i++) {
                        inActive |= string.Equals(item.NameTxt.text, valueArray[i]);
                    }

                    item.SetInActive(inActive);
                });
                break;
        }
    }

    public override void HandleInputCommand(InputCommandState inCmdState) {
        if (inCmdState.InputState == EInputState.Press) {
            switch (inCmdState.InputCommand) {
                case EInGameCommand.UI_Cancel:
                case EInGameCommand.UI_Escape:
                    // Clearing the last click makes the next OnShow fall back to the default
                    // selection.
                    _lastSelectItem = null;
                    break;
            }
        }

        base.HandleInputCommand(inCmdState);
    }

    protected override void OnHide() {
        base.OnHide();

        // Save data is written on hide only outside battle.
        if (!Singleton<BattleManager2D>.Instance.IsInBattle) {
            Singleton<SaveDataManager>.Instance.SaveCurrentData();
        }
    }

    /// <summary>
    /// Wraps one menu button. It forwards clicks and selections to the registered callbacks and
    /// swaps the name's size and color between selected and deselected looks.
    /// </summary>
    public class FaneItem {
        public EFaneMenuExtends MenuExtends { get; private set; }
        public bool InActive { get; private set; }

        public XTextMeshUGUI NameTxt { get; private set; }
        public XButton ItemButton { get; private set; }

        private Action<FaneItem> _clickAct;
        private Action<FaneItem> _selectAct;

        public FaneItem(Transform itemTrans, EFaneMenuExtends extends) {
            MenuExtends = extends;
            if (itemTrans) {
                ItemButton = itemTrans.GetComponent<XButton>();
                NameTxt = itemTrans.FindComponentAtPath<XTextMeshUGUI>("Name");

                if (MenuExtends == EFaneMenuExtends.RoleSupply) {
                    // The supply button skips the default click sound; ClickSupply plays its own
                    // sound only when essence is converted.
                    ItemButton.PlaySoundOnClick = false;
                }

                ItemButton.onClick.AddListener(OnClickFane);
                ItemButton.AddOnSelectAct(OnSelectItem);
                ItemButton.AddOnDeselectAct(OnDeselectFx);
                // Items start in the deselected look.
                OnDeselectFx();
            }
        }

        public void AddClickAction(Action<FaneItem> act) {
            // Removing before adding keeps a repeated registration of the same delegate from
            // firing twice.
            _clickAct -= act;
            _clickAct += act;
        }

        public void AddSelectAction(Action<FaneItem> act) {
            _selectAct -= act;
            _selectAct += act;
        }

        public void SetInActive(bool inActive) {
            InActive = inActive;
            // Inactive names get the gray-scale material.
            NameTxt.material = inActive ? UIManager.UIGrayScaleMaterial : null;
        }

        public void Refresh() {
            OnDeselectFx();
        }

        public void Select() {
            ItemButton.Select();
            ItemButton.ForceHighlight();

            if (ItemButton.SelectionShow) {
                ItemButton.SelectionShow.SetActive(true);
            }

            // Runs the select callbacks and the selected look directly, in addition to selecting
            // the button itself.
            OnSelectItem();
        }

        private void OnClickFane() {
            if (_clickAct != null) {
                _clickAct(this);
            }
        }

        private void OnSelectItem() {
            if (_selectAct != null) {
                _selectAct(this);
            }

            // Selected names use size 25, or 35 on CN; OnDeselectFx uses 21, or 27 on CN.
            int FontSize = 25;
            if (StaticPlatform.IsCN) {
                FontSize = 35;
            }

            NameTxt.SetFontSize(FontSize);
            NameTxt.color = Color.white;
        }

        private void OnDeselectFx() {
            int FontSize = 21;
            if (StaticPlatform.IsCN) {
                FontSize = 27;
            }

            NameTxt.SetFontSize(FontSize);
            NameTxt.color = StaticColor.CustomGray;
        }
    }
}
