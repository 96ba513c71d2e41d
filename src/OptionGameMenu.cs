/*
 * Builds the game options screen from eleven OptionGameItem rows found by fixed child paths, keeps
 * them in a list and registers OnSelectItem as each row's selection callback. Each time the menu
 * is shown, every row is refreshed with its option so it reflects current settings. Left and right
 * presses go to whichever row reported selection last, and that row changes its own setting.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 游戏选项设置界面
/// </summary>
public class OptionGameMenu : MenuBase
{
    /// <summary>
    /// Refresh gives each row one of these values; None is not assigned to any row here.
    /// </summary>
    public enum EGameOption
    {
        None,
        Difficulty,
        Player,
        MobHp,
        BossHp,
        Damage,
        Recover,
        Soul,
        Buff,
        CameraShake,
        GamepadShake,
        ShowVideoMode,
    }

    private OptionGameItem _itemDifficulty;
    private OptionGameItem _itemPlayer;
    private OptionGameItem _itemMobHp;
    private OptionGameItem _itemBossHp;
    private OptionGameItem _itemDamage;
    private OptionGameItem _itemRecover;
    private OptionGameItem _itemSoul;
    private OptionGameItem _itemBuff;
    private OptionGameItem _itemCameraShake;
    private OptionGameItem _itemGamepadShake;
    private OptionGameItem _itemVideoMode;
    /// <summary>
    /// The row that reported selection last; it is null until a row is selected, and while null,
    /// arrow presses change nothing.
    /// </summary>
    private OptionGameItem _currentOption;
    private List<OptionGameItem> _listItems = new List<OptionGameItem>();
    private bool _bInitialize;

    private void Awake()
    {
        InitView();
    }

    protected override void OnShow()
    {        
        // Refresh also runs each row's InitUI, so rows work even if their own Awake has not run
        // yet.
        _itemDifficulty.Refresh(EGameOption.Difficulty);
        _itemPlayer.Refresh(EGameOption.Player);
        _itemMobHp.Refresh(EGameOption.MobHp);
        _itemBossHp.Refresh(EGameOption.BossHp);
        _itemDamage.Refresh(EGameOption.Damage);
        _itemRecover.Refresh(EGameOption.Recover);
        _itemSoul.Refresh(EGameOption.Soul);
        _itemBuff.Refresh(EGameOption.Buff);
        _itemCameraShake.Refresh(EGameOption.CameraShake);
        _itemGamepadShake.Refresh(EGameOption.GamepadShake);
        _itemVideoMode.Refresh(EGameOption.ShowVideoMode);
        base.OnShow();
    }

    private void InitView()
    {
        // Guarded so repeated calls do not look the rows up again or add them to the list twice.
        if (!_bInitialize)
        {
            _bInitialize = true;
            _itemDifficulty = TransformExtend.FindComponentAtPath<OptionGameItem>(transform, "VerticleLayout/SelectDifficulty");
            _itemPlayer = TransformExtend.FindComponentAtPath<OptionGameItem>(transform, "VerticleLayout/ShowPlayer");
            _itemMobHp = TransformExtend.FindComponentAtPath<OptionGameItem>(transform, "VerticleLayout/ShowMobHP");
            _itemBossHp = TransformExtend.FindComponentAtPath<OptionGameItem>(transform, "VerticleLayout/ShowBossHp");
            _itemDamage = TransformExtend.FindComponentAtPath<OptionGameItem>(transform, "VerticleLayout/ShowDamage");
            _itemRecover = TransformExtend.FindComponentAtPath<OptionGameItem>(transform, "VerticleLayout/ShowRecover");
            _itemSoul = TransformExtend.FindComponentAtPath<OptionGameItem>(transform, "VerticleLayout/ShowSoul");
            _itemBuff = TransformExtend.FindComponentAtPath<OptionGameItem>(transform, "VerticleLayout/ShowBuff");
            _itemCameraShake = TransformExtend.FindComponentAtPath<OptionGameItem>(transform, "VerticleLayout/CameraShake");
            _itemGamepadShake = TransformExtend.FindComponentAtPath<OptionGameItem>(transform, "VerticleLayout/GamepadShake");
            _itemVideoMode = TransformExtend.FindComponentAtPath<OptionGameItem>(transform, "VerticleLayout/ShowVideoMode");

            // OnSelectItem walks this list, so a row left out would never lose its highlight.
            _listItems.Add(_itemDifficulty);
            _listItems.Add(_itemPlayer);
            _listItems.Add(_itemMobHp);
            _listItems.Add(_itemBossHp);
            _listItems.Add(_itemDamage);
            _listItems.Add(_itemRecover);
            _listItems.Add(_itemSoul);
            _listItems.Add(_itemBuff);
            _listItems.Add(_itemCameraShake);
            _listItems.Add(_itemGamepadShake);
            _listItems.Add(_itemVideoMode);

            foreach (var item in _listItems)
            {
                // Every row reports its selection to OnSelectItem, which is how _currentOption
                // gets set.
                item.AddSelectAct(OnSelectItem);
            }
        }
    }

    /// <summary>
    /// 选组主动设置当前选项状态
    /// </summary>
    private void OnSelectItem(OptionGameItem item)
    {
        this._currentOption = item;
        // Each row compares itself with the selected item, so this one loop clears the old
        // highlight and sets the new one.
        foreach (OptionGameItem optionItem in _listItems)
        {
            optionItem.Select(item);
        }
    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.Game_LeftArrow:
            case EInGameCommand.UI_Left:
                // Only the Press state changes a setting; other input states change nothing.
                if (inCmdState.InputState == EInputState.Press && this._currentOption != null)
                {
                    this._currentOption.ChangeLeft();
                }
                // Do is called for left and right commands in every input state, even with no row
                // selected.
                inCmdState.Do();
                break;
            case EInGameCommand.Game_RightArrow:
            case EInGameCommand.UI_Right:
                if (inCmdState.InputState == EInputState.Press && this._currentOption != null)
                {
                    this._currentOption.ChangeRight();
                }
                inCmdState.Do();
                break;
        }
        // Every command, including left and right, is still passed on to the base handler.
        base.HandleInputCommand(inCmdState);
    }
}
