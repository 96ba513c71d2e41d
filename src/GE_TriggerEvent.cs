/*
 * A multipurpose game event whose ETEvent picks one action in Active: changing the game phase,
 * showing instance UI, granting instance rewards, muting or restoring audio, sealing artifacts,
 * hiding objects or instances, and similar switches. Name and InstanceIds supply the parameters
 * some actions need. Each action runs inside the single Active call, and the event finishes
 * straight after, even when a window it opened is still showing. The reward path carries on later
 * through UI callbacks. Values with no case, such as None, ShowControlIcon and TimeAttack, only
 * finish.
 */
using UnityEngine;
using System.Collections.Generic;
public class GE_TriggerEvent : GameEvent
{
	public enum eTriggerEvent {
		None,
		ToTitle,
		ShowInstanceTimer,
		ShowInstanceReward,
		ShowControlIcon,
		AudioSilenceBgm,
		AudioSilenceSound,
		AudioSilenceDialog,
		AudioRecover,
		AudioBgmRecover,
		ClearWhenGameOver,
		TimeAttack,
		HideGameObject,
		SealArtifact,
		UnsealArtifact,
		CannotSkipBattle,
		SetExerciseArtifact,
		DisableWearArtifact,
		HideInstance,
		NewTeaching,
	}
	public eTriggerEvent ETEvent;
	/// <summary>
	/// Instance ids read only by the HideInstance action.
	/// </summary>
	public List<int> InstanceIds = new List<int>();
	/// <summary>
	/// Target name: an owned artifact for SealArtifact, UnsealArtifact and SetExerciseArtifact, or
	/// a scene object for HideGameObject.
	/// </summary>
	public string Name = string.Empty;

	public GE_TriggerEvent()
		: base()
	{
	}

	public void AddInstance()
	{
		// Appends a placeholder id of zero for the editor to fill in.
		InstanceIds.Add(0);
	}

	public void RemoveInstance(int index)
	{
		InstanceIds.RemoveAt(index);
	}
		
