/*
 * Each time the object is enabled, sets its Image to one of two inspector-set sprite names, chosen
 * by which protagonist is current.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProtagIconSetting : MonoBehaviour {
    public string IconLYC;
    public string IconXHX;

    private Image _imgIcon;

    private bool _bInit;

    /// <summary>
    /// Looks up the Image only on the first call, so later enables reuse the cached reference.
    /// </summary>
    private void InitView()
    {
        if (false == _bInit)
        {
            _bInit = true;
            _imgIcon = GetComponent<Image>();
        }
    }

    // Use this for initialization
    void OnEnable ()
    {
        InitView();
        ProtagRuntimeData currProtagData = Singleton<SaveDataManager>.Instance.CurrProtagData;
        // With no current protagonist data, or a character the switch does not list, the icon is
        // left unchanged.
        if (currProtagData != null)
        {
            switch (currProtagData.CharacterEnum)
            {
                case EProtagnist.LuYunChuan:
                    _imgIcon.OrderSetSprite(IconLYC, false);
                    break;
                case EProtagnist.XiaHouXue:
                    _imgIcon.OrderSetSprite(IconXHX, false);
                    break;
            }
        }
    }
}
