/*
 * Shows a combat score as up to five level points, a coloured fill line and a bonus factor.
 * SetContent sets these values and decides whether the group should be visible, and Update fades
 * the CanvasGroup toward that state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Update Content after setting GameObject be active
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class CombatScoreHUDCtrl : UIBase
{
    public Image ScoreLine;

    public List<Color> LevelColors;

    public GameObject LevelPoint1;
    public GameObject LevelPoint2;
    public GameObject LevelPoint3;
    public GameObject LevelPoint4;
    public GameObject LevelPoint5;

    public XTextMeshUGUI BonusFactor;

    private CanvasGroup _canvasGp;
    private float _fadeSpeed;
    private bool _showUp;

    [Range(0.125f, 1.5f)]
    public float FadeInDuration = 0.5f;

    private void Start()
    {
        this._canvasGp = this.GetComponent<CanvasGroup>();
        this._canvasGp.alpha = 0;
        // The speed is computed once in Start, so changes to FadeInDuration after that have no
        // effect. The same speed is used for fading out.
        this._fadeSpeed = 1f / FadeInDuration;
    }

    private void Update()
    {
        if (this._showUp && this._canvasGp.alpha < 1f)
        {
            this._canvasGp.alpha = Mathf.Clamp01(this._canvasGp.alpha + Time.deltaTime * this._fadeSpeed);
        }
        else if (!this._showUp && this._canvasGp.alpha > 0f)
        {
            this._canvasGp.alpha = Mathf.Clamp01(this._canvasGp.alpha - Time.deltaTime * this._fadeSpeed);
        }
    }

    public void SetContent(int level, float fillLine, float bonusFactor)
    {
        // The HUD is visible when there is any level or any fill.
        this._showUp = level > 0 || fillLine > 0;
        this.BonusFactor.text = bonusFactor.ToString();
        this.LevelPoint1.SetActive(level > 0);
        this.LevelPoint2.SetActive(level > 1);
        this.LevelPoint3.SetActive(level > 2);
        this.LevelPoint4.SetActive(level > 3);
        this.LevelPoint5.SetActive(level > 4);
        this.ScoreLine.fillAmount = fillLine;
        // Level indexes LevelColors directly, so it must not be negative, and levels at or beyond
        // the list length use white. Example: with three colours, level 2 uses the third colour
        // and level 3 is white.
        this.ScoreLine.color = level >= this.LevelColors.Count ? Color.white : this.LevelColors[level];
    }
}