	public override void Active()
	{
		base.Active();
		switch(ETEvent)
		{
		case eTriggerEvent.ToTitle:
			Singleton<ManagerRoot>.Instance.GM.GamePhase = EGamePhase.TitleScreen;
			break;
		case eTriggerEvent.ShowInstanceTimer:
			// The HUD is shown only in instance mode; elsewhere this case does nothing.
			if(Singleton<GameInfo>.Instance.IsInstanceMode)
			{
				Singleton<UIManager>.Instance.ShowUI(EMenuType.InstanceHUD);
			}
			break;
		case eTriggerEvent.ShowInstanceReward:
			// Stores the clear time on the timer HUD first, if that HUD exists.
			TimerHUD timerhud = Singleton<UIManager>.Instance.GetUI<TimerHUD>(EMenuType.TimerHUD);
			if(timerhud)
			{
				timerhud.SaveClearTime();
			}
			// A clear at difficulty above 1 records the current page id in that protagonist's
			// hard-challenge list, then rechecks whether all hard challenges are done.
			if(Singleton<SaveDataManager>.Instance.CurrProtagData.CharacterEnum == EProtagnist.LuYunChuan
					&& Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty > 1) {
				Singleton<SaveDataManager>.Instance.GameSettings.LYC_FinishedHardChallenges.Add(Singleton<StageManager>.Instance.CurrPageId);
				Singleton<SaveDataManager>.Instance.CheckIfPlayerFinishedAllHardChallenges(EProtagnist.LuYunChuan);
			}
			else if(Singleton<SaveDataManager>.Instance.CurrProtagData.CharacterEnum == EProtagnist.XiaHouXue
					&& Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty > 1) {
				Singleton<SaveDataManager>.Instance.GameSettings.XHX_FinishedHardChallenges.Add(Singleton<StageManager>.Instance.CurrPageId);
				Singleton<SaveDataManager>.Instance.CheckIfPlayerFinishedAllHardChallenges(EProtagnist.XiaHouXue);
			}
			// A chest is granted only while some reward tier has its flag at 0 and has configured
			// entries; otherwise the timed reward menu opens instead.
			StageInstance stageInstance = Singleton<SaveDataManager>.Instance.CurrProtagData.GetInstance(Singleton<StageManager>.Instance.CurrPageId);
			InstanceLevelConfigure cfg = AbsSingleton<ConfigManager>.Instance.GetInstanceLevelConfig(Singleton<StageManager>.Instance.CurrPageId);
			// Only the entry keyed 1 is looked up in each reward table.
			int chestId = 1;
			if(stageInstance != null && (stageInstance.HasFirstReward == 0 && cfg.RewardLevel.Count > 0
					|| stageInstance.HasClearRewardO == 0 && cfg.RewardTime.Count > 0
					|| stageInstance.HasClearRewardS == 0 && cfg.RewardTimeS.Count > 0
					|| stageInstance.HasClearRewardT == 0 && cfg.RewardTimeT.Count > 0))
			{
				//get configured chest
				string artifactName = string.Empty;
				// Tiers are tried in the order first, O, S, T, and the first tier with its flag at
				// 0 and a key-1 entry supplies the name. Example: HasFirstReward is 1 and
				// RewardTime holds key 1, so RewardTime's value is used.
				if (string.IsNullOrEmpty(artifactName) && stageInstance.HasFirstReward == 0)
				{
					foreach (var pair in cfg.RewardLevel)
					{
						if (pair.Key == chestId)
						{
							artifactName = pair.Value;
							break;
						}
					}
				}
				if (string.IsNullOrEmpty(artifactName) && stageInstance.HasClearRewardO == 0)
				{
					foreach (var pair in cfg.RewardTime)
					{
						if (pair.Key == chestId)
						{
							artifactName = pair.Value;
							break;
						}
					}
				}
				if (string.IsNullOrEmpty(artifactName) && stageInstance.HasClearRewardS == 0)
				{
					foreach (var pair in cfg.RewardTimeS)
					{
						if (pair.Key == chestId)
						{
							artifactName = pair.Value;
							break;
						}
					}
				}
				if (string.IsNullOrEmpty(artifactName) && stageInstance.HasClearRewardT == 0)
				{
					foreach (var pair in cfg.RewardTimeT)
					{
						if (pair.Key == chestId)
						{
							artifactName = pair.Value;
							break;
						}
					}
				}
				// No matching entry means no artifact, so the reward window opens without one.
				if (string.IsNullOrEmpty(artifactName))
				{
					ShowInstanceRewardWindow(false);
				}
				else
				{
					TakeArtifact(artifactName);
				}
			}
			else
			{
				Singleton<UIManager>.Instance.ShowUI(EMenuType.InstancelRewardTimeMenu);
			}
			break;
		case eTriggerEvent.AudioSilenceBgm:
			Singleton<AudioManager>.Instance.SilenceBgm();
			break;
		case eTriggerEvent.AudioSilenceSound:
			Singleton<AudioManager>.Instance.SilenceSound();
			break;
		case eTriggerEvent.AudioSilenceDialog:
			Singleton<AudioManager>.Instance.SilenceDialog();
			break;
		case eTriggerEvent.AudioRecover:
			Singleton<AudioManager>.Instance.RecoverAudio();
			break;
		case eTriggerEvent.AudioBgmRecover:
			Singleton<AudioManager>.Instance.RecoverBgm();
			break;
		case eTriggerEvent.ClearWhenGameOver:
			Singleton<UIManager>.Instance.ClearWhenGameOver();
			break;
		case eTriggerEvent.SealArtifact:
			{
				// An artifact the protagonist does not own is ignored; only an owned one has its
				// seal state changed.
				Artifact.Artifact a = Singleton<SaveDataManager>.Instance.CurrProtagData.GetOwnedArtifact(Name);
				if(a != null)
				{
					a.SetSealState(true);
				}
			}
			break;
		case eTriggerEvent.UnsealArtifact:
			{
				Artifact.Artifact a = Singleton<SaveDataManager>.Instance.CurrProtagData.GetOwnedArtifact(Name);
				if(a != null)
				{
					a.SetSealState(false);
				}
			}
			break;
		case eTriggerEvent.HideGameObject:
			{
				// GameObject.Find only locates active objects, so an object that is already hidden
				// is left as is.
				GameObject obj = GameObject.Find(Name);
				if(obj)
				{
					obj.SetActive(false);
				}
			}
			break;
		case eTriggerEvent.CannotSkipBattle:
			Singleton<GameInfo>.Instance.CanSkipBattleStage = false;
			break;
		case eTriggerEvent.SetExerciseArtifact:
			Singleton<GameInfo>.Instance.TakeOnArtifact_Simulate(Name);
			break;
		case eTriggerEvent.DisableWearArtifact:
			Singleton<GameInfo>.Instance.DisableWearArtifact();
			break;
		case eTriggerEvent.HideInstance:
			// Each id is removed from the new-instance list and also hidden in the saved character
			// data.
			foreach(int insId in InstanceIds) {
				Singleton<GameInfo>.Instance.RemoveNewInstance(insId);
				Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.HideInstance(insId);
			}
			break;
		case eTriggerEvent.NewTeaching:
			Singleton<GameInfo>.Instance.AddNewModule(ENewModule.Teaching, -1);
			break;
		}
		OnFinish();
	}

