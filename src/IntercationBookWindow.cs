/*
 * A scrollable book window built on CustomTipWindow takes its text from a localized id passed as a
 * parameter. Up or down input scrolls that text before the inherited cancel and confirm handling
 * runs.
 */
using System;
using UnityEngine;

public class IntercationBookWindow : CustomTipWindow
{
    RectTransform _rtransContent;

    /// <summary>
    /// Only the text is looked up here, so m_Button stays null and OnShow selects no button.
    /// </summary>
    protected override void InitView()
    {
        if (m_bInitView)
            return;
        m_bInitView = true;

        m_TipContent = base.transform.FindComponentAtPath<XTextMeshUGUI>("DestRoot/Viewport/Content");
        _rtransContent = m_TipContent.GetComponent<RectTransform>();
    }

    public override void SetParameter(EUIParameterType type, string value) {
        if (type == EUIParameterType.MLId) {
            // The value is trimmed before parsing, so " 12 " shows id 12. A non-numeric value
            // throws.
            this.ShowConent(int.Parse(value.Trim()), null);
        }
    }


    public float MoveSpeedScroll = 200f;
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            // 向上
            case EInGameCommand.Game_UpArrow:
                MoveScrollDescrition(-1);
                inCmdState.Do();
                break;

            // 向下
            case EInGameCommand.Game_DownArrow:
                MoveScrollDescrition(1);
                inCmdState.Do();
                break;
        }

        base.HandleInputCommand(inCmdState);
    }

    private void MoveScrollDescrition(int direction)
    {
        float offsetY = direction * MoveSpeedScroll * Time.unscaledDeltaTime;
        Vector2 anchoredPos = _rtransContent.anchoredPosition;
        // Each call moves the text by speed times frame time, about 3.3 units at 200 and 60 fps,
        // clamped between 0 and the content height.
        _rtransContent.anchoredPosition = new Vector2(anchoredPos.x, Mathf.Clamp(anchoredPos.y + offsetY, 0, _rtransContent.sizeDelta.y));
    }
}
