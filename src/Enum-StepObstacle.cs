/*
 * Gamepad control kinds, in-game input commands, input devices, input states and input types.
 * Commands carry fixed ids grouped into agent, game and UI ranges.
 */
using UnityEngine;

public enum EGamePadCtrl
{
    None,
    Button,
    Joystick
}
public enum EInGameCommand
{
    /// <summary>
    /// Commands run without gaps from 2100 to 2132, so a default of 0 maps to None.
    /// </summary>
    None = 0,
    //行为
    Agent_Right = 2100,
    Agent_Left = 2101,
    Agent_Up = 2102,
    Agent_Down = 2103,
    Agent_Jump = 2104,
    Agent_Dodge = 2105,
    Agent_Attack_Interact = 2106,
    Agent_UsePotion = 2107,
    Agent_Defence = 2108,
    Agent_Block = 2109,
    Agent_ReleaseBlade = 2110,
    Agent_Dispel = 2111,
    //游戏
    Game_Pause = 2112,
    Game_Map = 2113,
    Game_RightArrow = 2114,
    Game_LeftArrow = 2115,
    Game_UpArrow = 2116,
    Game_DownArrow = 2117,
    //UI
    UI_Right = 2118,
    UI_Left = 2119,
    UI_Up = 2120,
    UI_Down = 2121,
    UI_Confirm = 2122,
    UI_Cancel = 2123,
    UI_Escape = 2124,
    UI_PrevTab = 2125, //加血页面左右按钮
    UI_NextTab = 2126,
    UI_Operator1 = 2127, //消耗灵魂加点
    UI_Operator2 = 2128, //返还灵魂取消加点
    /// <summary>
    /// The skill commands sit after the UI range, at 2129 through 2132.
    /// </summary>
    Game_UseSkill1 = 2129,
    Game_UseSkill2 =2130,
    Game_UseSkill3 =2131,
    Game_UseSkill4 =2132
}

public enum EInputDevice
{
    None,
    Keyboard,
    DualShock4,
    XBOX
}

public enum EInputState
{
    None,
    Release,
    Press,
    Hold,
}
public enum EInputType
{
    None,
    Button,
    Joystick
}
