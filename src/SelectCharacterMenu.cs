/*
 * A character-selection menu built around two protagonist buttons. Selecting a button records that
 * protagonist, gives its portrait the default material and the other the grayscale one, and fades
 * the other's info panel to 0.25 alpha while restoring its own to 1. Clicking either button starts
 * a new game with whichever protagonist was last selected. SetDifficulty should run before a
 * click, because the slot and difficulty it stores are passed on when the game starts.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SelectCharacterMenu : MenuBase
{
    public XButton Xhx;
    public XButton Lyc;


    [Space]
    public Image[] LYC_InfoImages;

    [Space(4)]
    public XTextMeshUGUI[] LYC_InfoTexts;

    [Space(4)]
    public XTextMeshUGUI LYC_HealthNum;
    public XTextMeshUGUI LYC_StaminaNum;
    public XTextMeshUGUI LYC_StrengthNum;

    [Space]
    public Image[] XHX_InfoImages;

    [Space(4)]
    public XTextMeshUGUI[] XHX_InfoTexts;

    [Space(4)]
    public XTextMeshUGUI XHX_HealthNum;
    public XTextMeshUGUI XHX_StaminaNum;
    public XTextMeshUGUI XHX_StrengthNum;

    public XTextMeshUGUI LYCProcess;
    public XTextMeshUGUI XHXProcess;

    /// <summary>
    /// Last selected protagonist. It holds the enum's default value until a select callback runs,
    /// and it is what a click passes to the new save.
    /// </summary>
    private EProtagnist CurrProtag;

    /// <summary>
    /// Written only by SetDifficulty, so both fields stay 0 if it was never called.
    /// </summary>
    private int slot;
    private int difficulty;

    public void SetDifficulty(int slot, int difficulty)
    {
        this.slot = slot;
        this.difficulty = difficulty;
    }

    private void Awake()
    {
        Xhx.AddOnSelectAct(() => OnSelectCharacter(EProtagnist.XiaHouXue));
        // Both buttons share one click handler that reads CurrProtag rather than the clicked
        // button, so the started character depends on the select callback having run first.
        Xhx.onClick.AddListener(OnClickCharacter);

        Lyc.AddOnSelectAct(() => OnSelectCharacter(EProtagnist.LuYunChuan));
        Lyc.onClick.AddListener(OnClickCharacter);
    }

    private void OnSelectCharacter(EProtagnist protag)
    {
        CurrProtag = protag;
        switch (protag)
        {
            // None and unlisted values leave the visuals unchanged but still overwrite CurrProtag.
            case EProtagnist.None:
                break;
            case EProtagnist.LuYunChuan:
                Xhx.image.material = UIManager.UIGrayScaleMaterial;
                Lyc.image.material = UIManager.UIDefaultMaterial;

                Set_XHX_InfoAlpha(0.25f);
                Set_LYC_InfoAlpha(1);
                break;
            case EProtagnist.XiaHouXue:
                Xhx.image.material = UIManager.UIDefaultMaterial;
                Lyc.image.material = UIManager.UIGrayScaleMaterial;

                Set_XHX_InfoAlpha(1);
                Set_LYC_InfoAlpha(0.25f);
                break;
            default:
                break;
        }
    }

    private void OnClickCharacter()
    {
        Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.Normal);
        // The new game is created for the slot before the difficulty is written into
        // CurrGameData's character data.
        Singleton<SaveDataManager>.Instance.PlayWithSaveSlot_New(slot, CurrProtag);
        Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.SetDifficulty(difficulty);
        Singleton<UIManager>.Instance.ShowUI(EMenuType.GameFirstTxtMenu);
    }

    /// <summary>
    /// Applies one alpha to each image, text, stat number and progress text of this panel.
    /// </summary>
    private void Set_XHX_InfoAlpha(float alpha)
    {
        SetImageAlphas(XHX_InfoImages, alpha);
        SetTextAlphas(XHX_InfoTexts, alpha);

        XHX_HealthNum.color = XUtil.SetColorAlpha(XHX_HealthNum.color, alpha);
        XHX_StaminaNum.color = XUtil.SetColorAlpha(XHX_StaminaNum.color, alpha);
        XHX_StrengthNum.color = XUtil.SetColorAlpha(XHX_StrengthNum.color, alpha);
        XHXProcess.color = XUtil.SetColorAlpha(XHXProcess.color, alpha);
    }
    private void Set_LYC_InfoAlpha(float alpha)
    {
        SetImageAlphas(LYC_InfoImages, alpha);
        SetTextAlphas(LYC_InfoTexts, alpha);

        LYC_HealthNum.color = XUtil.SetColorAlpha(LYC_HealthNum.color, alpha);
        LYC_StaminaNum.color = XUtil.SetColorAlpha(LYC_StaminaNum.color, alpha);
        LYC_StrengthNum.color = XUtil.SetColorAlpha(LYC_StrengthNum.color, alpha);
        LYCProcess.color = XUtil.SetColorAlpha(LYCProcess.color, alpha);
    }

    /// <summary>
    /// An empty array changes nothing.
    /// </summary>
    private void SetImageAlphas(Image[] images, float alpha)
    {
        for (int i = 0; i < images.Length; i++)
        {
            images[i].color = XUtil.SetColorAlpha(images[i].color, alpha);
        }
    }

    private void SetTextAlphas(XTextMeshUGUI[] texts, float alpha)
    {
        for (int i = 0; i < texts.Length; i++)
        {
            texts[i].color = XUtil.SetColorAlpha(texts[i].color, alpha);
        }
    }
}
