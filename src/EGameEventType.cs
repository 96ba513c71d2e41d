/// <summary>
/// Each summary lists the event's parameters in order after "params". Values are implicit, counting
/// from DriveCharacter at zero. Inserting or reordering members renumbers every later event, so add
/// new events after ResetHealedTimes. Numbers that are stored or serialized elsewhere would then
/// point at the wrong event.
/// </summary>
public enum EGameEventType
{
    /// <summary>
    /// 角色行走<params: flag, direction>
    /// </summary>
    DriveCharacter,
    /// <summary>
    /// 切换隐藏角色形象<params: flag, on or off>
    /// </summary>
    ShowHideCharacter,
    /// <summary>
    /// 角色加入战斗<params: flag1, flag2, ...>
    /// </summary>
    CharactorsJoinBattle,
    /// <summary>
    /// 等待<params: time, factor>
    /// </summary>
    Wait,
    /// <summary>
    /// 打事件标记<params:mark>
    /// </summary>
    SetEventMark,
    /// <summary>
    /// 打开菜单<params: id>
    /// </summary>
    OpenMenu,
    /// <summary>
    /// 关闭菜单
    /// </summary>
    HideMenu,
    /// <summary>
    /// 打开地图
    /// </summary>
    OpenMap,
    /// <summary>
    /// 播放BGM<params: id, OneShotId, loop?>
    /// </summary>
    PlayBGM,
    /// <summary>
    /// 播放音效<params: id>
    /// </summary>
    PlayAudio,
    /// <summary>
    /// 停止音效<params: id>
    /// </summary>
    StopAudio,
    /// <summary>
    /// 播放影片<params:id>
    /// </summary>
    PlayVideo,
    /// <summary>
    /// 播放特效<params: id, flag_parentSource, flag_parentDestination>
    /// </summary>
    PlayFx,
    /// <summary>
    /// 播放UI特效<params: id, x, y>
    /// </summary>
    PlayUIFx,
    /// <summary>
    /// 停止播放特效<params: id, flag_parentSource, flag_parentDestination>
    /// </summary>
    StopFx,
    TransferToPage,
    /// <summary>
    /// 添加或移除游戏物品<params: id1, count1, id2, count2, ...>
    /// </summary>
    AddRemoveItem,
    /// <summary>
    /// 对话<params: id1, actor, time, effect>
    /// </summary>
    Dialog,
    /// <summary>
    /// 相机缩放<params: magnitude, time, factor>
    /// </summary>
    CameraZoom,
    /// <summary>
    /// 相机移动至眼前<params :flag, type, flag>
    /// </summary>
    CameraFocus,
    /// <summary>
    /// 相机晃动<params: force>
    /// </summary>
    CameraShake,
    /// <summary>
    /// 摸态窗口<params:lid1, lid2>
    /// </summary>
    ModalWindow,
    /// <summary>
    /// 任务提示<params:lid1, lid2>
    /// </summary>
    MissionMark,
    /// <summary>
    /// 显示传送点<params:flag>
    /// </summary>
    TeleportMark,
    BlackCover,
    /// <summary>
    /// 改变角色hp或者ep<params:flag, type, mode(+/-/*/=), number>
    /// </summary>
    ChangeHP,
    /// <summary>
    /// 教程<params:id>
    /// </summary>
    Tutorial,
    /// <summary>
    /// 调整屏幕颜色<params: hex>
    /// </summary>
    InvertScreenColor,
    /// <summary>
    /// 设置返回流程<params:index>
    /// </summary>
    SetRevivePage,
    /// <summary>
    /// 是否可以教导<params: flag>
    /// </summary>
    Teaching,
    /// <summary>
    /// 增加状态<parames:flag_char, flag_buff, time, strength>
    /// </summary>
    AttachBuff,
    /// <summary>
    /// 存档
    /// </summary>
    SaveGame,
    /// <summary>
    /// 触发事件（此事件事件容忍事件嵌套<params: event_flag>
    /// </summary>
    TriggerEvent,
    /// <summary>
    /// 移动角色<params:char_flag, direction>
    /// </summary>
    SetNPCFollow,
    /// <summary>
    /// 电影开场<params:text_id>
    /// </summary>
    FilmCover,
    /// <summary>
    /// 游戏通关<params:--->
    /// </summary>
    ClearGame,
    /// <summary>
    /// 任务提示清空<params:lid1, lid2>
    /// </summary>
    ClearMissionMarks,
    ShowHideFxTagObjects,
    /// <summary>
    /// 强制结束当前event
    /// </summary>
    ForceFinishEvent,
    /// <summary>
    /// 强制结束限时挑战
    /// </summary>
    FinishTimeAttack,
    /// <summary>
    /// 特殊情景使用，可用来处理NPC、Magmer等的隐藏消失
    /// </summary>
    FadeNPCAndFx,
    /// <summary>
    /// 重置回复次数
    /// </summary>
    ResetHealedTimes
}
