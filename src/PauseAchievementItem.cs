/*
 * Shows one monster row (name text, count and icon) in the pause achievement list. Refresh fills
 * and shows the row and marks it valid; Clear blanks it, hides it and marks it invalid, which is
 * how the owning menu finds reusable rows. Both call InitView first, so they work even before
 * Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseAchievementItem : MonoBehaviour
{
    private XTextMeshUGUI _txtName;
    private XTextMeshUGUI _txtNumber;
    private Image _imgIcon;

    private bool _bInit;
    private bool _bValid;

    public int PageId
    {
        get;
        private set;
    }

    private void Awake()
    {
        InitView();
    }

    private void InitView()
    {
        if (!_bInit)
        {
            _bInit = true;
            _bValid = false;

            _imgIcon = this.transform.FindComponentAtPath<Image>("Icon");
            _txtName = this.transform.FindComponentAtPath<XTextMeshUGUI>("Name");
            _txtNumber = this.transform.FindComponentAtPath<XTextMeshUGUI>("Number");
        }
    }

    public bool IsValid
    {
        get
        {
            return _bValid;
        }
    }

    public void Refresh(int nameMLId, int deathNumber, string iconName)
    {
        InitView();
        _bValid = true;
        this.gameObject.SetActive(true);
        _txtName.SetMultipleLText(nameMLId);
        _txtNumber.SetNumber(deathNumber);
        _imgIcon.OrderSetSprite(iconName);
    }

    public void Clear()
    {
        InitView();
        _bValid = false;
        _imgIcon.enabled = false;
        _txtName.EmptyLText();
        _txtNumber.EmptyLText();
        this.gameObject.SetActive(false);
    }
}
