/*
 * Drives one skill icon with a fill bar and a count. The icon uses a grayscale material while the
 * count is zero or less. When selected, the icon grows to 1.5 times its size and spins a mask with
 * a frame that turns the other way. Awake looks up the child parts by name, so they must exist
 * before any setter or Update runs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 技能图标控件
/// </summary>
public class SkillIconCtrl : MonoBehaviour
{
    private bool _isSelected;
    public bool IsSelected
    {
        get { return _isSelected; }
        set
        {
            // Changes apply only when the value differs, which is why Awake applies the initial
            // state itself.
            if (_isSelected != value)
            {
                _isSelected = value;
                transform.localScale = _isSelected ? Vector3.one * 1.5f : Vector3.one;
                _selMask.gameObject.SetActive(_isSelected);
                _selFrame.gameObject.SetActive(_isSelected);
            }
        }
    }

    private Image _iconImage;
    private Image _fillLine;
    private XTextMeshUGUI _fillCount;
    private Transform _selMask;
    private Transform _selFrame;
    void Awake()
    {
        IsReady = false;
        _iconImage = transform.Find("Icon").GetComponent<Image>();
        _fillLine = transform.Find("FillLine").GetComponent<Image>();
        _fillCount = transform.Find("FillCount").GetComponent<XTextMeshUGUI>();
        _selMask = transform.Find("Sel_Mask");
        _selFrame = _selMask.Find("Sel_Frame");

        transform.localScale = IsSelected ? Vector3.one * 1.5f : Vector3.one;
        _selMask.gameObject.SetActive(IsSelected);
        _selFrame.gameObject.SetActive(IsSelected);
        UpdateIconMaterial();
    }

    void Update()
    {
        if (IsSelected)
        {
            // Turns the mask 240 degrees per second with z decreasing; the frame is a child of the
            // mask and gets the negated angle, so the two rotations cancel and the frame stays
            // still on screen.
            _selMask.localEulerAngles = new Vector3(0, 0, _selMask.localEulerAngles.z - Time.deltaTime*240);
            _selFrame.localEulerAngles = -_selMask.localEulerAngles;
        }
    }

    public bool IsReady{ get; private set; }
    public void SetIcon(string iconName)
    {
        // Clearing overrideSprite lets the Image fall back to its sprite; the load request below
        // is still issued for every name, empty included.
        if (iconName.Length == 0)
        {
            _iconImage.overrideSprite = null;
        }
        Singleton<UIManager>.Instance.OrderLoadIcon(iconName, OnIconTextureReturn);
    }

    public void SetFillValue(float fillPercent, int fillCount)
    {
        _fillLine.fillAmount = fillPercent;
        _fillCount.text = fillCount.ToString();
        // A count of 0 clears IsReady, so UpdateIconMaterial swaps in the grayscale material.
        IsReady = fillCount > 0;
        UpdateIconMaterial();
    }

    public void UpdateIconMaterial()
    {
        _iconImage.material = IsReady ? null : UIManager.UIGrayScaleMaterial;
    }

    void OnIconTextureReturn(string name, Sprite orderSprite)
    {
        _iconImage.sprite = orderSprite;
        UpdateIconMaterial();
    }
}
