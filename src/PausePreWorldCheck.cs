/*
 * Decides whether a wear slot is unlocked and applies the result to a button and a tip text. In
 * normal play, the required world and chapter come from the release config entry for Slot, looked
 * up only while either field is still -1 and kept afterwards. In time-attack mode, the required
 * level comes from the list for the current mode. Locked slots get a localized tip naming the
 * requirement.
 */
using System.Collections.Generic;
using UnityEngine;

public class PausePreWorldCheck : MonoBehaviour
{
	public int ValidWorld = -1;

	public int ValidChapter = -1;

	public int TALevel = -1;

	public int Slot;

	public XButton button;

	public XTextMeshUGUI tip;

	public bool CheckWorld()
	{
		if (Singleton<GameInfo>.Instance.IsTAMode)
		{
			return CheckValidTA();
		}
		return CheckVliadNormal();
	}

	private bool CheckVliadNormal()
	{
		if (ValidWorld == -1 || ValidChapter == -1)
		{
			List<UnlockItemWearSlot> unlockItemSlots = XUtil.GetRealseCfg().UnlockItemSlots;
			UnlockItemWearSlot unlockItemWearSlot = null;
			foreach (UnlockItemWearSlot item in unlockItemSlots)
			{
				if (item.UnlockSlot == Slot)
				{
					unlockItemWearSlot = item;
					break;
				}
			}
			if (unlockItemWearSlot != null)
			{
				ValidWorld = unlockItemWearSlot.World;
				ValidChapter = unlockItemWearSlot.Chapter;
			}
		}
		int worlds = Singleton<SaveDataManager>.Instance.CurrProtagData.Worlds;
		int chapterIndex = Singleton<SaveDataManager>.Instance.CurrProtagData.ChapterIndex;
		// Folds world and chapter into one number so the world counts first. With progress world
		// 2, chapter 3 (23) against a requirement of 1, 5 (15), the slot is unlocked. This
		// ordering holds while chapters stay below 10. With no config entry, both stay -1, so the
		// threshold is -11.
		bool isUnlocked = worlds * 10 + chapterIndex >= ValidWorld * 10 + ValidChapter;
		button.enabled = isUnlocked;
		button.interactable = isUnlocked;
		if (!isUnlocked)
		{
			tip.SetMultipleLText(1374, MultipleLanguageParam.GetParame(ValidWorld, ELanguageParamType.Number, ValidChapter, ELanguageParamType.Number));
		}
		else
		{
			tip.EmptyLText();
		}
		return isUnlocked;
	}

	private bool CheckValidTA()
	{
		List<UnlockItemWearSlot_TA> list = null;
		switch (Singleton<TAInfo>.Instance.TAMode)
		{
		case ETimeAttackMode.LYCBoss:
			list = XUtil.GetRealseCfg().TA_LYC_UnlockItemSlots;
			break;
		case ETimeAttackMode.XHXBoss:
			list = XUtil.GetRealseCfg().TA_XHX_UnlockItemSlots;
			break;
		case ETimeAttackMode.AllBoss:
			list = XUtil.GetRealseCfg().TA_ALL_UnlockItemSlots;
			break;
		}
		UnlockItemWearSlot_TA unlockItemWearSlot_TA = null;
		foreach (UnlockItemWearSlot_TA item in list)
		{
			if (item.UnlockSlot == Slot)
			{
				unlockItemWearSlot_TA = item;
				break;
			}
		}
		if (unlockItemWearSlot_TA != null)
		{
			TALevel = unlockItemWearSlot_TA.Level;
		}
		// A higher time-attack level always unlocks the slot. An exactly equal level unlocks it
		// only outside battle; for example, required 3 with current 3 is locked mid-battle.
		bool isUnlocked = Singleton<GameInfo>.Instance.TALevel > TALevel || (Singleton<GameInfo>.Instance.TALevel >= TALevel && !Singleton<BattleManager2D>.Instance.IsInBattle);
		button.enabled = isUnlocked;
		button.interactable = isUnlocked;
		if (isUnlocked)
		{
			tip.EmptyLText();
		}
		else if (unlockItemWearSlot_TA != null && unlockItemWearSlot_TA.Tip > 0)
		{
			tip.SetMultipleLText(unlockItemWearSlot_TA.Tip, MultipleLanguageParam.GetNumber(TALevel));
		}
		return isUnlocked;
	}
}
