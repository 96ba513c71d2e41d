/*
 * Shows a speaker name and a line of localized dialog that types itself out character by
 * character, each new character fading in from transparent. PresentDialog loads and truncates the
 * text, then resets the progress and the per-character alphas. Update then fades the background in
 * and, until IsCompleted, calls UpdatePresentingContent to reveal more characters and rebuild the
 * shown text with color tags. CompleteInmediatly jumps straight to the full plain text and marks
 * every alpha as opaque, which makes IsCompleted true and stops the per-frame rebuild.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogWindowCtrl : UIBase {
    #region public field

    public Image DialogBG;
    public float DialogBGFadeDuration = 0.25f;
    public RectTransform TxtMeshTransform;
    public float PresentSpeed = 20f;
    public float AlphaSpeed = 10f;
    public int MaxLengthOfText = 100;
    public TextMeshProUGUI NameOfSpeaker;
    public TextMeshProUGUI DialogContent;

    #endregion

    #region private field

    private StringBuilder _speakerName = new StringBuilder();
    private StringBuilder _visibleText = new StringBuilder();
    private float _showUpTimer;
    private bool _canSkip = true;
    /// <summary>
    /// Alpha for each character index of _contentToPresent. Awake calls Resize on it with
    /// MaxLengthOfText, and only the first content-length entries are reset, raised or filled.
    /// </summary>
    private List<float> _textAlphas = new List<float>();
    private string _contentToPresent = string.Empty;
    /// <summary>
    /// Kept as a float so fractional progress carries over between frames; casting to int gives the
    /// count of characters shown.
    /// </summary>
    private float _presentedLength;

    #endregion

    #region public property

    /// <summary>
    /// True for empty content, or when every character is revealed and the last one is at full
    /// alpha. Every revealed character gains the same alpha offset each frame and earlier ones
    /// started sooner, so they are opaque too.
    /// </summary>
    public bool IsCompleted {
        get {
            return _contentToPresent.Length == 0
                   || (int)_presentedLength >= _contentToPresent.Length
                      && _textAlphas[(int)_presentedLength - 1] >= 1f;
        }
    }

    #endregion

    #region unity

    private void Awake() {
        _textAlphas.Resize(MaxLengthOfText, 0);

        //Hide "BtnBack_AND".
        XButton xBtnOfBack = base.transform.FindComponentAtPath<XButton>("BtnBack_AND");
        if (xBtnOfBack) {
            xBtnOfBack.gameObject.SetActive(false);
        }
    }

    protected override void OnShow() {
        base.OnShow();
    }

    protected override void OnHide() {
        base.OnHide();
        // Resetting the timer makes the background fade in again the next time the window shows.
        this._showUpTimer = 0.0f;
        this.DialogBG.ColorAlpha(0.0f);
    }

    private void Update() {
        // Ramps the background alpha linearly up to 0.625 over DialogBGFadeDuration and then holds
        // it. With 0.25 s, after 0.125 s the alpha is 0.3125.
        if (this._showUpTimer < DialogBGFadeDuration) {
            this._showUpTimer += Time.deltaTime;
            this.DialogBG.ColorAlpha(this._showUpTimer * 0.625f / DialogBGFadeDuration);
        } else {
            this.DialogBG.ColorAlpha(0.625f);
        }

        if (!this.IsCompleted) {
            this.UpdatePresentingContent(Time.deltaTime);
        }
    }

    #endregion

    #region public method

    public void PresentDialog(int nameId, int contentId, bool canSkip) {
        this.SetSpeakerName(nameId);

        //parse text.
        string valueOfId = Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(contentId);
        this._contentToPresent = valueOfId;

        // Truncation keeps every index used on the alpha list below MaxLengthOfText.
        if (this._contentToPresent.Length > this.MaxLengthOfText) {
            this._contentToPresent = this._contentToPresent.Substring(0, this.MaxLengthOfText);
        }

        this._presentedLength = 0f;
        this.DialogContent.text = string.Empty;
        this.ResetTextAlphas();
        this.UpdateTxtMesh(canSkip);
    }

    private void UpdateTxtMesh(bool canSkip) {
        // The indicator's scale changes only when canSkip differs from the stored flag. A scale of
        // zero hides it without deactivating its object.
        if ((this._canSkip != canSkip)) {
            this._canSkip = canSkip;

            this.TxtMeshTransform.localScale = (this._canSkip)
                ? Vector3.one
                : Vector3.zero;
        }
    }

    public void CompleteInmediatly() {
        // Filling every alpha to 1 makes IsCompleted true, so Update stops rebuilding and the
        // plain text set here stays.
        this._presentedLength = (float)this._contentToPresent.Length;
        this.DialogContent.text = this._contentToPresent.Substring(0, (int)this._presentedLength);
        this.FillAllContendAlphas();
    }

    #endregion

    #region private method

    private void SetSpeakerName(int name) {
        // Clears and reuses one builder, wrapping the localized name in 【 】 brackets.
        this._speakerName.Length = 0;
        this._speakerName.AppendFormat(
            "【{0}】",
            Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(name)
        );
        this.NameOfSpeaker.text = this._speakerName.ToString();
    }

    private void ResetTextAlphas() {
        for (int i = 0; i < this._contentToPresent.Length; i++) {
            this._textAlphas[i] = 0f;
        }
    }

    private void FillAllContendAlphas() {
        for (int i = 0; i < this._contentToPresent.Length; i++) {
            this._textAlphas[i] = 1f;
        }
    }

    private void UpdatePresentingContent(float deltaTime) {
        // Example: PresentSpeed 20 and a 0.05 s frame reveal one more character. AlphaSpeed 10
        // raises each unfinished character's alpha by 0.5, so a new character is tagged at 0.5,
        // then at 1.0, and from the next frame on it is appended plain.
        this._presentedLength += PresentSpeed * deltaTime;

        if (this._presentedLength > this._contentToPresent.Length) {
            this._presentedLength = this._contentToPresent.Length;
        }

        int length = (int)this._presentedLength;
        string content = this._contentToPresent.Substring(0, length);

        this._visibleText.Length = 0;

        float alphaOffset = deltaTime * AlphaSpeed;

        for (int i = 0; i < content.Length; i++) {
            if (i < MaxLengthOfText) {
                char word = content[i];

                if (this._textAlphas[i] < 1f) {
                    this._textAlphas[i] += alphaOffset;
                    string wordWithAlpha = this.GenerateWordWithAlpha(word, this._textAlphas[i]);
                    this._visibleText.Append(wordWithAlpha);
                } else {
                    this._visibleText.Append(word);
                }
            } else {
                this._visibleText.Append(content[i]);
            }
        }

        this.DialogContent.text = this._visibleText.ToString();
    }

    /// <summary>
    /// Builds a TextMeshPro rich-text color tag with white and a two-digit hex alpha. 0.5 gives
    /// 127, "7f"; 0.04 gives 10, "a", padded to "0a".
    /// </summary>
    private string GenerateWordWithAlpha(char word, float alpha) {
        float clampedAlpha = Mathf.Clamp01(alpha);
        int numAlpha = (int)(clampedAlpha * 255f);
        string sAlpha = numAlpha.ToString("x").PadLeft(2, '0');
        return string.Format("<color=#ffffff{0}>{1}</color>", sAlpha, word);
    }

    #endregion
}
