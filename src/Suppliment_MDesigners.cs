/*
 * Three small events: one sets the player agent's HP property percent, one shows a tutorial window
 * that finishes the event through its callback, and one runs a screen color inversion and finishes
 * after its full time.
 */
using UnityEngine;
using System.Xml.Serialization;


//改变主角血量
public class GE_ChangeCharacterHP : GameEvent
{
    public float DestPercent = 1.0f;

    public override void Active()
    {
        base.Active();
        // DestPercent is written as it is, with no range check here.
        Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.Properties.Hp.PropPercent = DestPercent;
        OnFinish();
    }
}


//新手教程
public class GE_TutorialWindow : GameEvent
{

    public int TitleMLId = 0;
    public int DescriptionMLId = 0;
    public string VideoName = string.Empty;
    public string ImageName = string.Empty;


    public override void Preload()
    {
        base.Preload();
    }


    public override void Active()
    {
        base.Active();
        // OnFinish is handed to the tutorial window, so the event ends only when the UI calls it
        // back.
        Singleton<UIManager>.Instance.ShowTutorial(TitleMLId, VideoName, ImageName, DescriptionMLId, OnFinish);
    }
}



//屏幕反色
public class GE_InvertScreenColor : GameEvent
{
    public float FadeTime = 0.25f;
    public float FadeDuration = 2f;

    float _timer = 0f;

    public override void Active()
    {
        base.Active();

        _timer = 0f;
        Singleton<ManagerRoot>.Instance.CameraCtrl.Target.StartInvertColorEffect(FadeTime, FadeDuration);
	}


    protected override void DoUpdate(float deltaTime)
    {
        _timer += Time.deltaTime;
        // The wait is two FadeTime spans plus FadeDuration: with the defaults, 0.25 * 2 + 2 = 2.5
        // seconds.
        if (_timer > FadeTime * 2 + FadeDuration)
        {
            OnFinish();
        }
    }

}
