/*
 * Shows one active buff in the pause character view: the icon image on this object, the localized
 * name and description from the buff id, and the remaining time. Show and Hide both run the
 * one-time InitView lookup first, so either can be called first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PauseCharacterBuff : MonoBehaviour
{
    private Image _imgIcon;
    private XTextMeshUGUI _txtName;
    private XTextMeshUGUI _txtRemainTime;
    private XTextMeshUGUI _txtDescription;

    private bool _bInitialize = false;

    private void InitView()
    {
        if(!_bInitialize)
        {
            _bInitialize = true;

            _imgIcon = this.GetComponent<Image>();
            _txtName = this.transform.FindComponentAtPath<XTextMeshUGUI>("Name");
            _txtRemainTime = this.transform.FindComponentAtPath<XTextMeshUGUI>("RemainTime");
            _txtDescription = this.transform.FindComponentAtPath<XTextMeshUGUI>("Description");
        }
    }

    public void Hide()
    {
        InitView();

        this.gameObject.SetActive(false);
    }

    public void Show(Buff buff)
    {
        InitView();

        this.gameObject.SetActive(true);

        _imgIcon.OrderSetSprite(buff.IconName);
        _txtName.SetMultipleLText(XUtil.GetBuffNameLanguageId(buff.Id));

        // Remaining time is cut to whole seconds and printed from the Hours, Minutes and Seconds
        // parts, so 3725.9 s shows 01:02:05.
        TimeSpan remainTime = new TimeSpan(0, 0, (int)buff.RemainTime);
        _txtRemainTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remainTime.Hours, remainTime.Minutes, remainTime.Seconds);
        _txtDescription.SetMultipleLText(XUtil.GetBuffDescriptionLanguageId(buff.Id));
    }
}
