/*
 * Shows one rank entry: a kill count, a formatted time and an optional "New" image. InitView finds
 * the child components once. It can run from Awake, Clear or SetData, whichever comes first.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TARankItem : MonoBehaviour
{
    public int BossNum;
    public float BossTime;

    private Image _imgNew;
    private XTextMeshUGUI _txtKillNum;
    private XTextMeshUGUI _txtKillTime;
    private XTextMeshUGUI _txtKillNumValue;
    private XTextMeshUGUI _txtKillTimeValue;
    /// <summary>
    /// Guards InitView so the child lookup happens once, even when SetData or Clear is called
    /// before Awake.
    /// </summary>
    private bool _bInitView = false;

    void Awake()
    {
        InitView();
    }

    private void InitView()
    {
        if (!_bInitView)
        {
            // The flag is set before Clear is called, because Clear calls InitView again; this
            // makes that call return at once instead of recursing.
            _bInitView = true;
            _imgNew = transform.FindComponentAtPath<Image>("New");
            _txtKillNum = transform.FindComponentAtPath<XTextMeshUGUI>("KillNum");
            _txtKillTime = transform.FindComponentAtPath<XTextMeshUGUI>("KillTime");
            _txtKillNumValue = transform.FindComponentAtPath<XTextMeshUGUI>("KillNumValue");
            _txtKillTimeValue = transform.FindComponentAtPath<XTextMeshUGUI>("KillTimeValue");
            Clear();
        }
    }

    public void Clear()
    {
        InitView();
        _txtKillNum.EmptyLText();
        _txtKillTime.EmptyLText();
        _txtKillNumValue.EmptyLText();
        _txtKillTimeValue.EmptyLText();
        // Only the image is null-checked; each text label is used without a check.
        if (_imgNew)
        {
            _imgNew.enabled = false;
        }
    }

    public void SetData(int killNum, float time)
    {
        InitView();
        BossNum = killNum;
        BossTime = time;
        _txtKillNum.SetMultipleLText(1421);
        _txtKillTime.SetMultipleLText(1422);
        _txtKillNumValue.SetNumber(killNum);
        _txtKillTimeValue.SetText(XUtil.GetHMS(time, true));
        // SetData always hides the "New" image, so callers wanting it shown must call SetNew(true)
        // afterwards.
        SetNew(false);
    }

    public void SetNew(bool isNew)
    {
        if (_imgNew)
        {
            _imgNew.enabled = isNew;
        }
    }
}
