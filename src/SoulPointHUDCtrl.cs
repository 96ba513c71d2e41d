/*
 * Displays the soul total and the latest change to it. RefreshSoulNumber sets the total at once
 * and cancels any pending count. AddSoul accumulates a signed delta, which is shown for
 * AddNumberDuration seconds, and makes Update count the displayed total toward the new value. Both
 * calls play an animator effect. Its images are hidden again when the animator's bool callback
 * passes false to OnBoolAct.
 */
using UnityEngine.UI;

public class SoulPointHUDCtrl : UIBase
{
    public float TotalNumberModSpeed = 0.75f;
    public float AddNumberDuration = 3f;
    public AnimatorCtrl m_SoulAnimator;

    private Text _soulNumber;
    private Text _addSoulNumber;
    private float _currTotal, _destTotal;
    private float _addNumber;
    private float _addNumberCountDown;
    private float _currModSpeed;

    //特效
    private Image m_EffectImage1;
    private Image m_EffectImage2;
    private bool m_Initialize = false;

    private void Awake()
    {
        m_Initialize = true;
        _soulNumber = transform.Find("SoulNumber").GetComponent<Text>();
        _addSoulNumber = transform.Find("AddSoulNumber").GetComponent<Text>();

        m_EffectImage1 = transform.FindComponentAtPath<Image>("FX_UI_linghuo/Image");
        m_EffectImage2 = transform.FindComponentAtPath<Image>("FX_UI_linghuo/Image2");

        m_SoulAnimator.AddBoolAct(OnBoolAct);
    }

    private void Update()
    {
        _addNumberCountDown -= UnityEngine.Time.deltaTime;
        // The delta label stays visible while the countdown runs. When the countdown ends, the
        // label is hidden and the accumulated delta is cleared, so the next AddSoul starts from
        // zero.
        if (_addNumberCountDown > 0f)
        {
            SetAddNumberAlpha(1f);
        }
        else
        {
            SetAddNumberAlpha(0f);
            _addNumber = 0f;
        }

        if (_currModSpeed != 0f)
        {
            _currTotal += _currModSpeed * UnityEngine.Time.deltaTime;
            // The count snaps to the target once it passes it in the direction of travel, and
            // setting the speed to zero stops further counting.
            if (_currModSpeed > 0f && _currTotal > _destTotal || _currModSpeed < 0f && _currTotal < _destTotal)
            {
                _currTotal = _destTotal;
                _currModSpeed = 0f;
            }
            SetTotalNumber((int)_currTotal);
        }
    }

    public void RefreshSoulNumber(int totalNumber, int addNumber = 0, float addNumberAlpha = 0f)
    {
        PlaySoulEffect();
        _currTotal = totalNumber;
        _destTotal = _currTotal;
        _currModSpeed = 0f;
        _addNumberCountDown = 0f;

        SetTotalNumber(totalNumber);
        SetAddNumber(addNumber);
        SetAddNumberAlpha(addNumberAlpha);
    }

    public void AddSoul(int newAdd, int newTotal)
    {
        PlaySoulEffect();
        // A delta whose sign is opposite to the running sum restarts the sum instead of adding to
        // it. For example, +5 then +3 shows 8, and a following -2 shows -2. A zero sum gives a
        // zero product, so the new delta is added.
        if ((newAdd * _addNumber) < 0f)
        {
            _addNumber = newAdd;
        }
        else
        {
            _addNumber += newAdd;
        }
        _destTotal = newTotal;
        // The speed is proportional to the gap at the time of the call, so the count takes about 1
        // / TotalNumberModSpeed seconds. For example, going from 100 to 160 at 0.75 gives 45 per
        // second and reaches 160 after about 1.33 s.
        _currModSpeed = (_destTotal - _currTotal) * TotalNumberModSpeed;
        SetAddNumber((int)_addNumber);

        _addNumberCountDown = AddNumberDuration;
    }

    void PlaySoulEffect()
    {
        if (!m_Initialize)
        {
            m_SoulAnimator.AddBoolAct(OnBoolAct);
        }

        if(m_SoulAnimator)
        {
            ShowEffect();
            m_SoulAnimator.SetBoolean("play", true);
        }
    }

    void OnBoolAct(bool bValue)
    {
        if(!bValue)
        {
            HideEffect();
        }
    }

    private void ShowEffect()
    {
        if (m_EffectImage1)
        {
            m_EffectImage1.enabled = true;
        }
        if (m_EffectImage2)
        {
            m_EffectImage2.enabled = true;
        }
    }

    private void HideEffect()
    {
        if (m_EffectImage1)
        {
            m_EffectImage1.enabled = false;
        }
        if (m_EffectImage2)
        {
            m_EffectImage2.enabled = false;
        }
    }

    void SetTotalNumber(int number)
    {
        _soulNumber.text = number.ToString();
    }

    private void SetAddNumber(int number)
    {
        _addSoulNumber.text = number.ToString();
        // Negative deltas are red and all others white, and the current alpha is kept so the fade
        // state set by SetAddNumberAlpha survives.
        _addSoulNumber.color = (number >= 0 ? new UnityEngine.Color(1f, 1f, 1f, _addSoulNumber.color.a) : new UnityEngine.Color(1f, 0f, 0f, _addSoulNumber.color.a));
    }

    private void SetAddNumberAlpha(float alpha)
    {
        _addSoulNumber.color = new UnityEngine.Color(_addSoulNumber.color.r, _addSoulNumber.color.g, _addSoulNumber.color.b, alpha);
    }
}
