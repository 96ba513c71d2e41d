/*
 * Base for UI that reads game input commands. Direction commands are filtered by the allowed
 * navigation axes and by a press-then-repeat timer for held keys. The accepted horizontal and
 * vertical steps are collected during the frame, and in LateUpdate their sum is sent once as a
 * move to the UI manager's standalone input proxy. Confirm presses go straight to that proxy as a
 * submit. Subclasses override HandleInputCommand, calling the base, and may hook OnLateUpdate.
 */
using UnityEngine;

/// <summary>
/// 交互UI基类;
/// feature:
/// 1.添加导航模式
/// 2.添加hold间隔
/// 3.添加返回按钮
/// </summary>
public abstract class UIIntercation : UIBase
{
    /// <summary>
    /// Automatic allows both axes; Horizontal or Vertical allows only that axis.
    /// </summary>
    [Header("导航方式")]
    /// <summary>
    /// 方向方式
    /// </summary>
    public EUINavigation UINavigation = EUINavigation.Automatic;

    /// <summary>
    /// A press moves at once, and holding repeats first after PrepareHold seconds and then every
    /// IntervalHold seconds. One timer is shared by all four directions.
    /// </summary>
    [Header("激活hold间隔")]
    /// <summary>
    /// 是否激活HOLD间隔
    /// </summary>
    public bool ActiveMoveInterval = true;
    /// <summary>
    /// 选项激活准备时间;
    /// </summary>
    public float PrepareHold = 0.5f;
    /// <summary>
    /// 选项激活间隔;
    /// </summary>
    public float IntervalHold = 0.2f;

    /// <summary>
    /// 移动的间隔
    /// </summary>
    private float _moveHoldTime = 0;
    /// <summary>
    /// 下次一移动的时间
    /// </summary>
    private float _nextActiveHoldTime = 0;

    /// <summary>
    /// Hold the step accepted this frame on each axis. A later command on the same axis overwrites
    /// an earlier one, and both are reset in LateUpdate.
    /// </summary>
    private Vector2 _horizontal = Vector2.zero;
    private Vector2 _vertical = Vector2.zero;

