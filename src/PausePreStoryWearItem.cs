/*
 * Represents one story-wear slot button. On Awake it caches its icon, level text, XButton and
 * optional PausePreWorldCheck, and it forwards button select and click events to handlers the
 * parent panel registers. The slot index comes from the panel through SetStorySlot and is used in
 * every save-data lookup. TakeOnStory equips, moves or takes off a story, and Refresh draws the
 * slot's current story from save data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PausePreStoryWearItem : MonoBehaviour
{
	public XButton ItemButton;

	private Image _imgIcon;

	private Text _txtLevel;

	private int _storySlot;

	private bool _bInitialize;

	private Action<int> _selectAct;

	private Action<PausePreStoryWearItem> _clickAct;

	private PausePreWorldCheck _worldCheck;

	public int Slot => _storySlot;

	private void Awake()
	{
		InitView();
	}

	private void InitView()
	{
		if (!_bInitialize)
		{
			_bInitialize = true;
			_worldCheck = GetComponent<PausePreWorldCheck>();
			_imgIcon = base.transform.FindComponentAtPath<Image>("Icon");
			_txtLevel = base.transform.FindComponentAtPath<Text>("Level");
			ItemButton = GetComponent<XButton>();
			ItemButton.onClick.AddListener(OnClickItem);
			ItemButton.AddOnSelectAct(OnSelectItem);
		}
	}

	/// <summary>
	/// CheckWorld sets its own button state from the unlock progress. The button is forced off
	/// again afterwards when valid is false, so a locked or invalid state always wins.
	/// </summary>
	public void SetValidButton(bool valid)
	{
		ItemButton.enabled = valid;
		ItemButton.interactable = valid;
		if (_worldCheck != null)
		{
			_worldCheck.CheckWorld();
			if (!valid)
			{
				ItemButton.enabled = false;
				ItemButton.interactable = false;
			}
		}
	}

	private void OnSelectItem()
	{
		if (_selectAct != null)
		{
			_selectAct(_storySlot);
		}
	}

	private void OnClickItem()
	{
		if (_clickAct != null)
		{
			_clickAct(this);
		}
	}

	public void SetStorySlot(int slot)
	{
		_storySlot = slot;
	}

	public void AddSelectAct(Action<int> act)
	{
		_selectAct -= act;
		_selectAct += act;
	}

	public void AddClickAct(Action<PausePreStoryWearItem> act)
	{
		_clickAct -= act;
		_clickAct += act;
	}

	/// <summary>
	/// True only when the slot holds no story and, if it has a world check, that check reports the
	/// slot as unlocked.
	/// </summary>
	public bool CheckSelectEmptyItem()
	{
		int storyId = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryIdBySlot(_storySlot);
		StoryItem storyItem = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItem(storyId);
		if (storyItem != null)
		{
			return false;
		}
		if (_worldCheck != null && !_worldCheck.CheckWorld())
		{
			return false;
		}
		return true;
	}

	public void Select()
	{
		ItemButton.Select();
		ItemButton.ForceHighlight();
	}

	/// <summary>
	/// Acts as a toggle. A story already worn anywhere is first taken off, and it is put into this
	/// slot unless this slot held it. For example, story 5 worn in slot 1 and applied to slot 1
	/// ends up unequipped, while applied to slot 2 it moves there.
	/// </summary>
	public void TakeOnStory(StoryItem story)
	{
		int storyIdBySlot = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryIdBySlot(_storySlot);
		if (Singleton<SaveDataManager>.Instance.CurrProtagData.IsTakeOnStory(story.Id))
		{
			Singleton<AudioManager>.Instance.PlayUISound(EUISound.TakeOffEquip);
			Singleton<SaveDataManager>.Instance.CurrProtagData.TakeOffStory(story.Id);
		}
		if (story.Id != storyIdBySlot)
		{
			Singleton<AudioManager>.Instance.PlayUISound(EUISound.WearEquip);
			Singleton<SaveDataManager>.Instance.CurrProtagData.TakeOnStory(story.Id, _storySlot);
		}
	}

	public void Refresh()
	{
		// When wear art is disabled, the slot shows no icon or level, whatever story it holds.
		if (Singleton<GameInfo>.Instance.DisableWearArt)
		{
			_imgIcon.enabled = false;
			_txtLevel.gameObject.SetActive(value: false);
			return;
		}
		int storyIdBySlot = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryIdBySlot(_storySlot);
		StoryItem storyItem = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItem(storyIdBySlot);
		if (storyItem != null)
		{
			ImageExtend.OrderSetSprite(_imgIcon, storyItem.IconName, false);
			_txtLevel.gameObject.SetActive(value: true);
			_txtLevel.text = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryLevel(storyIdBySlot).ToString();
		}
		else
		{
			_imgIcon.enabled = false;
			_txtLevel.gameObject.SetActive(value: false);
		}
	}
}
