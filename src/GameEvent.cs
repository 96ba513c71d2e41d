/*
 * Base for the events that a GameEventChain runs. Factory maps each EGameEventType to a new
 * subclass instance and returns null for any type it does not list. Init clears the flags, stores
 * the chain and subscribes Update to it. Active marks the event active, Update forwards to
 * DoUpdate only between Active and OnFinish, and CouldBePass tells the chain whether it may move
 * on. Subclasses override Active, DoUpdate, OnFinish and ForceFinish, and the base Active and
 * OnFinish are what set IsActived and IsFinished.
 */
using UnityEngine;

/// <summary>
/// 游戏事件
/// </summary>
public class GameEvent : JsonDataItem
{
    /// <summary>
    /// Gets a value indicating whether this <see cref="GameEvent"/> is actived.
    /// </summary>
    /// <value><c>true</c> if this instance is actived; otherwise, <c>false</c>.</value>
    public bool IsActived { get; protected set; }
    /// <summary>
    /// Gets a value indicating whether this <see cref="GameEvent"/> is interacted.
    /// </summary>
    /// <value><c>true</c> if this instance is interacted; otherwise, <c>false</c>.</value>
    public bool IsInteracted { get; protected set; }
    /// <summary>
    /// Gets a value indicating whether this <see cref="GameEvent"/> is finished.
    /// </summary>
    /// <value><c>true</c> if this instance is finished; otherwise, <c>false</c>.</value>
    public bool IsFinished { get; protected set; }
    /// <summary>
    /// 是否需要玩家输入交互
    /// </summary>
    public virtual bool NeedInteraction
    {
        // GameEvent_Interactive overrides this to true, which stops a non-blocking event from
        // being passed before it finishes.
        get { return false; }
    }
    /// <summary>
    /// 可以继续流程（包括暂时无交互或已执行结束）
    /// </summary>
    public virtual bool CouldBePass
    {
        // A non-blocking event that needs no input is passable even before Active is called; any
        // other event becomes passable only once IsFinished is set.
        get { return (IsNonBlock && !NeedInteraction) || IsFinished; }
    }
    /// <summary>
    /// Read only by CouldBePass, so a non-blocking event still keeps updating until it calls
    /// OnFinish.
    /// </summary>
    public bool IsNonBlock;//是否为顺序过渡型(不阻塞主线流程,只要被Active就返回Finished)
    public bool CollapseInEditor;//编辑时折叠
    public int IdentifyCode = -1;
    /// <summary>
    /// Set by Init; this is the chain whose update notifications drive Update.
    /// </summary>
    protected GameEventChain _parentChain;

    public GameEvent()
    {
    }

