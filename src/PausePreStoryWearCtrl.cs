/*
 * Runs the pause-menu panel of story-wear slots. InitView, which must run before the other
 * members, finds the child PausePreStoryWearItem slots, numbers them by child order and subscribes
 * to their select and click events. Selecting a slot shows that story's title, description and
 * first added skill. Clicking outside battle highlights the slot, remembers it in _lastStorySlot
 * and passes the slot's story id to the registered click handler. SetStory and ForceTakeOnStory
 * then equip a story into that remembered slot and refresh every slot.
 */
using System;
using UnityEngine;

public class PausePreStoryWearCtrl : MonoBehaviour
{
	private XTextMeshUGUI _txtTitle;

	private XTextMeshUGUI _txtDescription;

	private XTextMeshUGUI _txtSkillDesc;

	private PausePreStoryWearItem[] _wearItems;

	private GameObject _objFlashSelect;

	/// <summary>
	/// Index into _wearItems for the slot that SetStory fills. It defaults to 0 and is set by a
	/// click or by ForceTakeOnStory.
	/// </summary>
	private int _lastStorySlot;

	private bool _bInitialize;

	private Action<int> _clickAct;

	internal void InitView()
	{
		if (!_bInitialize)
		{
			_bInitialize = true;
			_objFlashSelect = base.transform.Find("FlashSelect").gameObject;
			_objFlashSelect.SetActive(value: false);
			_txtTitle = base.transform.FindComponentAtPath<XTextMeshUGUI>("Title");
			_txtDescription = base.transform.FindComponentAtPath<XTextMeshUGUI>("Description");
			_txtSkillDesc = base.transform.FindComponentAtPath<XTextMeshUGUI>("SkillDescription");
			_wearItems = base.transform.GetComponentsInChildren<PausePreStoryWearItem>();
			for (int i = 0; i < _wearItems.Length; i++)
			{
				PausePreStoryWearItem pausePreStoryWearItem = _wearItems[i];
				pausePreStoryWearItem.SetStorySlot(i);
				pausePreStoryWearItem.AddClickAct(OnClickWearItem);
				pausePreStoryWearItem.AddSelectAct(OnSelectWearItem);
			}
		}
	}

	private void OnSelectWearItem(int slot)
	{
		_objFlashSelect.SetActive(value: false);
		int storyId = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryIdBySlot(slot);
		StoryItem storyItem = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItem(storyId);
		if (storyItem != null)
		{
			_txtTitle.SetMultipleLText(storyItem.NameId);
			_txtDescription.SetMultipleLText(storyItem.DescriptionId);
			// Only the first entry of the story's added-skill list is described. If no skill data
			// is found for that id, the skill text keeps its previous content.
			StoryItemConfigure.AddSkillList addSkill = storyItem.ConfigData.AddSkill;
			if (addSkill.Count > 0)
			{
				int id = addSkill[0];
				SkillData data = ConfigManager.SkillDatas.GetData(id);
				if (data)
				{
					_txtSkillDesc.SetMultipleLText(data.DescriptionLanguageId);
				}
			}
			else
			{
				_txtSkillDesc.EmptyLText();
			}
		}
		else
		{
			_txtTitle.EmptyLText();
			_txtDescription.EmptyLText();
			_txtSkillDesc.EmptyLText();
		}
	}

	private void OnClickWearItem(PausePreStoryWearItem item)
	{
		// During battle the click only shows tip 1116 at the button, and the remembered slot stays
		// unchanged.
		if (Singleton<BattleManager2D>.Instance.IsInBattle)
		{
			Singleton<UIManager>.Instance.ShowTip(1116, item.ItemButton, null);
			return;
		}
		_objFlashSelect.SetActive(value: true);
		_objFlashSelect.transform.position = item.transform.position;
		_lastStorySlot = item.Slot;
		if (_clickAct != null)
		{
			_clickAct(Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryIdBySlot(item.Slot));
		}
	}

	public void AddClickAct(Action<int> act)
	{
		_clickAct -= act;
		_clickAct += act;
	}

	/// <summary>
	/// Indices outside the slot array are ignored. Every slot is refreshed because equipping can
	/// take the story off another slot.
	/// </summary>
	public void SetStory(StoryItem story)
	{
		if (_lastStorySlot >= 0 && _lastStorySlot < _wearItems.Length)
		{
			_wearItems[_lastStorySlot].TakeOnStory(story);
			PausePreStoryWearItem[] wearItems = _wearItems;
			foreach (PausePreStoryWearItem pausePreStoryWearItem in wearItems)
			{
				pausePreStoryWearItem.Refresh();
			}
		}
	}

	/// <summary>
	/// Chooses the first slot that is empty and unlocked. If none qualifies, emptySlot stays 0 and
	/// the story goes into the first slot.
	/// </summary>
	public void ForceTakeOnStory(int storyId)
	{
		StoryItem story = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItem(storyId);
		int emptySlot = 0;
		for (int i = 0; i < _wearItems.Length; i++)
		{
			PausePreStoryWearItem pausePreStoryWearItem = _wearItems[i];
			if (pausePreStoryWearItem != null && pausePreStoryWearItem.CheckSelectEmptyItem())
			{
				emptySlot = i;
				break;
			}
		}
		_lastStorySlot = emptySlot;
		SetStory(story);
		SelectSlot(_lastStorySlot);
	}

	public void SelectSlot(int slot)
	{
		if (slot >= 0 && slot < _wearItems.Length)
		{
			_wearItems[slot].Select();
		}
	}

	public void SelectLastSlot()
	{
		SelectSlot(_lastStorySlot);
	}

	public void SetValidItemButton(bool valid)
	{
		PausePreStoryWearItem[] wearItems = _wearItems;
		foreach (PausePreStoryWearItem pausePreStoryWearItem in wearItems)
		{
			if (pausePreStoryWearItem != null)
			{
				pausePreStoryWearItem.SetValidButton(valid);
			}
		}
	}

	/// <summary>
	/// Redraws every slot and blanks the detail texts, since no slot is selected yet when the panel
	/// opens.
	/// </summary>
	internal void OnShow()
	{
		PausePreStoryWearItem[] wearItems = _wearItems;
		foreach (PausePreStoryWearItem pausePreStoryWearItem in wearItems)
		{
			pausePreStoryWearItem.Refresh();
		}
		_txtTitle.EmptyLText();
		_txtDescription.EmptyLText();
		_txtSkillDesc.EmptyLText();
		StopEffect();
	}

	internal void StopEffect()
	{
		_objFlashSelect.SetActive(value: false);
	}
}