    /// <summary>
    /// 是否激活时间间隔;
    /// </summary>
    /// <param name="inCmdState"></param>
    /// <returns>True 激活该操作; False 反之;</returns>
    private bool IsActiveMoveInterval(InputCommandState inCmdState)
    {
        //不激活时间间隔;
        if (!ActiveMoveInterval)
        {
            // With the interval off, every direction command passes, whatever its input state.
            return true;
        }
        bool active = false;
        switch (inCmdState.InputCommand)
        {
            // 移动操作比较特殊，这里要考虑长按的情况
            case EInGameCommand.Game_RightArrow:
            case EInGameCommand.Game_LeftArrow:
            case EInGameCommand.Game_UpArrow:
            case EInGameCommand.Game_DownArrow:
            case EInGameCommand.UI_Right:
            case EInGameCommand.UI_Left:
            case EInGameCommand.UI_Up:
            case EInGameCommand.UI_Down:
                {
                    if (inCmdState.InputState == EInputState.Press)
                    {
                        // A press moves immediately and arms the first repeat at PrepareHold,
                        // resetting any hold in progress in any direction.
                        _moveHoldTime = 0f;
                        _nextActiveHoldTime = PrepareHold;
                        active = true;
                    }
                    else if (inCmdState.InputState == EInputState.Release)
                    {
                        // Release never moves and clears the timer.
                        _moveHoldTime = 0f;
                        _nextActiveHoldTime = 0;
                        active = false;
                    }
                    else if (inCmdState.InputState == EInputState.Hold)
                    {
                        active = false;
                        // Unscaled time keeps repeats working when Time.timeScale is 0.
                        _moveHoldTime += Time.unscaledDeltaTime;
                        if (_moveHoldTime >= _nextActiveHoldTime)
                        {
                            // Adding the interval instead of resetting the timer keeps a fixed
                            // schedule. With 0.5 and 0.2, steps fire at 0.5, 0.7 and 0.9 seconds
                            // of holding. A long frame lets only one step through, and the next
                            // frames catch up.
                            _nextActiveHoldTime += IntervalHold;
                            active = true;
                        }
                    }
                }
                break;
            default:
                {
                    // Commands other than directions always pass this check.
                    active = true;
                }
                break;
        }
        return active;
    }
    /// <summary>
    /// 是否移动导航;
    /// </summary>
    /// <param name="inCmdState"></param>
    /// <returns>True 激活该操作; False 反之;</returns>
    private bool IsActiveNavigation(InputCommandState inCmdState)
    {
        bool active = false;
        // Commands that are not directions pass regardless of the axis setting.
        bool isHorizontal = UINavigation == EUINavigation.Automatic || UINavigation == EUINavigation.Horizontal;
        bool isVertical = UINavigation == EUINavigation.Automatic || UINavigation == EUINavigation.Vertical;
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.Game_RightArrow:
            case EInGameCommand.Game_LeftArrow:
            case EInGameCommand.UI_Left:
            case EInGameCommand.UI_Right:
                {
                    if (isHorizontal)
                        active = true;
                }
                break;
            case EInGameCommand.Game_UpArrow:
            case EInGameCommand.Game_DownArrow:
            case EInGameCommand.UI_Up:
            case EInGameCommand.UI_Down:
                {
                    if (isVertical)
                        active = true;
                }
                break;
            default:
                {
                    active = true;
                }
                break;
        }
        return active;
    }
    /// <summary>
    /// 处理按键配置;
    /// </summary>
    /// <param name="inCmdState">对应游戏输入指令事件</param>
    public virtual void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            // 游戏中的方向按键;
            case EInGameCommand.Game_RightArrow:
            case EInGameCommand.UI_Right:
                // Do is called on direction commands whether or not the step is accepted.
                if (IsActiveMoveInterval(inCmdState) && IsActiveNavigation(inCmdState))
                    _horizontal = Vector2.right;
                inCmdState.Do();
                break;
            case EInGameCommand.Game_LeftArrow:
            case EInGameCommand.UI_Left:
                if (IsActiveMoveInterval(inCmdState) && IsActiveNavigation(inCmdState))
                    _horizontal = Vector2.left;
                inCmdState.Do();
                break;
            case EInGameCommand.Game_UpArrow:
            case EInGameCommand.UI_Up:
                if (IsActiveMoveInterval(inCmdState) && IsActiveNavigation(inCmdState))
                    _vertical = Vector2.up;
                inCmdState.Do();
                break;
            case EInGameCommand.Game_DownArrow:
            case EInGameCommand.UI_Down:
                if (IsActiveMoveInterval(inCmdState) && IsActiveNavigation(inCmdState))
                    _vertical = Vector2.down;
                inCmdState.Do();
                break;
            // 确认;
            case EInGameCommand.UI_Confirm:
                // Submit is sent only on Press, while Do is called for every state of confirm.
                if (inCmdState.InputState == EInputState.Press)
                {
                    Singleton<UIManager>.Instance.UIStandaloneInputProxy.ProcessCommandSubmit();
                }
                inCmdState.Do();
                break;
            default:
                break;
        }
    }

    private void LateUpdate()
    {
        // Runs after the frame's Update calls, so both axes go out in one move. For example, right
        // plus up sends (1, 1). Clearing afterwards means at most one move per frame.
        if (_horizontal != Vector2.zero || _vertical != Vector2.zero)
        {
            Singleton<UIManager>.Instance.UIStandaloneInputProxy.ProcessCommandMove(_horizontal + _vertical);
            _horizontal = Vector2.zero;
            _vertical = Vector2.zero;
        }
        // Runs every frame, whether or not a move was sent.
        OnLateUpdate();
    }
    /// <summary>
    /// 预留子类复写;
    /// </summary>
    protected virtual void OnLateUpdate()
    {

    }
}
