/*
 * Lets the player pick the UI language from a vertical list built from XUtil.GetMultipLanguage().
 * OnShow builds the container once, creates one LanguageItem per language, highlights the current
 * language and stores it in _lastLanguage. The container's select handler applies an item's
 * language at once and refreshes the listed layouts and texts. Cancel or escape outside the first
 * play restores the stored language. Clicking an item either ends the first play and opens the
 * title menu, or returns to the previous menu.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class OptionLanguageMenu : MenuBase
{
    [Header("Property")]
    public GameObject GridContainer;
    public GameObject GridItem;
    public Transform AppendRoot;

    [Header("Grid")]
    public UIContainerInitializeVo.VeriticalContainerVo VerticalVo;
    public Transform SelectFx;

    private UIVerticalContainer<LanguageItem> m_VerticalContainer;
    public List<CommandLayout> CommandLayouts;
    public List<XTextMeshUGUI> TxtMeshs;
    public List<GameObject> HideFirstPlay;

    private bool m_bInitView;

    /// <summary>
    /// Language that was active when the menu opened; it is emptied after one cancel restores it,
    /// so later cancels do not switch again.
    /// </summary>
    private string _lastLanguage = string.Empty;

    protected override void OnShow()
    {
        base.OnShow();
        // InitView must run first, because RebuildLanguageItemS uses m_VerticalContainer, which
        // InitView creates.
        InitView();
        HideFirstPlayObjs();
        RebuildLanguageItemS();
        _lastLanguage = Singleton<UIManager>.Instance.UIMultipleLanguage.CurrentLanguage;
    }

    private void HideFirstPlayObjs()
    {
        var hide = Singleton<SaveDataManager>.Instance.GameSettings.IsFirstPlay;
        // On the first play the listed objects are hidden; after that they are shown again on each
        // OnShow.
        HideFirstPlay.ForEach(obj => obj.SetActive(!hide));
    }

    private void InitView()
    {
        if (!m_bInitView)
        {
            m_bInitView = true;
            // One visible row per language, so three languages give VisibleRow 3.
            VerticalVo.VisibleRow = XUtil.GetMultipLanguage().Length;
            m_VerticalContainer = UIVerticalContainer<LanguageItem>.CreateGridContainer(GridContainer, AppendRoot, VerticalVo);
            m_VerticalContainer.AddUpdateItemAct(new UIContainer<LanguageItem>.SelectItemHandler(OnUpdateItem));
            m_VerticalContainer.AddSelectItemAct(new UIContainer<LanguageItem>.SelectItemHandler(OnSelectItem));
        }

    }

    private void OnSelectItem(LanguageItem item)
    {
        // The item's label text, trimmed, serves as the language name; it is the string SetTxtName
        // wrote from XUtil.GetMultipLanguage().
        Singleton<UIManager>.Instance.UIMultipleLanguage.SetNewLanguage(item.TxtName.text.Trim());

        CommandLayout commandLayout = null;
        // Layouts and text meshes are refreshed after the switch; null or destroyed entries are
        // skipped by the Unity bool check.
        for (int i = 0; i < CommandLayouts.Count; ++i)
        {
            commandLayout = CommandLayouts[i];
            if (commandLayout)
            {
                commandLayout.RefreshLayout();
            }
        }

        XTextMeshUGUI textMesh = null;
        for (int i = 0; i < TxtMeshs.Count; ++i)
        {
            textMesh = TxtMeshs[i];
            if (textMesh)
            {
                textMesh.RefreshView();
            }
        }
    }

    private void OnUpdateItem(LanguageItem item)
    {
        if (SelectFx)
        {
            SelectFx.gameObject.SetActive(true);
            SelectFx.position = item.m_Transform.position;
        }
    }

    private void RebuildLanguageItemS()
    {
        if (SelectFx)
            SelectFx.gameObject.SetActive(false);

        var curLanguage = Singleton<UIManager>.Instance.UIMultipleLanguage.CurrentLanguage;
        var languages = XUtil.GetMultipLanguage();
        XButton defaultBtn = null;
        // Requests languages.Length items from the GridItem template; the loop assumes item i
        // matches languages[i].
        var languageItemS = m_VerticalContainer.RecycleAndCreateItemS(GridItem, languages.Length, false);
        for (int i = 0; i < languageItemS.Count; ++i)
        {
            languageItemS[i].SetTxtName(languages[i]);
            // Exact, case-sensitive match: with languages English and French and current language
            // French, the second button becomes the default.
            if (string.Equals(languages[i], curLanguage))
            {
                defaultBtn = languageItemS[i].ItemButton;
            }

        }

        // Falls back to the first item when no name matches, which needs at least one language.
        if (defaultBtn == null)
        {
            defaultBtn = languageItemS[0].ItemButton;
        }

        GridItem.SetActive(false);
        if (defaultBtn != null)
        {
            defaultBtn.Select();
            defaultBtn.ForceHighlight();
        }

    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        if (inCmdState.InputState == EInputState.Press)
        {
            switch (inCmdState.InputCommand)
            {
                case EInGameCommand.UI_Cancel:
                case EInGameCommand.UI_Escape:
                // Reverts only outside the first play and only once per show, since _lastLanguage
                // is emptied right after.
                if (!string.IsNullOrEmpty(_lastLanguage) && !Singleton<SaveDataManager>.Instance.GameSettings.IsFirstPlay)
                {
                    Singleton<UIManager>.Instance.UIMultipleLanguage.SetNewLanguage(_lastLanguage);
                    _lastLanguage = string.Empty;
                }

                // On the first play, cancel and escape do not revert; Do() is called on the
                // command before the base handler runs.
                if (Singleton<SaveDataManager>.Instance.GameSettings.IsFirstPlay)
                {
                    inCmdState.Do();
                }
                break;
            }
        }

        base.HandleInputCommand(inCmdState);
    }

    public class LanguageItem : UIContainer<LanguageItem>.UIGridItem
    {
        public XTextMeshUGUI TxtName;

        protected override void OnInitialize(Transform itemTrans)
        {
            TxtName = itemTrans.FindComponentAtPath<XTextMeshUGUI>("Value");
        }

        public void SetTxtName(string name)
        {
            if (TxtName)
            {
                TxtName.text = name;
            }
            // Recycled items may still carry the enlarged selected look, so each new name starts
            // in the deselected style.
            OnDeselectFx();
        }

        protected override void OnClickButton()
        {
            // The first-play flag is cleared and saved before the title menu opens, so later
            // clicks take the else branch back to the previous menu.
            if (Singleton<SaveDataManager>.Instance.GameSettings.IsFirstPlay)
            {
                Singleton<SaveDataManager>.Instance.GameSettings.IsFirstPlay = false;
                Singleton<SaveDataManager>.Instance.SaveGameSettings();
                Singleton<UIManager>.Instance.ShowUI(EMenuType.TitleMenu);
            }
            else
            {
                Singleton<UIManager>.Instance.BackToPrevUI(EMenuType.OptionLanguageMenu);
            }
        }

        protected override void OnSelecteButton()
        {
            base.OnSelecteButton();
            OnSelectFx();
        }

        protected override void OnDeseletectButton()
        {
            base.OnDeseletectButton();
            OnDeselectFx();
        }

        private void OnSelectFx()
        {
            TxtName.SetFontSize(35);
            TxtName.color = Color.white;
        }

        private void OnDeselectFx()
        {
            TxtName.SetFontSize(27);
            TxtName.color = StaticColor.CustomGray;
        }
    }
}
