/*
 * Swaps an Image's sprite to match the current input device. The keyboard gets KeyboardIcon, Xbox
 * and DualShock 4 share XBoxIcon, and other devices keep the current sprite. The current device is
 * applied in Awake, and ChangeInput events are listened for afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
[AddComponentMenu("UI/XImage", 30)]
public class XImage : MonoBehaviour
{
    /// <summary>
    /// 需要显示输入设备类图片的图片组件
    /// </summary>
    UnityEngine.UI.Image m_ChangeImg;

    /// <summary>
    /// 键盘的图标
    /// </summary>
    public Sprite KeyboardIcon;

    /// <summary>
    /// xbox配置的图标
    /// </summary>
    public Sprite XBoxIcon;

    private EInputDevice m_CurrentInput;

    private void Awake()
    {
        // Reads the Image on the same GameObject; when there is none, every change is ignored.
        m_ChangeImg = GetComponent<Image>();
        InitMultipleInput();
    }

    /// <summary>
    /// 初始化多输入设备;
    /// 自己默认注册一下多输入就行了;
    /// </summary>
    private void InitMultipleInput()
    {
        ChangeInput(Singleton<UserInputManager>.Instance.currentInput);
        EventManager.AddListener(EEventComamnd.ChangeInput, ChangeInput);
    }
    /// <summary>
    /// 改变输入方式;
    /// </summary>
    /// <param name="obj"></param>
    private void ChangeInput(object obj)
    {
        // The event payload must be an EInputDevice value.
        EInputDevice curInput = (EInputDevice)obj;
        // Repeats of the stored device are skipped. m_CurrentInput starts at the enum's default
        // value, so a device equal to that default is treated as already applied.
        if (m_CurrentInput == curInput || m_ChangeImg == null)
        {
            return;
        }

        m_CurrentInput = curInput;

        switch (m_CurrentInput)
        {
            case EInputDevice.Keyboard:
                m_ChangeImg.sprite = KeyboardIcon;
                break;
            case EInputDevice.XBOX:
            case EInputDevice.DualShock4:
                m_ChangeImg.sprite = XBoxIcon;
                break;
            default:
                //其他设备保持原图标不变
                break;
        }
        // Runs after every accepted device change, including devices that keep the old sprite.
        m_ChangeImg.SetNativeSize();
    }
}