    /// <summary>
    /// Each call returns a fresh instance. Init must still run before the event gets updates,
    /// because Init is what subscribes Update to the chain.
    /// </summary>
    public static GameEvent Factory(EGameEventType eventType)
    {
        switch (eventType)
        {
            case EGameEventType.DriveCharacter:
                return new GE_DriveCharacter();
            case EGameEventType.ShowHideCharacter:
                return new GE_ShowOrHideCharacter();
            case EGameEventType.FadeNPCAndFx:
                return new GE_FadeNPCAndFx();
            case EGameEventType.CharactorsJoinBattle:
                return new GE_CharactersJoinBattle();
            case EGameEventType.Wait:
                return new GE_Wait();
            case EGameEventType.SetEventMark:
                return new GE_SetEventMark();
            case EGameEventType.OpenMenu:
                return new GE_OpenMenu();
            case EGameEventType.HideMenu:
                return new GE_HideMenu();
            case EGameEventType.OpenMap:
                return new GE_OpenMap();
            case EGameEventType.PlayBGM:
                return new GE_PlayBGM();
            case EGameEventType.PlayAudio:
                return new GE_PlayAudio();
            case EGameEventType.StopAudio:
                return new GE_StopAudio();
            case EGameEventType.PlayVideo:
                return new GE_PlayVideo();
            case EGameEventType.PlayFx:
                return new GE_PlayFx();
            case EGameEventType.PlayUIFx:
                return new GE_PlayUIFx();
            case EGameEventType.StopFx:
                return new GE_StopFx();
            case EGameEventType.TransferToPage:
                return new GE_TransferToPage();
            case EGameEventType.AddRemoveItem:
                return new GE_AddRemoveItem();
            case EGameEventType.Dialog:
                return new GE_Dialog();
            case EGameEventType.CameraZoom:
                return new GE_CameraZoom();
            case EGameEventType.CameraFocus:
                return new GE_CameraFocus();
            case EGameEventType.CameraShake:
                return new GE_CameraShake();
            case EGameEventType.ModalWindow:
                return new GE_Modal();
            case EGameEventType.MissionMark:
                return new GE_ChangeMissionMark();
            case EGameEventType.TeleportMark:
                return new GE_ChangeTeleportMark();
            case EGameEventType.BlackCover:
                return new GE_BlackCover();
            case EGameEventType.ChangeHP:
                return new GE_ChangeCharacterHP();
            case EGameEventType.Tutorial:
                return new GE_TutorialWindow();
            case EGameEventType.InvertScreenColor:
                return new GE_InvertScreenColor();
            case EGameEventType.SetRevivePage:
                return new GE_SetRevivePage();
            case EGameEventType.Teaching:
                return new GE_Teaching();
            case EGameEventType.AttachBuff:
                return new GE_AttackBuff();
            case EGameEventType.SaveGame:
                return new GE_SaveGame();
            case EGameEventType.TriggerEvent:
                return new GE_TriggerEvent();
            case EGameEventType.SetNPCFollow:
                return new GE_NPCFollow();
            case EGameEventType.FilmCover:
                return new GE_FilmCover();
            case EGameEventType.ClearGame:
                return new GE_ClearGame();
            case EGameEventType.ClearMissionMarks:
                return new GE_ClearMissionMarks();
            case EGameEventType.ShowHideFxTagObjects:
                return new GE_ShowHideFxTagObjects();
            case EGameEventType.ForceFinishEvent:
                return new GE_ForceFinishEvent();
            case EGameEventType.FinishTimeAttack:
                return new GE_FinishTimeAttack();
            case EGameEventType.ResetHealedTimes:
                return new GE_ResetHealedTimes();
            default:
                return null;
        }
    }

    /// <summary>
    /// Preload this instance.
    /// </summary>
    public virtual void Preload()
    {
    }
    /// <summary>
    /// Init this instance.
    /// </summary>
    public virtual void Init(GameEventChain chain)
    {
        // Clearing all three flags lets an instance be initialised and run again.
        IsActived = false;
        IsInteracted = false;
        IsFinished = false;
        _parentChain = chain;
        // From here on the chain calls Update, which does nothing until Active is called.
        _parentChain.AddUpdateListoner(Update);
    }
    /// <summary>
    /// Active this instance.
    /// </summary>
    public virtual void Active()
    {
        IsActived = true;
    }
    /// <summary>
    /// Update calculation
    /// </summary>
    public void Update(float deltaTime)
    {
        // Finished events stop receiving DoUpdate, so subclasses stop stepping after OnFinish.
        if (IsActived && !IsFinished)
        {
            DoUpdate(deltaTime);
        }
    }
    /// <summary>
    /// Handles the input command.
    /// </summary>
    public virtual void HandleInputCommand(InputCommandState inCmdState)
    {
    }
    /// <summary>
    /// 强制结束该事件
    /// </summary>
    public virtual void ForceFinish()
    {
    }
    /// <summary>
    /// Does the update.
    /// </summary>
    protected virtual void DoUpdate(float deltaTime)
    {
    }
    /// <summary>
    /// Called when [finish].
    /// </summary>
    protected virtual void OnFinish()
    {
        // CouldBePass and Update read this flag, so an override that skips the base call never
        // finishes.
        IsFinished = true;
    }
}
