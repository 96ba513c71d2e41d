/*
 * Handles one artifact slot button on the role pause page. It forwards select and click events to
 * the registered handlers, shows the active marker when the save data's current slot equals Index,
 * and, once given an artifact name, shows that owned artifact's icon. The icon is greyed and
 * locked when the player is under Seal or the artifact itself is sealed. InitView is idempotent
 * and is called from each public entry point, so these work before Awake.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class PauseRole_ArtifactSlotItem : MonoBehaviour
{
    /// <summary>
    /// UI Item的index
    /// </summary>
    public int Index;
    /// <summary>
    /// 神器名字
    /// </summary>
    public string Name { get; private set; }


    XButton _btnSelf;
    Image _imgBtnSelf;
    Image _imgIcon;
    Image _imgActive;
    Image _imgLock;

    bool _bInit = false;

    Action<PauseRole_ArtifactSlotItem> _selectAct;
    Action<PauseRole_ArtifactSlotItem> _clickAct;

    private void Awake()
    {
        InitView();
    }

    void InitView()
    {
        if (_bInit == false)
        {
            _bInit = true;
            _imgBtnSelf = GetComponent<Image>();
            _imgIcon = transform.FindComponentAtPath<Image>("Icon");
            _imgActive = transform.FindComponentAtPath<Image>("Active");
            _imgLock = transform.FindComponentAtPath<Image>("Lock");
            _btnSelf = GetComponent<XButton>();
            _btnSelf.AddOnSelectAct(OnBtnSelect);
            _btnSelf.AddOnDeselectAct(OnBtnDeselect);
            _btnSelf.onClick.AddListener(OnBtnClick);
        }
    }

    void OnBtnClick()
    {
        if(_clickAct != null)
        {
            _clickAct(this);
        }
    }

    /// <summary>
    /// The active marker is re-read on every enable; it is left unchanged when there is no
    /// protagonist data.
    /// </summary>
    void OnEnable()
    {
        InitView();
        if (Singleton<SaveDataManager>.Instance.CurrProtagData != null)
        {
            int currentSelectedSlot = Singleton<SaveDataManager>.Instance.CurrProtagData.ArtifactCurrentSlot;
            _imgActive.enabled = currentSelectedSlot == Index;
        }
    }

    /// <summary>
    /// 锁定
    /// </summary>
    void CheckArtLock(Artifact.Artifact artifact)
    {
        // The player's Seal state locks the slot even when the artifact is null.
        bool isSealed = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.IsInState(EBuffState.Seal);
        if (artifact != null)
            isSealed |= artifact.IsSealed;
        _imgIcon.Grey(isSealed);
        _imgLock.enabled = isSealed;
    }

    /// <summary>
    /// 是否可以点击
    /// </summary>
    public void EnableButton(bool active)
    {
        InitView();
        // Both raycasts and interactable are switched, so a disabled slot neither receives pointer
        // hits nor responds as a button.
        _imgBtnSelf.raycastTarget = active;
        _btnSelf.interactable = active;
    }

    void OnBtnDeselect()
    {
    }

    void OnBtnSelect()
    {
        if (_selectAct != null)
        {
            _selectAct(this);
        }
    }

    public void AddSelectAct(Action<PauseRole_ArtifactSlotItem> act)
    {
        // Removing before adding means that registering the same delegate twice leaves one copy.
        _selectAct -= act;
        _selectAct += act;
    }
    
    /// <summary>
    /// 添加点击事件
    /// </summary>
    public void AddClickAct(Action<PauseRole_ArtifactSlotItem> act)
    {
        _clickAct -= act;
        _clickAct += act;
    }

    /// <summary>
    /// 选中
    /// </summary>
    public void Select()
    {
        InitView();

        if (_btnSelf != null)
        {
            _btnSelf.Select();
            _btnSelf.ForceHighlight();
        }
    }

    public void SetArtifactName(string name)
    {
        InitView();
        Name = name;
        Artifact.Artifact artifact = Singleton<SaveDataManager>.Instance.CurrProtagData.GetOwnedArtifact(name);
        if (artifact != null)
        {
            _imgIcon.OrderSetSprite(artifact.IconNameWindow);
        }
        else
        {
            // An artifact that is not owned gets an empty sprite name; its lock state is still
            // checked.
            _imgIcon.OrderSetSprite(string.Empty);
        }
        CheckArtLock(artifact);
    }
}
