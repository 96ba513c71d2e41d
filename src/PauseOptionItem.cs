/*
 * Gives a pause-menu option its highlight: the child "Text" label becomes size 35 and white when
 * the button is selected, and size 27 in the custom gray when it is deselected.
 */
using UnityEngine;

public class PauseOptionItem : MonoBehaviour
{
    private XTextMeshUGUI _txtContent;

    private bool _bInitiUI;

    private void Awake()
    {
        InitiUI();
    }

    private void InitiUI()
    {
        if (!_bInitiUI)
        {
            _bInitiUI = true;
            _txtContent = transform.FindComponentAtPath<XTextMeshUGUI>("Text");
            XButton btn = GetComponent<XButton>();
            if (btn)
            {
                btn.AddOnSelectAct(OnSelectFx);
                btn.AddOnDeselectAct(OnDeselectFx);
            }
        }
    }

    /// <summary>
    /// Setup runs here too, so this works even before Awake; it then forces the unselected look.
    /// </summary>
    public void Refresh()
    {
        InitiUI();
        OnDeselectFx();
    }

    private void OnSelectFx()
    {
        _txtContent.SetFontSize(35);
        _txtContent.color = Color.white;
    }

    private void OnDeselectFx()
    {
        _txtContent.SetFontSize(27);
        _txtContent.color = StaticColor.CustomGray;
    }
}
