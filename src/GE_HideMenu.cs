/*
 * Hides the menu named by TargetMenu and finishes in the same call, without waiting for it to
 * close.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GE_HideMenu : GameEvent_Interactive
{
    //菜单类型
    public EMenuType TargetMenu;

    public override void Active()
    {
        base.Active();

        Singleton<UIManager>.Instance.HideUI(TargetMenu);
        OnFinish();
    }

}
