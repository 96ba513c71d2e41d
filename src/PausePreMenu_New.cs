/*
 * Top-level pause menu that composes six sub-controllers and switches between two views. The
 * character view shows the entry list, stats and buffs; the story view shows the story grid and
 * its description; the story wear panel is present in both. Awake and OnShow both run a guarded
 * InitView, which initialises every sub-controller and wires the grid and wear panel callbacks
 * back to this class. Clicking a worn slot opens the story view on that story. Clicking a story in
 * the grid puts it into the wear panel and returns to the character view, and Cancel or Escape in
 * the story view also returns.
 */
using UnityEngine;
using System.Collections.Generic;

public class PausePreMenu_New : MenuBase
{
	public List<GameObject> LYCObjs;                        // 陆云川对应的菜单上的玩家朝向显示对象
    public List<GameObject> XHXObjs;                        // 夏侯薛对应的菜单上的玩家朝向显示对象
    public PausePreMenuCtrl MenuCtrl;                       // 菜单角色选项（右菜单，包含角色、套装、任务、说明、设置、教程、图鉴、退出）
    public PausePreCharaterCtrl CharaterCtrl;               // 菜单上方的人物等级、血魔攻击力显示信息
    public PausePreBuffCtrl BuffCtrl;                       // 主角身上的buff状态
    public PausePreStoryGridCtrl StoryGridCtrl;             // 套装栏套装列表
    public PausePreStoryDescCtrl StoryDescCtrl;             // 套装介绍(名称，描述，加成描述)
    public PausePreStoryWearCtrl StoryWearCtrl;             // 套装装备栏

    private bool _bInitialize;
    /// <summary>
    /// Records which view is showing; HandleInputCommand reads it to decide whether Cancel or
    /// Escape returns to the character view.
    /// </summary>
    private EPausePreOption _currentOption;
    /// <summary>
    /// One-shot request consumed by the next OnShow: any value above 0 is taken on through
    /// StoryWearCtrl and then reset to 0, so ForceSelectStoryWear must be called before the menu is
    /// shown.
    /// </summary>
    private int _forceSelectStoryId = 0;                    // 打开菜单的时候强制选择一个装备
	private enum EPausePreOption
	{
		None,
		Charater,               // 角色选项
		Story,                  // 套装选项
	}

	public void ForceSelectStoryWear(int storyId)
	{
		_forceSelectStoryId = storyId;
	}

    private void Awake()
    {
        InitView();
    }

	/// <summary>
    /// 初始化UI
    /// </summary>
	private void InitView()
	{
		if (!_bInitialize)
		{
			_bInitialize = true;
			MenuCtrl.InitView();
			CharaterCtrl.InitView();
			BuffCtrl.InitView();
			StoryGridCtrl.InitView();
			StoryDescCtrl.InitView();
			StoryWearCtrl.InitView();
            // The grid's Add*Act methods remove the handler before adding it, so these handlers
            // are registered once.
            StoryGridCtrl.AddSelectAct(OnSelectStory);
            StoryGridCtrl.AddClickAct(OnClickStory);
            StoryWearCtrl.AddClickAct(OnClickWearStory);
		}
	}

	/// <summary>
    /// 点击装备栏的护符，切换到护符列表并选中该护符
    /// </summary>
	private void OnClickWearStory(int obj)
	{
        ChangeOption(EPausePreOption.Story);
        StoryGridCtrl.Select(obj);        
	}

	/// <summary>
    /// 选中护符
    /// </summary>
	private void OnClickStory(StoryItem story)
	{
		// 显示被选中以及镶嵌的护符的装备
		StoryWearCtrl.SetStory(story);
		// 将显示切换回人物选项菜单
		ChangeOption(EPausePreOption.Charater);
        StoryWearCtrl.SelectLastSlot();
	}

	/// <summary>
    /// 切换选中的护符
    /// </summary>
    private void OnSelectStory(StoryItem story)
    {
        StoryDescCtrl.Refresh(story);
    }

