/*
 * Shows a boss-kill banner. When shown, it plays the effect and, after DelayAudio seconds, a UI
 * sound. Each frame it fades the background alpha along BGAlphaCurve by elapsed seconds. Once
 * Duration passes, it asks UIManager to hide it, and the hide path resets alpha, effect and timer
 * for the next showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KillBossHintCtrl : UIBase {

    private Image _bg;

    private FXController _fx;

    public AnimationCurve BGAlphaCurve;

    public float Duration = 3f;

    private float _playTimer = 0f;

    public float DelayAudio = 1f;

    // Use this for initialization
    void Awake() {
        _bg = transform.Find("BG").GetComponent<Image>();
        _fx = transform.Find("FX_zhanmie").GetComponent<FXController>();

        Reset();
    }

    // Update is called once per frame
    void Update() {
        _playTimer += Time.deltaTime;
        if (_playTimer > Duration) {
            Singleton<UIManager>.Instance.HideUI(UIType);
        } else {
            float alpha = BGAlphaCurve.Evaluate(_playTimer);
            _bg.color = _bg.color.SetColorAlpha(alpha);
        }
    }

    public void Reset() {
        _bg.color = _bg.color.SetColorAlpha(0);
        _fx.Stop();
        _playTimer = 0;
    }

    protected override void OnShow() {
        base.OnShow();
        _fx.Play();
        // The delayed sound coroutine starts only when the object is active.
        if (gameObject.activeSelf) {
            StartCoroutine(DelayPlayAudio());
        }
    }

    IEnumerator DelayPlayAudio() {
        yield return new WaitForSeconds(DelayAudio);
        Singleton<AudioManager>.Instance.PlayUISound(EUISound.KillBoss);
    }

    protected override void OnHide() {
        base.OnHide();
        Reset();
    }
}
