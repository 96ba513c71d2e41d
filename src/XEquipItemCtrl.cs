/*
 * Button for an equipment entry. DisplayAsWearing switches two wearing-marker objects together.
 * UpdateMaterial draws the button normally when it is worn or highlighted, and with the UI
 * manager's grayscale material otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 这个是用来控制装备的状态（已装配画面之类的显示）
/// </summary>
public class XEquipItemCtrl : XButton
{
    public int EquipId;

    private bool _displayAsWearing;

    /// <summary>
    /// 装备的物体激活列表
    /// </summary>
    public GameObject DisplayWhenWearing;
    /// <summary>
    /// 有些界面没法用时，使用这个物体来区分
    /// </summary>
    public GameObject DisplayWhenWearing2;

    public bool DisplayAsWearing
    {
        get
        {
            return _displayAsWearing;
        }
        set
        {
            // The markers are set on every assignment, even when the value does not change.
            this._displayAsWearing = value;
            DisplayWhenWearing.SetActive(_displayAsWearing);
            DisplayWhenWearing2.SetActive(_displayAsWearing);
        }
    }

    public void UpdateMaterial()
    {
        // A null material makes the image fall back to its default material, so only unworn,
        // unhighlighted entries appear gray.
        SetMaterial((DisplayAsWearing || currentSelectionState == SelectionState.Highlighted) ? null : UIManager.UIGrayScaleMaterial);
    }
}