	/// <summary>
	/// Adds the artifact to the current protagonist, checking ownership first so that only a newly
	/// gained artifact brings up the pop-up. A new artifact is equipped into the current slot when
	/// nothing is worn. Once the get-artifact window hides, it opens the reward window with the
	/// artifact shown. An artifact already owned, or an add that returns null, goes straight to the
	/// reward window without it.
	/// </summary>
	private void TakeArtifact(string artifactName)
	{
		var allArtifact = Singleton<SaveDataManager>.Instance.CurrProtagData.Artifacts;
		bool isHadArtifact = Singleton<SaveDataManager>.Instance.CurrProtagData.GetOwnedArtifact(artifactName) != null;
		Artifact.Artifact arti = Singleton<SaveDataManager>.Instance.CurrProtagData.AddArtifact(artifactName);
		if(!isHadArtifact && arti != null)
		{
			//if there is no artifact wearing, set as wearing
			Artifact.Artifact currWearing = Singleton<SaveDataManager>.Instance.CurrProtagData.EquipedArtifact;
			if(currWearing == null)
			{
				int slotIndex = Singleton<SaveDataManager>.Instance.CurrProtagData.ArtifactCurrentSlot;
				Singleton<SaveDataManager>.Instance.CurrProtagData.SetArtifactSlot(arti.UniqueName, slotIndex);
			}
			// When the artifact window is already showing, nothing more is opened here, including
			// the reward window.
			if(!Singleton<UIManager>.Instance.IsShowingUI(EMenuType.GetActifactWindow))
			{
				Singleton<UIManager>.Instance.ShowUI<GetActifactWindow>(EMenuType.GetActifactWindow, (actifact, info) =>
				{
					if(actifact)
					{
						actifact.ShowActifact(arti);
						// The reward window is chained to the artifact window's hide, so the two
						// appear one after the other.
						actifact.AddHideAct(ShowInstanceRewardWithArtifact);
					}
				});
			}
		}
		else {
			ShowInstanceRewardWindow(false);
		}
	}

	private void ShowInstanceRewardWithArtifact()
	{
		ShowInstanceRewardWindow(true);
	}

	/// <summary>
	/// Opens the instance reward menu and, once the window instance is handed back, tells it
	/// whether to include the artifact.
	/// </summary>
	private void ShowInstanceRewardWindow(bool showArtifact)
	{
		Singleton<UIManager>.Instance.ShowUI<InstanceRewardWindow>(EMenuType.InstanceRewardMenu,
			(window, info) =>
			{
				if(window)
				{
					window.SetReward(showArtifact);
				}
			});
	}
}
