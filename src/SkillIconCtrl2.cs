/*
 * Shows one skill slot as a colored icon and a gray icon that both request the same sprite. The
 * colored icon's fill amount shows progress, and a line rotates to mark the edge of the fill.
 * Clear and Active hide and show the slot through transform helpers. SetSealState swaps the icon
 * for a lock image, found lazily under the child path Lock.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillIconCtrl2 : MonoBehaviour 
{
    public Image IconGrayImage;
    public Image IconImage;
    public Transform FillLine;
    
    public Vector2 LineHeightRange = new Vector2(-45, 45);
    
    public int SkillId { get; private set; }

    /// <summary>
    /// 锁定图片
    /// </summary>
    private Image m_imgLock;

    /// <summary>
    /// 锁定图片
    /// </summary>
    private Image _imgLock
    {
        get
        {
            if(m_imgLock == null)
            {
                m_imgLock = base.transform.FindComponentAtPath<Image>("Lock");
            }

            return m_imgLock;
        }
    }

    void Awake()
    {
        SetFillPercent(0);
    }

    public bool IsShowing
    {
        get { return !base.transform.IsZero(); }
    }
    public void Clear()
    {
        SkillId = 0;
        IconGrayImage.enabled = false;
        IconImage.enabled = false;

        // A slot that is already hidden returns here, so the fill reset only runs for a slot being
        // hidden now.
        if( ! IsShowing)
        {
            return;
        }

        base.transform.ScaleZero();
        SetFillPercent(0);
    }

    public void Active()
    {
        base.transform.ScaleOne();
    }

    // iconName 不能为 null 或 "", 否则 X1Graphic 报错
    public void SetIcon(int skillId, string iconName)
    {
        SkillId = skillId;
        // An empty name falls back to DefaultSkillIcon, and both images request that same sprite
        // name.
        string realIconName = iconName.Length > 0 ? iconName : "DefaultSkillIcon";
        IconGrayImage.OrderSetSprite(realIconName);
        IconImage.OrderSetSprite(realIconName);
    }

    public void SetFillPercent(float fillPercent)
    {
        IconImage.fillAmount = fillPercent;

        // The line is shown only strictly between 0 and 1 and turns clockwise with the fill: 0.25
        // gives -90 degrees, while 0 or 1 hides it and resets its angle.
        if( fillPercent > 0 && fillPercent < 1)
        {
            FillLine.gameObject.SetActive(true);
            FillLine.localEulerAngles = new Vector3(0, 0, fillPercent * -360);
        }
        else
        {
            FillLine.localEulerAngles = new Vector3(0, 0, 0);
            FillLine.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// 设置封印状态
    /// </summary>
    /// <param name="isSealed"></param>
    public void SetSealState(bool isSealed)
    {
        _imgLock.enabled = isSealed;
        IconImage.enabled = !isSealed;
    }
}
