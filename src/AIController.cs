/*
 * Drives a monster agent from a decision tree by turning decisions into simulated button states.
 * HandleNewDecision writes Press or Release into one AIInputBuffer per in-game command. On each
 * Update, unless the player controls the unit, the tree ticks when an agent is held. Each buffer
 * then advances its Press, Hold, Release timing and forwards its state to the matching
 * InputCommandState, and finally all command states advance by the frame time. While an agent is
 * possessed, command states report changes to InputCommandHandler. OnObjectOrderReturn builds the
 * spawned agent, possesses it and registers the unit, and DepossessAgent and Destroy release every
 * input and detach the listeners.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AIController : BaseController
{
	/// <summary>
	/// Monster configuration that supplies the AI type, spawn sound, skill list, shield settings
	/// and boss HUD name.
	/// </summary>
	public MonsterConfigure ConfigData;
	/// <summary>
	/// Spawn position handed to the agent's OnSpawn, and the source point of the 3D spawn sound for
	/// non-boss units.
	/// </summary>
	public Vector3 OriginPos;
	public bool DebugInfo = false;
	/// <summary>
	/// Backing field for ControlByPlayer; while it is true, Update skips the decision tree, the
	/// buffers and the command states entirely.
	/// </summary>
	private bool _ctrlByPlayer = false;
	public int SpawnTriggerId = -1;

	/// <summary>
	/// One simulated button for each EInGameCommand value, keyed by the enum's int value;
	/// HandleNewDecision writes into it and UpdateInputBuffer reads it every frame.
	/// </summary>
	private Dictionary<int, AIInputBuffer> _inputBuffer = new Dictionary<int, AIInputBuffer>();
	/// <summary>
	/// Command states under the same keys as _inputBuffer; UpdateInputBuffer looks them up with the
	/// indexer, so both dictionaries must hold the same key set, which InitCmdStateDict builds.
	/// </summary>
	private Dictionary<int, InputCommandState> _cmdStates = new Dictionary<int, InputCommandState>();

	/// <summary>
	/// DT has to exist before SideCode is assigned, because the SideCode setter writes through to
	/// DT; InitCmdStateDict must run before any agent is possessed, since possession subscribes to
	/// every command state.
	/// </summary>
	public AIController(int spawnTriggerId, MonsterConfigure configData, ESideCode side, Vector3 originPos, Boolean isBoss)
	{
		SpawnTriggerId = spawnTriggerId;
		ConfigData = configData;
		DT = DecisionTree.CreateDTWithTypeID(ConfigData.AIType);
		SideCode = side;
		OriginPos = originPos;
		IsBoss = isBoss;
		InitCmdStateDict();
	}

	/// <summary>
	/// The side is stored on the decision tree rather than here; the setter also pushes it to the
	/// current agent when one is possessed.
	/// </summary>
	public override ESideCode SideCode
	{
		get
		{
			return DT.SideCode;
		}
		set
		{
			DT.SideCode = value;
			if (CurrentAgent)
			{
				CurrentAgent.SideCode = value;
			}
		}
	}

	/// <summary>
	/// Created once in the constructor; PossessAgent initializes it with this controller and
	/// DepossessAgent clears it.
	/// </summary>
	public DecisionTree DT { get; private set; }

	public DTBlackBoard BB { get { return DT.LocalBlackBoard; } }

	/// <summary>
	/// Only a real change of value touches the listener list, so setting the same value twice never
	/// adds InputCommandHandler to UserInputManager a second time.
	/// </summary>
	public bool ControlByPlayer
	{
		get { return _ctrlByPlayer; }
		set
		{
			if (_ctrlByPlayer != value)
			{
				_ctrlByPlayer = value;
				if (_ctrlByPlayer)
					Singleton<UserInputManager>.Instance.AddButtonStateListoner(InputCommandHandler);
				else
					Singleton<UserInputManager>.Instance.RemoveButtonStateListoner(InputCommandHandler);
			}
		}
	}

	/// <summary>
	/// Completes a spawn once the pooled object arrives. info counts as AI order data only when it
	/// is an OrderInfo_AIAgent; with null or any other order type, summon setup, inherited HP, hate
	/// priority and turning toward the player are all skipped.
	/// </summary>
	public override void OnObjectOrderReturn(GameObject obj, OrderInfo info = null)
	{
		MobAgent agent = obj.GetComponent<MobAgent>();

		OrderInfo_AIAgent aiOrderInfo = info as OrderInfo_AIAgent;
		if (aiOrderInfo)
		{
			// The spawn effect is stopped as soon as the object arrives, even when the spawn is
			// then abandoned below.
			Singleton<FXManager>.Instance.StopFx(aiOrderInfo.SpawnFxId);
		}

		// Without a MobAgent the spawn is abandoned: the object returns to the pool,
		// BattleManager2D is told the spawn failed, and this controller tears itself down.
		if (!agent)
		{
			Debug.LogError(obj.name + " dose NOT have MobAgent Component!");
			Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(obj);
			Singleton<BattleManager2D>.Instance.SpawnEnemyFaild(this);
			Destroy();
			return;
		}

		SummonUnit su = obj.GetComponent<SummonUnit>();
		// Summoned units get a SummonUnit, added if the object lacks one, set up with the order's
		// id and lifetime values, and they take their facing from the order; a non-summoned object
		// that already carries a SummonUnit has it disabled.
		if (aiOrderInfo && aiOrderInfo.IsSummoned)
		{
			if (!su)
				su = obj.AddComponent<SummonUnit>();
			su.enabled = true;
			su.Init(aiOrderInfo.SummonId, aiOrderInfo.SummonLifeLimit, aiOrderInfo.HasLifeLimit, aiOrderInfo.FxOnDisapear, aiOrderInfo.OffsetOfDisapearFx);
			agent.IsFacingRight = aiOrderInfo.FacingRight;
		}
		else if(su)
		{
			su.enabled = false;
		}

		// Properties are built fresh for every spawn; the last argument is true only for units on
		// the player's side.
		MonsterProperties config = new MonsterProperties(ConfigData, IsBoss, SideCode == ESideCode.Player);
		// Bosses play the spawn sound without a position; all other monsters play it in 3D at
		// OriginPos.
		if (IsBoss)
		{
			Singleton<AudioManager>.Instance.PlaySoundClip(ConfigData.SpawnSound, XUtil.GetAudioABNameByCharacter());
		}
		else
		{
			Singleton<AudioManager>.Instance.PlaySouldClip3D(ConfigData.SpawnSound, XUtil.GetAudioABNameByCharacter(), OriginPos);
		}
		// The physics layer depends on both the side and whether the agent can fly.
		agent.OnSpawn(config, OriginPos, Singleton<ManagerRoot>.Instance.GlobalCfg.GetLayerBySideCode(SideCode, agent.IsFlyable));

		// Inherited HP is applied only after OnSpawn has taken the new properties.
		if (aiOrderInfo && aiOrderInfo.InheritHP.HasValue)
		{
			agent.Properties.SetHp(aiOrderInfo.InheritHP.Value);
		}
		if (aiOrderInfo)
			agent.HatePriority = aiOrderInfo.AIHatePriority;
		// Ordered, non-summoned spawns turn toward the player's agent. toRight is true only when
		// the player stands strictly to the right, so an equal x faces left. Units flagged
		// IgnoreByBattleManager keep their spawn facing.
		if (aiOrderInfo && !aiOrderInfo.IsSummoned)
		{
			if (!agent.IgnoreByBattleManager)
			{
				bool toRight = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.FeetPos.x > agent.FeetPos.x;
				agent.SetFaceToRight(toRight);
			}
		}
		// Every configured skill id is equipped, in list order.
		if (ConfigData.SkillIds.Count > 0)
		{
			for (int i = 0; i < ConfigData.SkillIds.Count; ++i)
			{
				int skillId = ConfigData.SkillIds[i];
				agent.AbilityMgr.EquipSkill(skillId);
			}
		}

		// A shield is set up only for bosses with a positive capacity; the break and rebuild
		// callbacks are wired into the properties before the shield skill is equipped.
		if (IsBoss && ConfigData.Shield_Capacity > 0)
		{
			config.SetupShield(agent.AbilityMgr.OnShieldBreaked, agent.AbilityMgr.OnShieldFinishRebuild);
			agent.AbilityMgr.EquipSkill(ConfigData.Shield_SkillId);
		}
		obj.SetActive(true);

		PossessAgent(agent);
		// Player-side units register as player summons; every other side registers as a new AI
		// unit.
		if (SideCode == ESideCode.Player)
			Singleton<BattleManager2D>.Instance.RegisterPlayerSummonAIUnit(this);
		else
			Singleton<BattleManager2D>.Instance.RegisterNewAIUnit(this);

		// Machine agents get only the head HUD, and none at all when HidingHeadHUD is set. Other
		// agents always get head and arrow HUDs, and bosses also get the boss HUD and a GM
		// boss-spawn notice.
		MachineMobAgent mmAgent = agent as MachineMobAgent;
		if (mmAgent)
		{
			if (!mmAgent.HidingHeadHUD)
				Singleton<UIBattle>.Instance.CreateMobHUD(agent);
		}
		else
		{
			if (IsBoss)
			{
				Singleton<UIManager>.Instance.SetAgentForBossHUD(CurrentAgent, ConfigData.Name);
				Singleton<ManagerRoot>.Instance.GM.OnBossSpawn(this);
			}
			Singleton<UIBattle>.Instance.CreateMobHUD(agent);
			Singleton<UIBattle>.Instance.CreateArrowHUD(agent);
		}
	}

	/// <summary>
	/// The per-frame order is fixed: the tree ticks first, then buffers advance and push their
	/// states into the command states, and only then do command states advance by Time.deltaTime.
	/// Anything written into the buffers during the tick is therefore seen in the same frame. With
	/// no agent, the tree is skipped, but buffers and states still run.
	/// </summary>
	public void Update()
	{
		if (!ControlByPlayer)
		{
			if (CurrentAgent)
			{
				DT.Tick(CurrentAgent.DebugAIDecision);
			}
			UpdateInputBuffer();
			UpdateCmdStatesFinally();
		}
	}

	public override void PossessAgent(BaseAgent agent)
	{
		// Depossessing first releases the previous agent's inputs and removes its listeners, so
		// InputCommandHandler is not added again on top of the old subscription.
		DepossessAgent();

		CurrentAgent = agent;
		LetAgentListonCmd(true);
		// DT.Init runs only after CurrentAgent is set and the listeners are attached.
		DT.Init(this);
	}

	public override void DepossessAgent()
	{
		// Has no effect when no agent is held.
		if (CurrentAgent)
		{
			// Buffers are released and command states forced to release while the listeners are
			// still attached, so any change this raises still reaches InputCommandHandler before
			// unsubscribing.
			SetAllInputBufferRelease();
			ForceReleaseAllInput();
			LetAgentListonCmd(false);
			CurrentAgent = null;
			DT.Clear();
		}
	}

	/// <summary>
	/// Setting ControlByPlayer to false also removes the user input listener if one was added; the
	/// forbid-control listener the constructor registered is removed too.
	/// </summary>
	public override void Destroy()
	{
		DepossessAgent();
		ControlByPlayer = false;
		DT.Clear();
		_cmdStates.Clear();
		Singleton<ManagerRoot>.Instance.GM.RemoveForbidControlListoner(OnForbidControl);
	}

	/// <summary>
	/// Clears this controller's own buffers and command states before the base release runs.
	/// </summary>
	public override void ReleaseAllInput()
	{
		SetAllInputBufferRelease();
		ForceReleaseAllInput();
		base.ReleaseAllInput();
	}

	private void ForceReleaseAllInput()
	{
		var de = _cmdStates.GetEnumerator();
		while (de.MoveNext())
		{
			InputCommandState cmdState = de.Current.Value;
			cmdState.ForceRelease();
		}
	}

	/// <summary>
	/// Adds or removes InputCommandHandler as the state-change listener on every command state;
	/// PossessAgent and DepossessAgent call it as a pair.
	/// </summary>
	private void LetAgentListonCmd(bool bListon)
	{
		var de = _cmdStates.GetEnumerator();
		if (bListon)
		{
			while (de.MoveNext())
			{
				InputCommandState cmdState = de.Current.Value;
				cmdState.AddStateChangeListoner(InputCommandHandler);
			}
		}
		else
		{
			while (de.MoveNext())
			{
				InputCommandState cmdState = de.Current.Value;
				cmdState.RemoveStateChangeListoner(InputCommandHandler);
			}
		}
	}

	/// <summary>
	/// Maps a decision to button states: newOne true presses the decision's buttons and false
	/// releases them, and duration becomes the hold time of the buttons it is passed to. Direction
	/// comes from the target's feet position relative to this agent. For MoveToTarget with the
	/// target at (5, 2) and self at (3, 4), Right and Down are pressed and Left and Up released.
	/// Decisions not listed change nothing.
	/// </summary>
	public void HandleNewDecision(EDecisionCode decision, bool newOne, float? duration = null)
	{
		// With no current target, the last remembered target position is used; CurrentAgent must
		// be set, since its FeetPos is read unconditionally.
		var targetFeetPos = DT.TargetAgent ? DT.TargetAgent.Target.FeetPos : DT.PrevTargetPos;
		var selfFeetPos = CurrentAgent.FeetPos;
		switch (decision)
		{
			// None releases every buffer, not just the movement ones.
			case EDecisionCode.None:
				SetAllInputBufferRelease();
				break;
			// Dodge releases both horizontal buttons whether the decision starts or ends.
			case EDecisionCode.Dodge:
				SetInputBuffer(EInGameCommand.Agent_Left, EInputState.Release);
				SetInputBuffer(EInGameCommand.Agent_Right, EInputState.Release);
				SetInputBuffer(EInGameCommand.Agent_Dodge, (newOne) ? EInputState.Press : EInputState.Release);
				break;
			case EDecisionCode.Defence:
				SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, (newOne) ? EInputState.Press : EInputState.Release, duration);
				SetInputBuffer(EInGameCommand.Agent_Defence, (newOne) ? EInputState.Press : EInputState.Release);
				break;
			case EDecisionCode.MoveToTarget:
				if (newOne)
				{
					// FlyToTaget also receives the duration; the away variant below passes true as
					// its second argument.
					CurrentAgent.FlyToTaget(duration);
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, EInputState.Press, duration);
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Left : EInGameCommand.Agent_Right, EInputState.Release);
					SetInputBuffer(targetFeetPos.y > selfFeetPos.y ? EInGameCommand.Agent_Up : EInGameCommand.Agent_Down, EInputState.Press, duration);
					SetInputBuffer(targetFeetPos.y > selfFeetPos.y ? EInGameCommand.Agent_Down : EInGameCommand.Agent_Up, EInputState.Release);
				}
				else
				{
					SetInputBuffer(EInGameCommand.Agent_Left, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Right, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Up, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Down, EInputState.Release);
				}
				break;
			case EDecisionCode.MoveAwayFromTarget:
				if (newOne)
				{
					CurrentAgent.FlyToTaget(duration, true);
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Left : EInGameCommand.Agent_Right, EInputState.Press, duration);
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, EInputState.Release);
					SetInputBuffer(targetFeetPos.y > selfFeetPos.y ? EInGameCommand.Agent_Down : EInGameCommand.Agent_Up, EInputState.Press, duration);
					SetInputBuffer(targetFeetPos.y > selfFeetPos.y ? EInGameCommand.Agent_Up : EInGameCommand.Agent_Down, EInputState.Release);
				}
				else
				{
					SetInputBuffer(EInGameCommand.Agent_Left, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Right, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Up, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Down, EInputState.Release);
				}
				break;
			// Jump decisions act only when new and have no release branch. Jump falls back to
			// Release through the buffer's own hold timeout, and the direction buttons through
			// their duration.
			case EDecisionCode.JumpToTarget:
				if (newOne)
				{
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, EInputState.Press, duration);
					SetInputBuffer(targetFeetPos.y > selfFeetPos.y ? EInGameCommand.Agent_Up : EInGameCommand.Agent_Down, EInputState.Press, duration);
					SetInputBuffer(EInGameCommand.Agent_Jump, EInputState.Press);
				}
				break;
			case EDecisionCode.JumpAwayFromTarget:
				if (newOne)
				{
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Left : EInGameCommand.Agent_Right, EInputState.Press, duration);
					// The vertical test is reversed here: Up is pressed when the target is below,
					// that is, when target y is less than self y.
					SetInputBuffer(targetFeetPos.y < selfFeetPos.y ? EInGameCommand.Agent_Up : EInGameCommand.Agent_Down, EInputState.Press, duration);
					SetInputBuffer(EInGameCommand.Agent_Jump, EInputState.Press);
				}
				break;
			case EDecisionCode.Attack:
				if (newOne)
				{
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, EInputState.Press, duration);
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Left : EInGameCommand.Agent_Right, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Attack_Interact, EInputState.Press);
				}
				else
				{
					SetInputBuffer(EInGameCommand.Agent_Left, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Right, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Attack_Interact, EInputState.Release);
				}
				break;
			case EDecisionCode.UpAttack:
				if (newOne)
				{
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, EInputState.Press, duration);
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Left : EInGameCommand.Agent_Right, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Up, EInputState.Press, duration);
					SetInputBuffer(EInGameCommand.Agent_Attack_Interact, EInputState.Press);
				}
				else
				{
					SetInputBuffer(EInGameCommand.Agent_Left, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Right, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Up, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Attack_Interact, EInputState.Release);
				}
				break;
			case EDecisionCode.DownAttack:
				if (newOne)
				{
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, EInputState.Press, duration);
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Left : EInGameCommand.Agent_Right, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Down, EInputState.Press, duration);
					SetInputBuffer(EInGameCommand.Agent_Attack_Interact, EInputState.Press);
				}
				else
				{
					SetInputBuffer(EInGameCommand.Agent_Left, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Right, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Down, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Attack_Interact, EInputState.Release);
				}
				break;
			// Skill decisions press Agent_UsePotion; there is no separate skill command.
			case EDecisionCode.Skill:
				if (newOne)
				{
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, EInputState.Press, duration);
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Left : EInGameCommand.Agent_Right, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_UsePotion, EInputState.Press);
				}
				else
				{
					SetInputBuffer(EInGameCommand.Agent_Left, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Right, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_UsePotion, EInputState.Release);
				}
				break;
			case EDecisionCode.UpSkill:
				if (newOne)
				{
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, EInputState.Press, duration);
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Left : EInGameCommand.Agent_Right, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Up, EInputState.Press, duration);
					SetInputBuffer(EInGameCommand.Agent_UsePotion, EInputState.Press);
				}
				else
				{
					SetInputBuffer(EInGameCommand.Agent_Left, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Right, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Up, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_UsePotion, EInputState.Release);
				}
				break;
			case EDecisionCode.DownSkill:
				if (newOne)
				{
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, EInputState.Press, duration);
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Left : EInGameCommand.Agent_Right, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Down, EInputState.Press, duration);
					SetInputBuffer(EInGameCommand.Agent_UsePotion, (newOne) ? EInputState.Press : EInputState.Release);
				}
				else
				{
					SetInputBuffer(EInGameCommand.Agent_Left, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Right, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Down, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_UsePotion, EInputState.Release);
				}
				break;
			case EDecisionCode.FlyAwayFromTarget:
				if (newOne)
				{
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Left : EInGameCommand.Agent_Right, EInputState.Press, duration);
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Up, EInputState.Press, duration);
				}
				else
				{
					SetInputBuffer(EInGameCommand.Agent_Left, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Right, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Up, EInputState.Release);
				}
				break;
			case EDecisionCode.MoveToTargetHori:
				if (newOne)
				{
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, EInputState.Press, duration);
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Left : EInGameCommand.Agent_Right, EInputState.Release);
				}
				else
				{
					SetInputBuffer(EInGameCommand.Agent_Left, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Right, EInputState.Release);
				}
				break;
			case EDecisionCode.MoveAwayFromTargetHori:
				if (newOne)
				{
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Left : EInGameCommand.Agent_Right, EInputState.Press, duration);
					SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, EInputState.Release);
				}
				else
				{
					SetInputBuffer(EInGameCommand.Agent_Left, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Right, EInputState.Release);
				}
				break;
			case EDecisionCode.FlyUp:
				if (newOne)
				{
					SetInputBuffer(EInGameCommand.Agent_Up, EInputState.Press, duration);
				}
				else
				{
					SetInputBuffer(EInGameCommand.Agent_Up, EInputState.Release);
				}
				break;
			case EDecisionCode.FlyDown:
				if (newOne)
				{
					SetInputBuffer(EInGameCommand.Agent_Down, EInputState.Press, duration);
				}
				else
				{
					SetInputBuffer(EInGameCommand.Agent_Down, EInputState.Release);
				}
				break;
			// Block, Dispel and Defence press or release the facing button together with the
			// action, passing duration in both cases.
			case EDecisionCode.Block:
				SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, (newOne) ? EInputState.Press : EInputState.Release, duration);
				SetInputBuffer(EInGameCommand.Agent_Block, (newOne) ? EInputState.Press : EInputState.Release);
				break;
			case EDecisionCode.UpBlock:
				SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, (newOne) ? EInputState.Press : EInputState.Release, duration);
				SetInputBuffer(EInGameCommand.Agent_Up, (newOne) ? EInputState.Press : EInputState.Release);
				SetInputBuffer(EInGameCommand.Agent_Block, (newOne) ? EInputState.Press : EInputState.Release);
				break;
			case EDecisionCode.DownBlock:
				SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, (newOne) ? EInputState.Press : EInputState.Release, duration);
				SetInputBuffer(EInGameCommand.Agent_Down, (newOne) ? EInputState.Press : EInputState.Release);
				SetInputBuffer(EInGameCommand.Agent_Block, (newOne) ? EInputState.Press : EInputState.Release);
				break;
			case EDecisionCode.Dispel:
				SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, (newOne) ? EInputState.Press : EInputState.Release, duration);
				SetInputBuffer(EInGameCommand.Agent_Dispel, (newOne) ? EInputState.Press : EInputState.Release);
				break;
			case EDecisionCode.UpDispel:
				SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, (newOne) ? EInputState.Press : EInputState.Release, duration);
				SetInputBuffer(EInGameCommand.Agent_Up, (newOne) ? EInputState.Press : EInputState.Release);
				SetInputBuffer(EInGameCommand.Agent_Dispel, (newOne) ? EInputState.Press : EInputState.Release);
				break;
			case EDecisionCode.DownDispel:
				SetInputBuffer(targetFeetPos.x > selfFeetPos.x ? EInGameCommand.Agent_Right : EInGameCommand.Agent_Left, (newOne) ? EInputState.Press : EInputState.Release, duration);
				SetInputBuffer(EInGameCommand.Agent_Down, (newOne) ? EInputState.Press : EInputState.Release);
				SetInputBuffer(EInGameCommand.Agent_Dispel, (newOne) ? EInputState.Press : EInputState.Release);
				break;
			case EDecisionCode.MoveLeft:
				if (newOne)
				{
					SetInputBuffer(EInGameCommand.Agent_Left, EInputState.Press, duration);
					SetInputBuffer(EInGameCommand.Agent_Right, EInputState.Release);
				}
				else
				{
					SetInputBuffer(EInGameCommand.Agent_Left, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Right, EInputState.Release);
				}
				break;
			case EDecisionCode.MoveRight:
				if (newOne)
				{
					SetInputBuffer(EInGameCommand.Agent_Right, EInputState.Press, duration);
					SetInputBuffer(EInGameCommand.Agent_Left, EInputState.Release);
				}
				else
				{
					SetInputBuffer(EInGameCommand.Agent_Left, EInputState.Release);
					SetInputBuffer(EInGameCommand.Agent_Right, EInputState.Release);
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Uses the indexer, so btnCmd must be a key that InitCmdStateDict created; every declared
	/// EInGameCommand value is one.
	/// </summary>
	private void SetInputBuffer(EInGameCommand btnCmd, EInputState btnState, float? duration = null)
	{
		_inputBuffer[(int)btnCmd].SetState(btnState, duration);
	}

	/// <summary>
	/// Release is applied to every buffer; any HoldDuration set by an earlier duration is kept.
	/// </summary>
	private void SetAllInputBufferRelease()
	{
		var de = _inputBuffer.GetEnumerator();
		while (de.MoveNext())
		{
			AIInputBuffer inputBuffer = de.Current.Value;
			inputBuffer.SetState(EInputState.Release);
		}
	}

	/// <summary>
	/// Each buffer is advanced before its state is forwarded. A command state therefore sees Press
	/// for one frame, then Hold, then Release once the hold time runs out.
	/// </summary>
	private void UpdateInputBuffer()
	{
		var de = _inputBuffer.GetEnumerator();
		while (de.MoveNext())
		{
			var key = de.Current.Key;
			AIInputBuffer inputBuffer = de.Current.Value;
			inputBuffer.Update();
			_cmdStates[key].HandleInputMessage(inputBuffer.ButtonState);
		}
	}

	/// <summary>
	/// Forwards a state straight to one command state, bypassing the buffers; commands with no
	/// entry are ignored.
	/// </summary>
	private void HandleNewButtonState(EInGameCommand btnCmd, EInputState btnState)
	{
		InputCommandState cmdState;
		if (_cmdStates.TryGetValue((int)btnCmd, out cmdState))
		{
			cmdState.HandleInputMessage(btnState);
		}
	}

	/// <summary>
	/// Runs after UpdateInputBuffer so every command state has its latest message before it
	/// advances by the frame time.
	/// </summary>
	private void UpdateCmdStatesFinally()
	{
		var de = _cmdStates.GetEnumerator();
		while (de.MoveNext())
		{
			InputCommandState cmdState = de.Current.Value;
			cmdState.UpdateCommandState(Time.deltaTime);
		}
	}

	/// <summary>
	/// Builds one buffer and one command state for every EInGameCommand value, both keyed by the
	/// value as int; buffers start with the global InputBufferHoldDuration.
	/// </summary>
	private void InitCmdStateDict()
	{
		var enumValues = Enum.GetValues(typeof(EInGameCommand));
		for (int i = 0; i < enumValues.Length; ++i)
		{
			EInGameCommand cmd = (EInGameCommand)enumValues.GetValue(i);
			_inputBuffer.Add((int)cmd, new AIInputBuffer(cmd, Singleton<ManagerRoot>.Instance.GlobalCfg.InputBufferHoldDuration));
		}

		for (int i = 0; i < enumValues.Length; ++i)
		{
			EInGameCommand cmd = (EInGameCommand)enumValues.GetValue(i);
			InputCommandState cmdState = new InputCommandState(cmd);
			_cmdStates.Add((int)cmd, cmdState);
		}
	}

	/// <summary>
	/// Simulated button with a small state machine. A Press from Release starts it, the first
	/// Update keeps it in Press while starting the timer, and the next Update switches it to Hold.
	/// Hold counts time and falls back to Release once the timer passes HoldDuration.
	/// </summary>
	private class AIInputBuffer
	{
		public EInGameCommand InputCommand;
		public float HoldDuration;
		public EInputState ButtonState;
		private float _holdTimer;

		public AIInputBuffer(EInGameCommand cmd, float? duration)
		{
			InputCommand = cmd;
			// Without a value, the hold time is 0.05 seconds.
			HoldDuration = (duration.HasValue) ? duration.Value : 0.05f;

			ButtonState = EInputState.Release;
			_holdTimer = 0.0f;
		}

		/// <summary>
		/// With HoldDuration 0.05 and frames of 0.02 s: the first update raises the timer to 0.02
		/// and stays in Press, the next turns it into Hold, then the timer reaches 0.04, then 0.06
		/// &gt; 0.05 gives Release. Across four updates the button reads Press, Hold, Hold,
		/// Release.
		/// </summary>
		public void Update()
		{
			switch (ButtonState)
			{
				case EInputState.Release:
					break;
				case EInputState.Press:
					// A zero timer marks a fresh press; if Time.deltaTime is 0, the button stays
					// in Press.
					if (_holdTimer == 0)
						_holdTimer += Time.deltaTime;
					else
						ButtonState = EInputState.Hold;
					break;
				case EInputState.Hold:
					_holdTimer += Time.deltaTime;
					if (_holdTimer > HoldDuration)
					{
						ButtonState = EInputState.Release;
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// A Hold request takes effect only from Release. A Press request while held keeps Hold but
		/// resets the timer, which extends the hold. A given duration replaces HoldDuration and
		/// stays until another one is passed.
		/// </summary>
		public void SetState(EInputState newState, float? duration = null)
		{
			switch (newState)
			{
				case EInputState.Release:
					ButtonState = EInputState.Release;
					break;
				case EInputState.Press:
					switch (ButtonState)
					{
						case EInputState.Release:
							ButtonState = EInputState.Press;
							break;
						case EInputState.Hold:
							break;
					}
					_holdTimer = 0.0f;
					break;
				case EInputState.Hold:
					if (ButtonState == EInputState.Release)
						ButtonState = EInputState.Hold;
					break;
			}

			if (duration.HasValue)
				HoldDuration = duration.Value;
		}
	}
}
