/*
 * Drives one row of the game options menu: a slider and a button found by child path, bound to the
 * EGameOption that Refresh assigns. Arrow presses go through ChangeLeft or ChangeRight, which flip
 * a toggle setting or step the difficulty, while slider drags go through OnValueChange. Both paths
 * end in UpdateOpenState, which reads the stored setting back into the slider position, the value
 * text and its color. Selecting the row by slider or button invokes the callback registered with
 * AddSelectAct; OptionGameMenu's callback then calls Select on every row to move the highlight.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 游戏设置栏选项基类 左右滑动选择该选项
/// </summary>
public class OptionGameItem : MonoBehaviour
{
    private XTextMeshUGUI _txtName;
    private XTextMeshUGUI _txtValue;
    private OptionGameMenu.EGameOption _currentOption;
    private XButton _button;
    private USlider _slider;
    /// <summary>
    /// Last toggle value read back by UpdateOpenState; only toggle options set it, and the
    /// difficulty row leaves it untouched.
    /// </summary>
    private bool _bIsOpen;
    private bool _bInitUI;
    private Image _imgSelect;
    private Action<OptionGameItem> _selectAct;

    private void Awake()
    {
        InitUI();
    }

    private void InitUI()
    {
        // Refresh calls this as well as Awake, because Unity does not run Awake on an inactive
        // object until it is first activated and a hidden row still needs its references; the flag
        // keeps the lookups and listener registrations from happening twice.
        if (!_bInitUI)
        {
            _bInitUI = true;
            _imgSelect = TransformExtend.FindComponentAtPath<Image>(transform, "Select");
            _txtName = TransformExtend.FindComponentAtPath<XTextMeshUGUI>(transform, "Name");
            _txtValue = TransformExtend.FindComponentAtPath<XTextMeshUGUI>(transform, "Value");
            _slider = TransformExtend.FindComponentAtPath<USlider>(transform, "Slider");
            // Whole numbers keep slider values at exact integers, so the equality tests against 0,
            // 1 and 2 and the 0.5 threshold in OnValueChange only ever see 0, 1 or 2.
            _slider.wholeNumbers = true;
            _slider.onValueChanged.AddListener(OnValueChange);
            // Both the slider and the row button report selection through OnSelectItem, so
            // focusing either one selects the row.
            _slider.AddOnSelectAct(OnSelectItem);
            _button = GetComponent<XButton>();
            _button.AddOnSelectAct(OnSelectItem);
        }
    }

    private void OnSelectItem()
    {
        if (_selectAct != null)
        {
            _selectAct(this);
        }
    }

    /// <summary>
    /// 用于父容器判断选中该选项选中后设置选中高亮状态
    /// </summary>
    public void AddSelectAct(Action<OptionGameItem> act)
    {
        // Removing first means calling this again with the same delegate still leaves one
        // subscription; when it was not subscribed, the removal has no effect.
        _selectAct -= act;
        _selectAct += act;
    }

    /// <summary>
    /// 使用滑动条拖动 响应值改变事件
    /// </summary>
    private void OnValueChange(float chValue)
    {
        bool isOpen;
        switch (_currentOption)
        {
            case OptionGameMenu.EGameOption.Difficulty:
                // With no current save data the difficulty is left alone and only UpdateOpenState
                // runs below.
                if (Singleton<SaveDataManager>.Instance.CurrGameData != null)
                {
                    int dif = Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.Difficulty;
                    // During battle any change is refused with tip 1437 and nothing is stored;
                    // UpdateOpenState at the end puts the slider back to the saved difficulty.
                    if (Singleton<BattleManager2D>.Instance.IsInBattle && chValue != dif)
                    {
                        Singleton<UIManager>.Instance.ShowInteractionTip(1437, _button, null, null, null);
                    }
                    else if (chValue == 0)
                    {
                        // Moving to 0 from another difficulty while HasBeenEasy is false only
                        // opens tip 1433, whose confirm callback SelectEasyDifficulty applies and
                        // saves the change; otherwise 0 is set at once and saved outside battle.
                        if (!Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.HasBeenEasy && dif != 0 && chValue == 0)
                        {
                            Singleton<UIManager>.Instance.ShowInteractionTip(1433, _button, SelectEasyDifficulty, null, null);
                        }
                        else
                        {
                            Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.SetDifficulty(0);
                            if (!Singleton<BattleManager2D>.Instance.IsInBattle)
                            {
                                Singleton<SaveDataManager>.Instance.SaveCurrentData();
                            }
                        }
                    }
                    else if (chValue == 1)
                    {
                        // Values 1 and 2 are written straight to the character data with no
                        // confirmation tip.
                        Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.SetDifficulty(1);
                    }
                    else if (chValue == 2)
                    {
                        Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.SetDifficulty(2);
                    }
                }
                break;
            case OptionGameMenu.EGameOption.Player:
                // Toggle rows use slider 0 for off and 1 for on; the 0.5 threshold turns the value
                // into a bool, so 1 gives true and 0 gives false.
                isOpen = chValue > 0.5f;
                Singleton<SaveDataManager>.Instance.GameSettings.ShowPlayer = isOpen;
                break;
            case OptionGameMenu.EGameOption.MobHp:
                isOpen = chValue > 0.5f;
                Singleton<SaveDataManager>.Instance.GameSettings.ShowMobHUD = isOpen;
                break;
            case OptionGameMenu.EGameOption.BossHp:
                isOpen = chValue > 0.5f;
                Singleton<SaveDataManager>.Instance.GameSettings.ShowBossHUD = isOpen;
                break;
            case OptionGameMenu.EGameOption.Damage:
                isOpen = chValue > 0.5f;
                Singleton<UIBattle>.Instance.ShowDamageFloatNumber = isOpen;
                break;
            case OptionGameMenu.EGameOption.Recover:
                isOpen = chValue > 0.5f;
                Singleton<UIBattle>.Instance.ShowHealFloatNumber = isOpen;
                break;
            case OptionGameMenu.EGameOption.CameraShake:
                isOpen = chValue > 0.5f;
                Singleton<SaveDataManager>.Instance.GameSettings.EnableCameraShake = isOpen;
                break;
            case OptionGameMenu.EGameOption.GamepadShake:
                isOpen = chValue > 0.5f;
                Singleton<SaveDataManager>.Instance.GameSettings.EnableGamepadShake = isOpen;
                break;
            case OptionGameMenu.EGameOption.Soul:
                isOpen = chValue > 0.5f;
                Singleton<UIBattle>.Instance.ShowSoulFloatNumber = isOpen;
                break;
            case OptionGameMenu.EGameOption.Buff:
                isOpen = chValue > 0.5f;
                Singleton<SaveDataManager>.Instance.GameSettings.ShowBuffOptionMark = isOpen;
                break;
            case OptionGameMenu.EGameOption.ShowVideoMode:
                isOpen = chValue > 0.5f;
                Singleton<SaveDataManager>.Instance.GameSettings.ShowVideoMode = isOpen;
                break;
        }
        // Re-reads the stored state so the slider and text match what was actually kept, including
        // after a refused or still pending difficulty change.
        UpdateOpenState();
    }

    /// <summary>
    /// 刷新选项状态 使用于每次打开显示的时候
    /// </summary>
    public void Refresh(OptionGameMenu.EGameOption option)
    {
        // The option must be set before RefreshVisible and UpdateOpenState, as both branch on it.
        _currentOption = option;
        InitUI();
        RefreshVisible();
        // An inactive row, such as the difficulty row outside normal mode, skips the read-back.
        if (gameObject.activeSelf)
        {
            UpdateOpenState();
        }
    }

    private void RefreshVisible()
    {
        if (_currentOption == OptionGameMenu.EGameOption.Difficulty)
        {
            // The difficulty row is shown only in normal mode; other options never change
            // visibility here.
            gameObject.SetActive(Singleton<GameInfo>.Instance.IsNormalMode);
        }
    }

    private bool ValidOptionDifficulty()
    {
        // Gates the difficulty display in UpdateOpenState so difficulty data is read only in
        // normal mode.
        return _currentOption == OptionGameMenu.EGameOption.Difficulty && Singleton<GameInfo>.Instance.IsNormalMode;
    }

    /// <summary>
    /// 按下左方向键调用
    /// </summary>
    public void ChangeLeft()
    {
        ChangeOpenState(false);
        UpdateOpenState();
    }

    /// <summary>
    /// 按下右方向键调用
    /// </summary>
    public void ChangeRight()
    {
        ChangeOpenState(true);
        UpdateOpenState();
    }

    /// <summary>
    /// 切换选项打开状态
    /// </summary>
    private void ChangeOpenState(bool isRight)
    {
        // For toggle options the direction is ignored and the setting is simply flipped; only the
        // difficulty case passes isRight on to XUtil.NextDifficulty.
        switch (_currentOption)
        {
            case OptionGameMenu.EGameOption.Difficulty:
                if (Singleton<BattleManager2D>.Instance.IsInBattle)
                {
                    Singleton<UIManager>.Instance.ShowInteractionTip(1437, _button, null, null, null);
                }
                else
                {
                    int dif = Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.Difficulty;
                    // The next difficulty comes from XUtil.NextDifficulty, given the current value
                    // and the direction; stepping down to 0 goes through the same HasBeenEasy
                    // confirmation as a slider drag.
                    int newDifficulty = XUtil.NextDifficulty((EDifficultyType)dif, isRight);

                    if (!Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.HasBeenEasy && dif != 0 && newDifficulty == 0)
                    {
                        Singleton<UIManager>.Instance.ShowInteractionTip(1433, _button, SelectEasyDifficulty, null, null);
                    }
                    else
                    {
                        Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.SetDifficulty(newDifficulty);
                        if (!Singleton<BattleManager2D>.Instance.IsInBattle)
                        {
                            Singleton<SaveDataManager>.Instance.SaveCurrentData();
                        }
                    }
                }
                break;
            case OptionGameMenu.EGameOption.Player:
                Singleton<SaveDataManager>.Instance.GameSettings.ShowPlayer = !Singleton<SaveDataManager>.Instance.GameSettings.ShowPlayer;
                break;
            case OptionGameMenu.EGameOption.MobHp:
                Singleton<SaveDataManager>.Instance.GameSettings.ShowMobHUD = !Singleton<SaveDataManager>.Instance.GameSettings.ShowMobHUD;
                break;
            case OptionGameMenu.EGameOption.BossHp:
                Singleton<SaveDataManager>.Instance.GameSettings.ShowBossHUD = !Singleton<SaveDataManager>.Instance.GameSettings.ShowBossHUD;
                break;
            case OptionGameMenu.EGameOption.Damage:
                Singleton<UIBattle>.Instance.ShowDamageFloatNumber = !Singleton<UIBattle>.Instance.ShowDamageFloatNumber;
                break;
            case OptionGameMenu.EGameOption.Recover:
                Singleton<UIBattle>.Instance.ShowHealFloatNumber = !Singleton<UIBattle>.Instance.ShowHealFloatNumber;
                break;
            case OptionGameMenu.EGameOption.CameraShake:
                Singleton<SaveDataManager>.Instance.GameSettings.EnableCameraShake = !Singleton<SaveDataManager>.Instance.GameSettings.EnableCameraShake;
                break;
            case OptionGameMenu.EGameOption.GamepadShake:
                Singleton<SaveDataManager>.Instance.GameSettings.EnableGamepadShake = !Singleton<SaveDataManager>.Instance.GameSettings.EnableGamepadShake;
                break;
            case OptionGameMenu.EGameOption.Soul:
                Singleton<UIBattle>.Instance.ShowSoulFloatNumber = !Singleton<UIBattle>.Instance.ShowSoulFloatNumber;
                break;
            case OptionGameMenu.EGameOption.Buff:
                Singleton<SaveDataManager>.Instance.GameSettings.ShowBuffOptionMark = !Singleton<SaveDataManager>.Instance.GameSettings.ShowBuffOptionMark;
                break;
            case OptionGameMenu.EGameOption.ShowVideoMode:
                Singleton<SaveDataManager>.Instance.GameSettings.ShowVideoMode = !Singleton<SaveDataManager>.Instance.GameSettings.ShowVideoMode;
                break;
        }
    }

    /// <summary>
    /// 选择简单难度
    /// </summary>
    private void SelectEasyDifficulty()
    {
        // Runs as the confirm callback of tip 1433, so easy difficulty is applied only after the
        // player agrees; it refreshes the row itself because the earlier UpdateOpenState ran while
        // the change was still pending.
        Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.SetDifficulty(0);
        if (!Singleton<BattleManager2D>.Instance.IsInBattle)
        {
            Singleton<SaveDataManager>.Instance.SaveCurrentData();
        }
        UpdateOpenState();
    }

    /// <summary>
    /// 刷新选项是否打开状态 以刷新UI显示状态
    /// </summary>
    private void UpdateOpenState()
    {
        if (_currentOption == OptionGameMenu.EGameOption.Difficulty)
        {
            // When the difficulty row is not valid, outside normal mode, the slider and text are
            // left as they were.
            if (ValidOptionDifficulty())
            {
                float fValue = 0;
                EDifficultyType difficulty = (EDifficultyType)Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.Difficulty;
                // Easy, Normal and Difficulty map to slider positions 0, 1 and 2, matching the
                // values OnValueChange accepts; any other enum value keeps position 0.
                switch (difficulty)
                {
                    case EDifficultyType.Easy:
                        fValue = 0;
                        break;
                    case EDifficultyType.Normal:
                        fValue = 1;
                        break;
                    case EDifficultyType.Difficulty:
                        fValue = 2;
                        break;
                }
                // The maximum is set to 2 before the value is assigned, so position 2 falls inside
                // the slider range; toggle rows do not set it.
                this._slider.maxValue = 2;
                this._slider.value = fValue;
                this._txtValue.SetMultipleLText(XUtil.GetDifficultyMLId(difficulty));
                this._txtValue.color = Color.white;
            }
        }
        else
        {
            switch (_currentOption)
            {
                case OptionGameMenu.EGameOption.Player:
                    _bIsOpen = Singleton<SaveDataManager>.Instance.GameSettings.ShowPlayer;
                    break;
                case OptionGameMenu.EGameOption.MobHp:
                    _bIsOpen = Singleton<SaveDataManager>.Instance.GameSettings.ShowMobHUD;
                    break;
                case OptionGameMenu.EGameOption.BossHp:
                    _bIsOpen = Singleton<SaveDataManager>.Instance.GameSettings.ShowBossHUD;
                    break;
                case OptionGameMenu.EGameOption.Damage:
                    _bIsOpen = Singleton<UIBattle>.Instance.ShowDamageFloatNumber;
                    break;
                case OptionGameMenu.EGameOption.Recover:
                    _bIsOpen = Singleton<UIBattle>.Instance.ShowHealFloatNumber;
                    break;
                case OptionGameMenu.EGameOption.CameraShake:
                    _bIsOpen = Singleton<SaveDataManager>.Instance.GameSettings.EnableCameraShake;
                    break;
                case OptionGameMenu.EGameOption.GamepadShake:
                    _bIsOpen = Singleton<SaveDataManager>.Instance.GameSettings.EnableGamepadShake;
                    break;
                case OptionGameMenu.EGameOption.Soul:
                    _bIsOpen = Singleton<UIBattle>.Instance.ShowSoulFloatNumber;
                    break;
                case OptionGameMenu.EGameOption.Buff:
                    _bIsOpen = Singleton<SaveDataManager>.Instance.GameSettings.ShowBuffOptionMark;
                    break;
                case OptionGameMenu.EGameOption.ShowVideoMode:
                    _bIsOpen = Singleton<SaveDataManager>.Instance.GameSettings.ShowVideoMode;
                    break;
            }
            // Toggle rows show slider 1 and text 1223 in white when on, and slider 0 and text 1224
            // in CustomGray when off.
            _slider.value = _bIsOpen ? 1 : 0;
            _txtValue.SetMultipleLText(_bIsOpen ? 1223 : 1224);
            _txtValue.color = _bIsOpen ? Color.white : StaticColor.CustomGray;
        }
    }

    /// <summary>
    /// 选中该选项高亮状态
    /// </summary>
    public void Select(OptionGameItem item)
    {
        // The menu calls this on every row with the selected one, so the matching row gets the
        // larger 25 size, a white name and the highlight image, while the rest drop to 22, gray
        // and no highlight.
        bool isSelect = this == item;
        if (isSelect)
        {
            this._txtName.SetFontSize(25);
            this._txtName.color = Color.white;
            this._imgSelect.enabled = true;
        }
        else
        {
            this._txtName.SetFontSize(22);
            this._txtName.color = StaticColor.CustomGray;
            this._imgSelect.enabled = false;
        }
    }
}
