/*
 * Runs a tutorials screen with tabs, an entry list and a detail pane. Tabs are built from the
 * distinct TypeId values of the tutorial configs. Selecting a tab fills a vertical container with
 * the entries of that type that pass the protagonist show-type filter. Selecting an entry shows
 * its title and description, plus either a video loaded asynchronously from a bundle or a still
 * image. Left and right input cycle the tabs, and up and down scroll the description.
 * _currVideoName tracks the pending video request, so late or mismatched loads are dropped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class TutorialsMenu : MenuBase
{
	/// <summary>
	/// One list row. Its title grows to 27 and turns white when selected, and returns to 25 and
	/// gray when deselected.
	/// </summary>
	public class TutorialsItem : UIContainer<TutorialsItem>.UIGridItem
	{
		private XTextMeshUGUI m_TxtTitle;

		public TutorialsConfigure config
		{
			get;
			private set;
		}

		protected override void OnInitialize(Transform itemTrans)
		{
			m_TxtTitle = itemTrans.FindComponentAtPath<XTextMeshUGUI>("Title");
			m_TxtTitle.EmptyLText();
		}

		public void SetConfig(TutorialsConfigure tConfig)
		{
			config = tConfig;
			// A null config keeps the previous title text, but the row is still reset to the
			// deselected look below.
			if (config != null)
			{
				RefreshView();
			}
			// Every row starts deselected. The container's selection later applies the selected
			// look.
			OnDeselectFx();
		}

		private void RefreshView()
		{
			m_TxtTitle.SetMultipleLText(config.TitleMLId);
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
			m_TxtTitle.SetFontSize(27f);
			m_TxtTitle.color = Color.white;
		}

		private void OnDeselectFx()
		{
			m_TxtTitle.SetFontSize(25f);
			m_TxtTitle.color = StaticColor.CustomGray;
		}
	}

	[Header("Property")]
	public GameObject GridContainer;

	public GameObject GridItem;

	public Transform AppendRoot;

	[Header("Grid")]
	public UIContainerInitializeVo.VeriticalContainerVo VerticalVo;

	[Header("Effect")]
	public Transform SelecteFx;

	/// <summary>
	/// Rect of the description content. MoveScrollDescrition shifts its anchored Y.
	/// </summary>
	private RectTransform _rtransContent;

	private UIVerticalContainer<TutorialsItem> m_VerticalContainer;

	private TutorialsTabItem[] _tutorialsTabs;

	private XTextMeshUGUI m_TxtTitle;

	private XTextMeshUGUI m_Description;

	private Image m_Img;

	private VideoPlayer m_Video;

	private bool m_bInitView;

	/// <summary>
	/// Name of the video being requested or prepared. It is cleared once playback starts, when a
	/// load is discarded, or when an image replaces it.
	/// </summary>
	private string _currVideoName = string.Empty;

	/// <summary>
	/// -1 means no tab is selected. This makes the assignment of 0 in OnShow differ from the stored
	/// value, so tab 0 is reselected on every show.
	/// </summary>
	private int _currTabIndex = -1;

	/// <summary>
	/// Highest valid tab index: the count of distinct TypeIds minus one, or -1 when there are no
	/// configs.
	/// </summary>
	private int _maxTabNum;

	/// <summary>
	/// Scroll speed in anchored units per second of unscaled time.
	/// </summary>
	public float MoveSpeedScroll = 200f;

	private void Awake()
	{
		InitView();
	}

	protected override void OnShow()
	{
		base.OnShow();
		ClearImage();
		// Selecting the tab fires its select action, which reaches OnTabSelect and rebuilds the
		// entry list.
		CurrTabIndex = 0;
		// The highlight stays hidden until the container's update callback positions it on a row.
		SelecteFx.gameObject.SetActive(false);
		Singleton<GameInfo>.Instance.RemoveModule(ENewModule.Teaching, -1);
	}

	protected override void OnHide()
	{
		base.OnHide();
		_currTabIndex = -1;
		StopVideo();
	}

	private void ClearImage()
	{
		m_Img.sprite = null;
		m_Img.enabled = false;
	}

	public override void HandleInputCommand(InputCommandState inCmdState)
	{
		switch (inCmdState.InputCommand)
		{
		case EInGameCommand.Game_LeftArrow:
		case EInGameCommand.UI_Left:
			// Only a Press state moves the tab. The command is marked done in every case.
			if (inCmdState.InputState == EInputState.Press && IsOkeyStep)
			{
				CurrTabIndex--;
			}
			inCmdState.Do();
			break;
		case EInGameCommand.Game_RightArrow:
		case EInGameCommand.UI_Right:
			if (inCmdState.InputState == EInputState.Press && IsOkeyStep)
			{
				CurrTabIndex++;
			}
			inCmdState.Do();
			break;
		case EInGameCommand.Game_UpArrow:
			// Scrolling applies on every state that reaches here, once per call, and is scaled by
			// frame time.
			MoveScrollDescrition(-1);
			inCmdState.Do();
			break;
		case EInGameCommand.Game_DownArrow:
			MoveScrollDescrition(1);
			inCmdState.Do();
			break;
		}
		// IsOkeyStep always returns true, so the base class always receives the command
		// afterwards.
		if (IsOkeyStep)
		{
			base.HandleInputCommand(inCmdState);
		}
	}

	private void MoveScrollDescrition(int direction)
	{
		// Example: direction 1, speed 200 and a 0.016 s frame give 3.2 units. Y is then clamped to
		// between 0 and the content height.
		float d = (float)direction * MoveSpeedScroll * Time.unscaledDeltaTime;
		Vector2 anchoredPosition = _rtransContent.anchoredPosition;
		_rtransContent.anchoredPosition = new Vector2(anchoredPosition.x, Mathf.Clamp(anchoredPosition.y + d, 0f, _rtransContent.sizeDelta.y));
	}

	private void InitView()
	{
		// Guard so that repeated calls do not re-find components or register the callbacks twice.
		if (!m_bInitView)
		{
			m_bInitView = true;
			InitTab();
			m_TxtTitle = base.transform.FindComponentAtPath<XTextMeshUGUI>("Title");
			m_Description = base.transform.FindComponentAtPath<XTextMeshUGUI>("DestRoot/Viewport/Content");
			_rtransContent = m_Description.GetComponent<RectTransform>();
			m_Img = base.transform.FindComponentAtPath<Image>("Image");
			m_Video = base.transform.FindComponentAtPath<VideoPlayer>("Video");
			m_VerticalContainer = UIVerticalContainer<TutorialsItem>.CreateGridContainer(GridContainer, AppendRoot, VerticalVo);
			// Row selection refreshes the detail pane, and row updates move the highlight onto
			// that row.
			m_VerticalContainer.AddSelectItemAct(OnItemSelect);
			m_VerticalContainer.AddUpdateItemAct(OnUpdateSelect);
		}
	}

	private void OnUpdateSelect(TutorialsItem item)
	{
		// Unity's bool conversion skips the highlight when it is unassigned or destroyed.
		if ((bool)SelecteFx)
		{
			SelecteFx.gameObject.SetActive(true);
			SelecteFx.position = item.m_Transform.position;
		}
	}

	private void OnItemSelect(TutorialsItem item)
	{
		RefreshContent(item.config);
	}

	public bool IsOkeyStep => true;

	private void RefreshContent(TutorialsConfigure config)
	{
		if (config != null)
		{
			m_TxtTitle.SetMultipleLText(config.TitleMLId);
			m_Description.SetMultipleLText(config.DescriptionMLId);
			// A non-empty VideoName wins over ImageName.
			if (!string.IsNullOrEmpty(config.VideoName))
			{
				RefreshVideo(config.VideoName);
			}
			else
			{
				RefreshImg(config.ImageName);
			}
		}
	}

	private void RefreshVideo(string videoName)
	{
		// Requesting the name that is already pending does nothing, so an in-flight load is not
		// restarted.
		if (!string.Equals(_currVideoName, videoName))
		{
			_currVideoName = videoName;
			m_Img.enabled = false;
			m_Video.gameObject.SetActive(value: true);
			m_Video.enabled = true;
			StopVideo();
			SetupContent(videoName);
		}
	}

	private void StopVideo()
	{
		m_Video.Stop();
		m_Video.clip = null;
		// Releasing the render texture discards the frame it last held.
		m_Video.targetTexture.Release();
	}

	private void SetupContent(string videoClipName)
	{
		// Both loaders report back through OnVideoReturn. In simulation mode the clip is loaded by
		// name from the "tutor" bundle.
		if (SimpleABManager.Instance.GetSimulationMode())
		{
			MonoBehaviourSingleton<PreloadAssetMono>.Instance.LoadAssetVideoFromBundle("tutor", videoClipName, OnVideoReturn);
		}
		else
		{
			MonoBehaviourSingleton<PreloadAssetMono>.Instance.LoadTutorVideoFromBundle(videoClipName, OnVideoReturn);
		}
	}

	private void OnVideoReturn(string orderName, VideoClip clip)
	{
		StopVideo();
		StopCoroutine(PlayVideo(clip));
		// The clip is played only if its name equals the pending name. Otherwise the pending name
		// is cleared, so that name can be requested again later.
		if (clip == null || (clip != null && !string.Equals(clip.name, _currVideoName)))
		{
			_currVideoName = string.Empty;
		}
		else
		{
			StartCoroutine(PlayVideo(clip));
		}
	}

	private IEnumerator PlayVideo(VideoClip clip)
	{
		m_Video.source = VideoSource.VideoClip;
		m_Video.clip = clip;
		m_Video.Prepare();
		// Waits one frame at a time until the player has prepared the clip.
		while (!m_Video.isPrepared)
		{
			yield return null;
		}
		// Clearing the name once playback starts means choosing the same entry again reloads the
		// video.
		_currVideoName = string.Empty;
		m_Video.Play();
	}

	private void RefreshImg(string imageName)
	{
		// With the pending name cleared, a video that arrives later fails the name check in
		// OnVideoReturn and is dropped.
		_currVideoName = string.Empty;
		m_Video.enabled = false;
		m_Video.gameObject.SetActive(value: false);
		ImageExtend.OrderSetImage(m_Img, imageName, false);
		StopVideo();
	}

	public int CurrTabIndex
	{
		get
		{
			return _currTabIndex;
		}
		private set
		{
			if (_currTabIndex != value)
			{
				UpdateTabSelection(value);
			}
		}
	}

	private void UpdateTabSelection(int destIndex)
	{
		// The stored index is the result of XMath.RepeatInteger over 0 to _maxTabNum, not
		// destIndex itself.
		_currTabIndex = XMath.RepeatInteger(destIndex, 0, _maxTabNum);
		// An index with no tab object leaves the tab visuals unchanged.
		if (_currTabIndex < _tutorialsTabs.Length)
		{
			for (int i = 0; i < _tutorialsTabs.Length; i++)
			{
				_tutorialsTabs[i].Deselect();
			}
			// Select invokes the tab's select action, so this also repopulates the entry list.
			_tutorialsTabs[_currTabIndex].Select();
		}
	}

	private void InitTab()
	{
		_tutorialsTabs = base.transform.Find("Tab").GetComponentsInChildren<TutorialsTabItem>();
		IEnumerator<KeyValuePair<int, TutorialsConfigure>> enumerator = ConfigManager.TutorialsConfigs.ConfigDict.GetEnumerator();
		List<int> list = new List<int>();
		while (enumerator.MoveNext())
		{
			// IndexOf keeps the distinct TypeIds in the order they are first seen, and that order
			// decides tab order.
			if (list.IndexOf(enumerator.Current.Value.TypeId) == -1)
			{
				list.Add(enumerator.Current.Value.TypeId);
			}
		}
		_maxTabNum = list.Count - 1;
		int num = 0;
		TutorialsTabItem tutorialsTabItem = null;
		List<int>.Enumerator enumerator2 = list.GetEnumerator();
		// Only the first list.Count tabs get a TypeId and index and become active. Surplus tabs
		// stay hidden by their own InitView.
		for (int i = 0; i < _tutorialsTabs.Length; i++)
		{
			if (enumerator2.MoveNext())
			{
				tutorialsTabItem = _tutorialsTabs[i];
				tutorialsTabItem.Refresh(enumerator2.Current, num);
				tutorialsTabItem.AddSelectAct(OnTabSelect);
				tutorialsTabItem.AddSelectTabAct(OnTabIndexSelect);
				num++;
			}
		}
	}

	private void OnTabIndexSelect(int index)
	{
		CurrTabIndex = index;
	}

	private void OnTabSelect(TutorialsTabItem tabItem)
	{
		if (tabItem != null)
		{
			IEnumerator<KeyValuePair<int, TutorialsConfigure>> enumerator = ConfigManager.TutorialsConfigs.ConfigDict.GetEnumerator();
			List<TutorialsConfigure> list = new List<TutorialsConfigure>();
			while (enumerator.MoveNext())
			{
				TutorialsConfigure value = enumerator.Current.Value;
				// An entry appears only if its ShowType passes for the current protagonist and its
				// TypeId matches the tab's TabId.
				if (CheckShowType(value.ShowType) && value.TypeId == tabItem.TabId)
				{
					list.Add(enumerator.Current.Value);
				}
			}
			// Reuses the container's rows for the new count. Each row is then given a config in
			// list order.
			List<TutorialsItem> list2 = m_VerticalContainer.RecycleAndCreateItemS(GridItem, list.Count, false);
			if (list.Count > 0)
			{
				List<TutorialsItem>.Enumerator enumerator2 = list2.GetEnumerator();
				for (int i = 0; i < list.Count; i++)
				{
					if (enumerator2.MoveNext())
					{
						enumerator2.Current.SetConfig(list[i]);
					}
				}
				// Selecting the first row fills the detail pane. An empty list leaves the previous
				// content in place.
				list2[0].Select();
			}
			// The row template itself is kept hidden.
			GridItem.gameObject.SetActive(false);
		}
	}

	private bool CheckShowType(int showType)
	{
		EProtagnist characterEnum = Singleton<SaveDataManager>.Instance.CurrProtagData.CharacterEnum;
		bool result = false;
		// 0 shows to everyone, 1 and 2 each show to one protagonist, and any other value hides the
		// entry.
		switch (showType)
		{
		case 0:
			result = true;
			break;
		case 1:
			result = (characterEnum == EProtagnist.LuYunChuan);
			break;
		case 2:
			result = (characterEnum == EProtagnist.XiaHouXue);
			break;
		}
		return result;
	}
}
