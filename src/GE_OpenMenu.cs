/*
 * Opens TargetMenu, passes it one parameter, and registers OnFinish to run when the menu hides.
 * While the event is active, every input goes straight to the menu, bypassing interactive
 * handling. A non-blocking event finishes immediately instead of waiting for the menu to hide.
 */
using UnityEngine;
using System.Xml.Serialization;

//打开指定菜单
public class GE_OpenMenu : GameEvent_Interactive
{
    public EMenuType TargetMenu = EMenuType.FaneMenu;
    public EUIParameterType ParameterType;
    public string ParameterValue = string.Empty;


    public override void Active()
    {
        base.Active();

        Singleton<UIManager>.Instance.ShowUI<UIBase>(TargetMenu, (ui, info) =>
            {
                ui.SetParameter(ParameterType, ParameterValue);// 载入存档的时候需要用到
                ui.AddHideAct(OnFinish);
            }
        );

        if (IsNonBlock)
        {
            OnFinish();
        }
    }

    protected override void DoUpdate(float deltaTime)
    {
        base.DoUpdate(deltaTime);
    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        Singleton<UIManager>.Instance.SendInputCommandToMenu_ByPassInteractive(inCmdState);
    }

}
