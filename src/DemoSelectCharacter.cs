/*
 * Character selection screen for two protagonists. Awake hooks each button's select callback to
 * OnSelectCharacter and both clicks to one shared handler. Selecting records the character, gives
 * its button the default material and the other the grayscale one, and dims the other's info panel
 * to 25% alpha. A click starts a new game in the stored slot with the last selected character and
 * the stored difficulty, then shows the gamepad window.
 */
using UnityEngine;
using UnityEngine.UI;

public class DemoSelectCharacter : MenuBase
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
    /// Holds the enum default until a select callback fires; a click always uses whichever
    /// character was selected last.
    /// </summary>
    EProtagnist CurrProtag;
    int slot;
    int difficulty;

    /// <summary>
    /// Both values are read only in OnClickCharacter, so they must be set before a click; until
    /// then both are 0.
    /// </summary>
    public void SetDifficulty(int slot, int difficulty)
    {
        this.slot = slot;
        this.difficulty = difficulty;
    }


    void Awake()
    {
        // xhx
        Xhx.AddOnSelectAct(()=>OnSelectCharacter(EProtagnist.XiaHouXue));
        // Both buttons share this handler, so the character started comes from CurrProtag, not
        // from which button was clicked.
        Xhx.onClick.AddListener(OnClickCharacter);

        // lyc
        Lyc.AddOnSelectAct(()=>OnSelectCharacter(EProtagnist.LuYunChuan));
        Lyc.onClick.AddListener(OnClickCharacter);
    }


    void OnSelectCharacter(EProtagnist protag)
    {
        CurrProtag = protag;
        switch(protag)
        {
            case EProtagnist.LuYunChuan:
                Xhx.image.material = UIManager.UIGrayScaleMaterial;
                Lyc.image.material = UIManager.UIDefaultMaterial;
                Set_XHX_InfoAlpha(0.25f);
                Set_LYC_InfoAlpha(1f);
                break;
            case EProtagnist.XiaHouXue:
                Xhx.image.material = UIManager.UIDefaultMaterial;
                Lyc.image.material = UIManager.UIGrayScaleMaterial;
                Set_XHX_InfoAlpha(1f);
                Set_LYC_InfoAlpha(0.25f);
                break;
        }
    }

    void OnClickCharacter()
    {
        // The new save is started first, and the difficulty is then written to the game data
        // current at that point.
        Singleton<SaveDataManager>.Instance.PlayWithSaveSlot_New(slot, CurrProtag);
        Singleton<UIManager>.Instance.MapShowingFlag = false;

        Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.SetDifficulty(difficulty);
        Singleton<UIManager>.Instance.ShowUI(EMenuType.GamePadWindow);
    }

    void Set_XHX_InfoAlpha(float alpha)
    {
        SetImageAlphas(XHX_InfoImages, alpha);
        SetTextAlphas(XHX_InfoTexts, alpha);

        // The stat number fields sit outside the info arrays, so each one is faded separately.
        XHX_HealthNum.color = XUtil.SetColorAlpha(XHX_HealthNum.color, alpha);
        XHX_StaminaNum.color = XUtil.SetColorAlpha(XHX_StaminaNum.color, alpha);
        XHX_StrengthNum.color = XUtil.SetColorAlpha(XHX_StrengthNum.color, alpha);

        XHXProcess.color = XUtil.SetColorAlpha(XHXProcess.color, alpha);
    }
    void Set_LYC_InfoAlpha(float alpha)
    {
        SetImageAlphas(LYC_InfoImages, alpha);
        SetTextAlphas(LYC_InfoTexts, alpha);

        LYC_HealthNum.color = XUtil.SetColorAlpha(LYC_HealthNum.color, alpha);
        LYC_StaminaNum.color = XUtil.SetColorAlpha(LYC_StaminaNum.color, alpha);
        LYC_StrengthNum.color = XUtil.SetColorAlpha(LYC_StrengthNum.color, alpha);

        LYCProcess.color = XUtil.SetColorAlpha(LYCProcess.color, alpha);
    }

    /// <summary>
    /// Rewrites each element's color through XUtil.SetColorAlpha with the given alpha; an empty
    /// array changes nothing.
    /// </summary>
    void SetImageAlphas(Image[] images, float alpha)
    {
        for(int i = 0; i < images.Length; i++)
        {
            images[i].color = XUtil.SetColorAlpha(images[i].color, alpha);
        }
    }

    void SetTextAlphas(XTextMeshUGUI[] texts, float alpha)
    {
        for (int i = 0; i < texts.Length; i++)
        {
            texts[i].color = XUtil.SetColorAlpha(texts[i].color, alpha);
        }
    }
}