	/// <summary>
    /// 显示菜单
    /// </summary>
	protected override void OnShow()
	{
		InitView();
		base.Show();
		Singleton<AudioManager>.Instance.PlayUISound(EUISound.ShowESC);
		// The blur runs only when the camera has a target; OnHide stops it under the same check.
		if (Singleton<ManagerRoot>.Instance.CameraCtrl.Target)
			Singleton<ManagerRoot>.Instance.CameraCtrl.Target.StartGaBlurEffect();
		ChangeProtag(Singleton<SaveDataManager>.Instance.CurrProtagData.CharacterEnum);
		// Every opening starts in the character view, whatever view was active when the menu was
		// last hidden.
		ChangeOption(EPausePreOption.Charater);
		StoryWearCtrl.OnShow();
        if(_forceSelectStoryId > 0)
        {
        	StoryWearCtrl.ForceTakeOnStory(_forceSelectStoryId);
        	_forceSelectStoryId = 0;
        }
	}

	/// <summary>
    /// 隐藏菜单
    /// </summary>
	protected override void OnHide()
	{
		base.OnHide();
		if (Singleton<ManagerRoot>.Instance.CameraCtrl.Target)
			Singleton<ManagerRoot>.Instance.CameraCtrl.Target.StopGaBlurEffect();
		StoryWearCtrl.StopEffect();
	}

	/// <summary>
    /// 监听输入
    /// </summary>
	public override void HandleInputCommand(InputCommandState inCmdState)
	{
		if (inCmdState.InputState == EInputState.Press)
		{
			switch (inCmdState.InputCommand)
			{
				case EInGameCommand.UI_Cancel:
				case EInGameCommand.UI_Escape:
					// Any Cancel or Escape press makes the entry list forget its last selection,
					// so its next OnShow starts at the first entry.
					MenuCtrl.Clear();
					if (_currentOption == EPausePreOption.Story)
					{
						ChangeOption(EPausePreOption.Charater);
						StoryWearCtrl.SelectLastSlot();
                        // Do is called only when leaving the story view; in the character view the
                        // command reaches the base handler without it.
                        inCmdState.Do();
					}
					break;
			}
		}
		base.HandleInputCommand(inCmdState);
	}

	/// <summary>
    /// 切换角色朝向
    /// </summary>
	private void ChangeProtag(EProtagnist protag)
	{
		// Each listed object is active only for its own protagonist; null entries are skipped, and
		// any other protagonist value deactivates both lists.
		foreach (GameObject obj in LYCObjs)
		{
			if (obj)
				obj.SetActive(protag == EProtagnist.LuYunChuan);
		}
		foreach (GameObject obj in XHXObjs)
		{
			if (obj)
				obj.SetActive(protag == EProtagnist.XiaHouXue);
		}
	}

	/// <summary>
    /// 切换菜单选项显示，在角色界面和护符栏界面切换
    /// </summary>
	private void ChangeOption(EPausePreOption option)
	{
		_currentOption = option;
		switch (_currentOption)
		{
			// None is handled the same way as the character view.
			case EPausePreOption.None:
			case EPausePreOption.Charater:
				{
					MenuCtrl.OnShow();
					CharaterCtrl.OnShow();
					BuffCtrl.OnShow();
					StoryGridCtrl.OnHide();
					StoryDescCtrl.OnHide();
					// The wear panel's item buttons are enabled in the character view and disabled
					// in the story view.
					StoryWearCtrl.SetValidItemButton(true);
				}
				break;
			case EPausePreOption.Story:
				{
					StoryGridCtrl.OnShow();
					StoryDescCtrl.OnShow();
					MenuCtrl.OnHide();
					CharaterCtrl.OnHide();
					BuffCtrl.OnHide();
					StoryWearCtrl.SetValidItemButton(false);
				}
				break;
		}
	}
}
