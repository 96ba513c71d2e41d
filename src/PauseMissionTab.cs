/*
 * Builds a mission window from PrefabControl as a child of this tab the first time Awake or Select
 * runs, so Select also works if it comes first. Selection and input commands are then forwarded to
 * that window's Pause_MissionWindow component when one exists.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PauseMissionTab : UIMenuChild
{
    [Header("Prefab")]
    public GameObject PrefabControl;

    private Pause_MissionWindow m_MissionWindow;

    private bool m_InitView;

    #region UI生命周期函数
    void Awake()
    {
        InitView();
    }

    public void Select(bool selected)
    {
        InitView();
        gameObject.SetActive(selected);
        // The window is told it was selected only when the tab is being shown, not when it is
        // hidden.
        if (selected && m_MissionWindow)
        {
            m_MissionWindow.Selected();
        }
    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        if (m_MissionWindow)
        {
            m_MissionWindow.HandleInputCommand(inCmdState);
        }
    }

    private void InitView()
    {
        if (!m_InitView)
        {
            m_InitView = true;
            GameObject control = GameObject.Instantiate(PrefabControl) as GameObject;
            control.transform.SetParent(this.transform);
            control.transform.ResetLocalPropertyS();
            m_MissionWindow = control.GetComponent<Pause_MissionWindow>();
        }
    }
    #endregion

}
