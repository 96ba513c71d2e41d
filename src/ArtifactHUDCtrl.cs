/*
 * Drives the artifact HUD: an icon, a mana counter and two fill bars. SetManaAmount moves
 * ManaPreLine to the new ratio at once, while ManaLine trails behind it. Update lets ManaLine
 * catch up after ManaLineFollowDelay seconds and spins a glow while the bar is full. Reset, which
 * Awake also runs, clears the icon and empties both bars.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Artifact HUD Auto Refresh while Activated
/// </summary>
public class ArtifactHUDCtrl : UIBase
{
    public Image SkillIcon;
    public Image ManaPreLine;
    public Image ManaLine;
    public Image ManaGlow;
    public XTextMeshUGUI ManaNumber;
    public GameObject HintObject;

    [Range(0.25f, 4)]
    public float ManaLineFollowSpeed = 1f;
    [Range(0, 2)]
    public float ManaLineFollowDelay = 0.5f;

    private int _prevRemainMana;
    private float _manaLineFollowDelayTimer;

    private StringBuilder _numberStrBuilder = new StringBuilder();

    /// <summary>
    /// Fullness is read from the leading bar, so the glow and hint appear as soon as mana reaches
    /// the cap, before the trailing bar gets there.
    /// </summary>
    public bool IsManaFullFilled { get { return this.ManaPreLine.fillAmount >= 1f; } }

    private void Awake()
    {
        this.Reset();
    }

    private void Update()
    {
        this.UpdateGlowEffect();
        this.UpdateManaLine();
    }

    private void UpdateGlowEffect()
    {
        ManaGlow.gameObject.SetActive(this.IsManaFullFilled);
        HintObject.SetActive(this.IsManaFullFilled);
        if (IsManaFullFilled)
        {
            ManaGlow.transform.eulerAngles = new Vector3(0, 0, Time.time * 180);
        }
    }

    private void UpdateManaLine()
    {
        _manaLineFollowDelayTimer += Time.deltaTime;
        // The delay timer keeps counting and is reset only when mana rises with follow enabled, so
        // later frames move ManaLine right away.
        if (_manaLineFollowDelayTimer > ManaLineFollowDelay)
        {
            if (ManaPreLine.fillAmount > ManaLine.fillAmount)
            {
                ManaLine.fillAmount = XMath.LinearLerp(ManaLine.fillAmount, ManaPreLine.fillAmount, ManaLineFollowSpeed * Time.deltaTime, true);
            }
            else
            {
                // A trailing bar that is level with or above the leading bar snaps to it instead
                // of lerping.
                ManaLine.fillAmount = ManaPreLine.fillAmount;
            }
        }
    }

    /// <summary>
    /// 玩家角色消亡
    /// 游戏结算完毕
    /// </summary>
    public void Reset()
    {
        this.SetArtifactIcon(string.Empty);
        this.SetManaAmount(0, 0, false);
    }

    public void SetArtifactIcon(string iconName)
    {
        // Trim is called on iconName, so it must not be null. A blank or whitespace-only name
        // clears the icon and hides the counter.
        var card = iconName.Trim();
        if (card.Length == 0)
        {
            SkillIcon.overrideSprite = null;
            this.ManaNumber.gameObject.SetActive(false);
        }
        else
        {
            UIManager.Instance.OrderLoadIcon(card, this.OnIconReturn);
        }
    }

    private void OnIconReturn(string name, Sprite sprite)
    {
        this.SkillIcon.overrideSprite = sprite;
    }

    public void SetManaAmount(int remainMana, int manaCap, bool follow = true)
    {
        // A cap of zero hides the counter and empties both bars, which is the state Reset relies
        // on.
        if (manaCap == 0)
        {
            this.ManaNumber.gameObject.SetActive(false);
            this.ManaPreLine.fillAmount = 0;
            this.ManaLine.fillAmount = 0;
        }
        else
        {
            this.ManaNumber.gameObject.SetActive(true);
            remainMana = Mathf.Max(0, remainMana);
            manaCap = Mathf.Max(1, manaCap);
            this._numberStrBuilder.Length = 0;
            this._numberStrBuilder.Append(remainMana);
            this._numberStrBuilder.Append("l");
            this._numberStrBuilder.Append(manaCap);
            this.ManaNumber.text = this._numberStrBuilder.ToString();
            this.ManaPreLine.fillAmount = Mathf.Clamp01((float)remainMana / manaCap);

            // Example: with a cap of 100, remain going from 40 to 70 with follow sets ManaPreLine
            // to 0.7 at once, keeps ManaLine at 0.4 and restarts the delay. ManaLine then starts
            // rising after ManaLineFollowDelay seconds. A drop, reaching the cap, or follow set to
            // false snaps ManaLine instead. An unchanged remain value leaves ManaLine alone.
            if (this._prevRemainMana != remainMana)
            {
                this._prevRemainMana = remainMana;
                if (!follow || remainMana == manaCap || this.ManaPreLine.fillAmount < this.ManaLine.fillAmount)
                {
                    this.ManaLine.fillAmount = this.ManaPreLine.fillAmount;
                }
                else
                {
                    this._manaLineFollowDelayTimer = 0f;
                }
            }
        }
    }
}
