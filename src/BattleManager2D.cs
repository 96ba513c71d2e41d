/*
 * Coordinates combat each frame: it owns the player controller and keeps registries of live
 * enemies, player-side summons, body parts, bullets, soul pickups and summoned objects, and
 * answers target and area queries against them. Objects are ordered from the shared pool and only
 * enter the registries through pool callbacks or the Register methods. Removal is mostly deferred:
 * callers put controllers in a queue, and DoRecycle in DoLateUpdate hands them back to the pool.
 * DoUpdate advances spawning and drives AI. DoLateUpdate then recycles, recomputes IsInBattle from
 * pending spawns and living enemies, and runs the post-death transfer once the restart delay has
 * passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;

public sealed class BattleManager2D : ManagerSingleton<BattleManager2D>
{
	#region Battle State
	/// <summary>
	/// Changed only through the IsInBattle setter, whose side effects run only when the value
	/// actually flips.
	/// </summary>
	bool _isInBattle;
	bool _isBossAlive;
	Action<bool> _onBossLifeStateChange;
	Action _onPlayerAgentDead;
	/// <summary>
	/// Loaded from the current stage's BattleCooldown when a battle ends and set to 0 when a stage
	/// becomes ready or everything is cleared. DoUpdate lowers it by frame time, so it may go below
	/// zero.
	/// </summary>
	float _battleCooldown;
	/// <summary>
	/// Set after the first encounter hint of a battle and cleared when the battle ends, so the hint
	/// plays once per battle.
	/// </summary>
	bool _hasPlayedEncounterHint;
	/// <summary>
	/// Time.time of the player's death, or null while the player is alive. RefreshBeforeTransfer
	/// clears it, and HasPlayerDead and HasReachedPlayerDeadDelay are derived from it.
	/// </summary>
	float? _playerDeadTimeMark;
	/// <summary>
	/// Created on first access through BattleStyleReward, so it is never read directly elsewhere.
	/// </summary>
	BattleStyleRewardAssistor _bsra;
	// 每次进入关卡试炼，记录进入时的药水数量，离开时恢复，
	// 这是为了避免关卡试炼时玩家拥有的药水数量不断增加
	int _potionCountWhenEnterInstance;

	// 记录每次进入关卡时每个神器的魔力值，以便离开时还原为先前的值
	// 这是为了避免关卡试炼时玩家拥有的神器魔力不断增加
	Dictionary<string, float> _manaPerArtifact = new Dictionary<string, float>();
	#endregion

	#region Global DTBlackBoard
	public DTBlackBoard GlobalDTBB { get; private set; }
	#endregion

	#region Other Vars
	public PlayerController PlayerCtrl { get; private set; }
	/// <summary>
	/// Returns false when there is no controller yet or no agent. The Unity object bool conversion
	/// also yields false for a destroyed agent.
	/// </summary>
	public bool IsPlayerAgentValid { get { return PlayerCtrl != null ? (bool)PlayerCtrl.CurrentAgent : false; } }
	/// <summary>
	/// Reads PlayerCtrl directly, so it is usable only after InitExecute has created the
	/// controller.
	/// </summary>
	public bool IsPlayerAgentSwitchingStance { get { return PlayerCtrl.IsSwitchingStance; } }
	public bool IsPlayerAgentInBattleStance
	{
		get
		{
			return PlayerCtrl.CurrentAgent ? PlayerCtrl.CurrentAgent.IsInBattleStance : false;
		}
	}
	/// <summary>
	/// -1 means no group restriction (see IsSpawnGroupValid). It is set by the EncounterWithEnemies
	/// overloads and reset to -1 in InitExecute and when a stage becomes ready.
	/// </summary>
	public int SpawnTriggerGroup { get; private set; }
	public bool IsInBattle
	{
		get { return _isInBattle; }
		// Assigning the same value does nothing, so the entry and exit work below runs exactly
		// once per transition. UpdateBattleState assigns this every late update.
		private set
		{
			if (_isInBattle != value)
			{
				_isInBattle = value;
				if (_isInBattle)
				{
					// The battle record and style reward are reset before anything in the new
					// battle can count toward them.
					ResetRecordOnStartBattle();
					BattleStyleReward.Reset();
					if (Singleton<GameInfo>.Instance.IsInstanceMode)
					{
						// In instance mode, entry snapshots the potion count and each owned
						// artifact's remaining mana; the exit branch writes them back.
						_potionCountWhenEnterInstance = Singleton<SaveDataManager>.Instance.CurrProtagData.PotionCount;
						// Dictionary.Add would throw on a repeated artifact key, so the snapshot
						// is cleared before refilling.
						_manaPerArtifact.Clear();
						foreach (var artiEntry in Singleton<SaveDataManager>.Instance.CurrProtagData.Artifacts)
						{
							_manaPerArtifact.Add(artiEntry.Key, artiEntry.Value.RemainMana);
						}
					}
				}
				else
				{
					// On exit, bullets and player summons are cleared before the cooldown starts.
					// Clearing the flag lets the next battle's hint play.
					_hasPlayedEncounterHint = false;
					ClearAllBullets();
					ClearAllPlayerSummonAgents();
					// Without a current stage, the cooldown keeps whatever value it had.
					if (Singleton<StageManager>.Instance.CurrStage) _battleCooldown = Singleton<StageManager>.Instance.CurrStage.BattleCooldown;
					BattleStyleReward.ClearAccount();
					if (Singleton<GameInfo>.Instance.IsInstanceMode)
					{
						Singleton<SaveDataManager>.Instance.CurrProtagData.SetPotionCount(_potionCountWhenEnterInstance);
						// Only artifacts still owned get their mana restored. Artifacts gained
						// during the battle are absent from the snapshot and keep their mana.
						foreach (var manaEntry in _manaPerArtifact)
						{
							Artifact.Artifact artifact;
							if (Singleton<SaveDataManager>.Instance.CurrProtagData.Artifacts.TryGetValue(manaEntry.Key, out artifact))
							{
								artifact.RemainMana = manaEntry.Value;
							}
						}
						// The snapshot is emptied so a later entry cannot restore stale values.
						_potionCountWhenEnterInstance = 0;
						_manaPerArtifact.Clear();
					}
				}
				// The controller and listeners are notified last, so they observe the restored
				// potion and mana values.
				PlayerCtrl.BattleStateChanged(_isInBattle);
				if (_onBattleStateChange != null) _onBattleStateChange.Invoke(_isInBattle);
			}
		}
	}
	public bool IsBossAlive
	{
		get { return _isBossAlive; }
		private set
		{
			// Unlike IsInBattle, this setter notifies listeners on every assignment, even when the
			// value is unchanged.
			_isBossAlive = value;
			if (_onBossLifeStateChange != null) _onBossLifeStateChange.Invoke(_isBossAlive);
		}
	}
	/// <summary>
	/// Removing before adding makes registration idempotent: subscribing the same delegate twice
	/// still produces a single call per event.
	/// </summary>
	public void AddBossLifeStateChangeListoner(Action<bool> act) { _onBossLifeStateChange -= act; _onBossLifeStateChange += act; }
	public void RemoveBossLifeStateChangeListoner(Action<bool> act) { _onBossLifeStateChange -= act; }

	public void AddPlayerDeadListoner(Action act) { _onPlayerAgentDead -= act; _onPlayerAgentDead += act; }
	public void RemovePlayerDeadListoner(Action act) { _onPlayerAgentDead -= act; }

	/// <summary>
	/// For example, a stage BattleCooldown of 2 becomes true after about 2 seconds of DoUpdate
	/// calls following the battle's end.
	/// </summary>
	public bool IsBattleCooled { get { return _battleCooldown <= 0f; } }
	public bool HasReachedPlayerDeadDelay
	{
		get
		{
			// Example: death at Time.time 10 with PlayerDeadRestartTime 3 becomes true once
			// Time.time passes 13. It stays true until the mark is cleared.
			return _playerDeadTimeMark.HasValue &&
				_playerDeadTimeMark.Value + Singleton<ManagerRoot>.Instance.GlobalCfg.PlayerDeadRestartTime < Time.time;
		}
	}
	public bool HasPlayerDead { get { return _playerDeadTimeMark.HasValue; } }

	public BattleStyleRewardAssistor BattleStyleReward
	{
		get 
		{
			if (_bsra == null) _bsra = new BattleStyleRewardAssistor();
			return _bsra;
		}
			
	}
	#endregion
	#region Spawn Related
	/// <summary>
	/// Holds queued spawn infos and batches. It calls SpawnEnemy (wired in InitExecute) and is told
	/// through AISpawned/AIDead when units appear or die.
	/// </summary>
	SpawnBatchAssistor _spawnBatchAssist = new SpawnBatchAssistor();
	/// <summary>
	/// Keyed by the agent's GameObject so collider hits resolve in one lookup. Only units passed to
	/// RegisterNewAIUnit enter here, and only these count for IsAnyEnemyAlive.
	/// </summary>
	Dictionary<GameObject, AIController> _enemies = new Dictionary<GameObject, AIController>();
	/// <summary>
	/// A set, so a controller queued several times before DoRecycle is recycled once.
	/// </summary>
	HashSet<BaseController> _recycleQueue = new HashSet<BaseController>();
	// 用于暂时保存不回收的召唤单位，避免AIController被不断更新，在ForceClearAllEnemies时会清空该列表，
	// 保证玩家死亡时可以彻底清空不回收的召唤单位
	HashSet<BaseController> _tempKeepQueue = new HashSet<BaseController>();

	/// <summary>
	/// Kept apart from _enemies, so player summons neither keep a battle alive nor show up in
	/// player-side enemy searches. Monster-side searches use them as targets.
	/// </summary>
	Dictionary<GameObject, AIController> _playerSummonAgents = new Dictionary<GameObject, AIController>();
	#endregion

	#region Body Parts
	/// <summary>
	/// Maps each part's GameObject to its part, so hits on a part can be routed to its ParentAgent.
	/// </summary>
	Dictionary<GameObject, AgentBodyPart> _agentBodyParts = new Dictionary<GameObject, AgentBodyPart>();
	#endregion

	#region Bullet
	Dictionary<GameObject, Bullet> _bullets = new Dictionary<GameObject, Bullet>();
	/// <summary>
	/// Scratch sets used by DoRecycle, so _bullets is never modified while it is being enumerated.
	/// </summary>
	HashSet<Bullet> _waitingForRecycleBullets = new HashSet<Bullet>();
	HashSet<Bullet> _recycledBullets = new HashSet<Bullet>();
	#endregion

	#region SoulPointUnit
	HashSet<SoulPointUnit> _soulPoints = new HashSet<SoulPointUnit>();
	/// <summary>
	/// Scratch set for soul points found finished during DoRecycle.
	/// </summary>
	HashSet<SoulPointUnit> _obsSoulPoints = new HashSet<SoulPointUnit>();
	#endregion

	#region Summon / SpriteFx
	Dictionary<GameObject, SummonObject> _summonObjs = new Dictionary<GameObject, SummonObject>();
	/// <summary>
	/// Scratch set for summon objects whose life ended, filled and drained inside DoRecycle.
	/// </summary>
	HashSet<SummonObject> _deadSummonObjs = new HashSet<SummonObject>();
	// 数值：召唤者
	// 索引键：被召唤出来的怪
	Dictionary<AIController, AIController> _reverseSummonMap = new Dictionary<AIController, AIController>();
	// 播放中的刷怪Fx的Id列表，离开关卡时清除用
	HashSet<int> _spawnFxPlayingIds = new HashSet<int>();
	#endregion

	#region Battle Record
	/// <summary>
	/// Keyed by the int value of EBattleRecord. Every enum value is zeroed at battle start, and
	/// IncreaseBattleRecord adds to it.
	/// </summary>
	Dictionary<int, int> _battleRecord = new Dictionary<int, int>();
	#endregion

	#region MCU
	/// <summary>
	/// Starts with updating off; OnGamePause toggles IsUpdating afterwards. PlayerCtrl must exist
	/// before its agent-valid listener is attached, and the spawn callback is wired here so queued
	/// batches call SpawnEnemy.
	/// </summary>
	protected override bool InitExecute()
	{
		IsUpdating = false;
		IsBossAlive = false;
		InitGlobalBlackBoard();
		PlayerCtrl = new PlayerController();
		PlayerCtrl.AddAgentValidListoner(OnPlayerAgentValid);
		Singleton<ManagerRoot>.Instance.GM.AddPauseListoner(OnGamePause);
		SpawnTriggerGroup = -1;
		_spawnBatchAssist.SetupSpawnAct(SpawnEnemy);
		return true;
	}

	/// <summary>
	/// Order within a frame: the encounter hint, then spawn timers, then the blackboard position
	/// before AI reads it, then enemy and summon AI, then cooldown and style-reward timers.
	/// </summary>
	public override void DoUpdate()
	{
		PlayEncounterEnemyHint();

		UpdateEnemySpawn();

		UpdateGlobalBlackBoard();

		UpdateEnemies();
		UpdatePlayerSummonAI();

		_battleCooldown -= Time.deltaTime;

		BattleStyleReward.Update(Time.deltaTime);
	}

	/// <summary>
	/// Late-update order: the per-frame stat flags are cleared first, and recycling happens before
	/// the battle-state check so recycled enemies no longer count as alive. AfterBattleOver runs
	/// last and acts only once the death delay has elapsed.
	/// </summary>
	public override void DoLateUpdate()
	{
		ResetBattleActionFlagInCurrenFrame();

		DoRecycle();

		UpdateBattleState();

		AfterBattleOver();
	}
	#endregion

	#region Post Battle
	/// <summary>
	/// Chooses the post-death path by mode: instance mode returns to the last page, TA mode to the
	/// title screen, and otherwise to the revive page. Each path waits for
	/// HasReachedPlayerDeadDelay.
	/// </summary>
	void AfterBattleOver()
	{
		if (Singleton<GameInfo>.Instance.IsInstanceMode)
		{
			OnInstanceBattleOver();
		}
		else if (Singleton<GameInfo>.Instance.IsTAMode)
		{
			OnTABattleOver();
		}
		else
		{
			OnNormalBattleOver();
		}
	}

	void OnTABattleOver()
	{
		if (HasReachedPlayerDeadDelay)
		{
			RefreshBeforeTransfer();
			Singleton<ManagerRoot>.Instance.GM.GamePhase = EGamePhase.TitleScreen;
		}
	}

	void OnNormalBattleOver()
	{
		if (HasReachedPlayerDeadDelay)
		{
			RefreshBeforeTransfer();
			// Normal mode is set before the transfer, so the revive page is entered in normal
			// level mode.
			Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.Normal);
			Singleton<StageManager>.Instance.TransferToRevivePage();
		}
	}

	void OnInstanceBattleOver()
	{
		if (HasReachedPlayerDeadDelay)
		{
			RefreshBeforeTransfer();
			Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.Normal);
			Singleton<StageManager>.Instance.TransferToLastPage();
		}
	}

	/// <summary>
	/// Clearing the death mark first makes HasReachedPlayerDeadDelay false again, so
	/// AfterBattleOver does not repeat the transfer next frame. DoRecycle runs right away instead
	/// of waiting for the next late update. A current agent must exist for Revive.
	/// </summary>
	public void RefreshBeforeTransfer()
	{
		_playerDeadTimeMark = null;
		PlayerCtrl.CurrentAgent.Revive();
		UIManager.Instance.HideUI(EMenuType.GameOverWindow);
		ForceClearAllEnemies();
		ClearAllBullets();

		DoRecycle();
	}

	/// <summary>
	/// Same clearing as RefreshBeforeTransfer, but without reviving the player or touching the
	/// game-over UI.
	/// </summary>
	public void ForceRecycleEnemies()
	{
		ForceClearAllEnemies();
		ClearAllBullets();

		DoRecycle();
	}
	#endregion
	#region 战斗
	/// <summary>
	/// Example: with SpawnTriggerGroup 2, group 2 is valid and group 3 is not. With -1, every group
	/// is valid.
	/// </summary>
	public bool IsSpawnGroupValid(int groupId) { return SpawnTriggerGroup == -1 || SpawnTriggerGroup == groupId; }

	/// <summary>
	/// Returns the live dictionary, not a copy, so callers that modify it change the manager's
	/// registry.
	/// </summary>
	public Dictionary<GameObject, AIController> GetEnemyS() { return _enemies; }

	public bool IsPlayerAgent(BaseAgent agent)
	{
		return agent == PlayerCtrl.CurrentAgent;
	}
	public bool IsPlayerAgentGameObject(GameObject obj)
	{
		return PlayerCtrl.CurrentAgent.gameObject == obj;
	}
	/// <summary>
	/// Lookup order is the player agent, then enemies, then player summons, then body parts, which
	/// resolve to their ParentAgent. Returns null when the object is none of these.
	/// </summary>
	public BaseAgent GetAgentWithGameObject(GameObject srcObj)
	{
		if (PlayerCtrl.CurrentAgent && PlayerCtrl.CurrentAgent.gameObject == srcObj) return PlayerCtrl.CurrentAgent;
		AIController ai;
		if (_enemies.TryGetValue(srcObj, out ai)) return ai.CurrentAgent;
		if (_playerSummonAgents.TryGetValue(srcObj, out ai)) return ai.CurrentAgent;
		AgentBodyPart part = GetAgentPartByGameObject(srcObj);
		if (part) return part.ParentAgent;
		return null;
	}

	public BaseAgent GetClosestEnemy(Vector2 srcPos, float distance, ESideCode side, bool aliveOnly = true, 
		bool ignoreWeak = true, BaseAgent ignoreAgent = null,
		System.Func<BaseAgent, bool> otherFilterFunc = null)
	{
		// Only the Monster branch uses this squared range.
		float distSQ = distance * distance;
		switch (side)
		{
			case ESideCode.Player:
				if (_enemies.Count > 0)
				{
					BaseAgent closestEnemy = null;
					float closestDestSQ = float.PositiveInfinity;
                    foreach (var item in _enemies)
                    {
						BaseAgent ag = item.Value.CurrentAgent;
						// Player side: enemies are filtered by ignoreAgent, the custom filter,
						// dead/weak flags and horizontal gap alone. Among the survivors, the
						// smallest squared distance wins. Returns null when nothing passes or
						// there are no enemies.
						if(ag == ignoreAgent 
							|| (otherFilterFunc != null && !otherFilterFunc.Invoke(ag))
							|| (aliveOnly && ag.Properties.IsDead)
							|| (ignoreWeak && ag.Properties.IsWeak)
							|| Mathf.Abs(ag.CenterPos.x - srcPos.x) > distance) continue;
						float destSQ = Vector2.SqrMagnitude(ag.CenterPos - srcPos);
						if (destSQ < closestDestSQ)
						{
							closestDestSQ = destSQ;
							closestEnemy = ag;
						}
                    }

					return closestEnemy;
				}
				break;
			case ESideCode.Monster:
				BaseAgent closestTarget = null;
				EAIHatePriority priority = EAIHatePriority.Low;
				float closestDest = float.PositiveInfinity;
                // Monster side: player summons are compared by hate priority first, using enum
                // order, and by distance within range second. The player agent is considered
                // afterwards.
                foreach (var item in _playerSummonAgents)
                {
					BaseAgent ag = item.Value.CurrentAgent;
					float destSQ = Vector2.SqrMagnitude(ag.CenterPos - srcPos);
					// A summon with a strictly higher priority than the current best replaces it
					// regardless of distance or range. Example: a Low summon close by loses to a
					// Normal summon far outside the range.
					if (priority < ag.HatePriority)
					{
						closestDest = destSQ;
						closestTarget = ag;
						priority = ag.HatePriority;
					}
					else if (destSQ < distSQ && destSQ < closestDest && priority <= ag.HatePriority)
					{
						closestDest = destSQ;
						closestTarget = ag;
						priority = ag.HatePriority;
					}
                }
				if (PlayerCtrl.CurrentAgent && !PlayerCtrl.CurrentAgent.Properties.IsDead)
				{
					BaseAgent ag = PlayerCtrl.CurrentAgent;
					float destSQ = Vector2.SqrMagnitude(ag.CenterPos - srcPos);
					// The player wins only when closer than the best summon and the best priority
					// found is at most Normal. A higher-priority summon therefore keeps the target
					// even if the player is nearer.
					if (destSQ < distSQ && destSQ < closestDest && priority <= EAIHatePriority.Normal)
					{
						closestDest = destSQ;
						closestTarget = ag;
					}
				}
				return closestTarget;
			default:
				break;
		}
		return null;
	}
	/// <summary>
	/// 查找周围最近的可攻击目标
	/// </summary>
	/// <returns></returns>
	public BaseAgent GetClosestEnemy(Vector2 srcPos, bool isFacingRight, float horiDistance, float vertDistance, ESideCode side, bool aliveOnly = true, 
		bool ignoreWeak = true, bool frontOnly = true, BaseAgent ignoreAgent = null,
		System.Func<BaseAgent, bool> otherFilterFunc = null)
	{
		// Box-shaped variant: separate horizontal and vertical limits, plus an optional front-only
		// test against the source's facing direction.
		switch (side)
		{
			case ESideCode.Player:
				if (_enemies.Count > 0)
				{
					BaseAgent closestEnemy = null;
					float closestDestSQ = float.PositiveInfinity;
					foreach (var item in _enemies)
					{
						BaseAgent ag = item.Value.CurrentAgent;
						// Front-only example: facing right from x=5, an enemy at x=3 is skipped
						// while one at x=5 is kept. The player side rejects only gaps strictly
						// greater than the limits.
						if(ag == ignoreAgent 
							|| (otherFilterFunc != null && !otherFilterFunc.Invoke(ag))
							|| (aliveOnly && ag.Properties.IsDead)
							|| (ignoreWeak && ag.Properties.IsWeak)
							|| Mathf.Abs(ag.CenterPos.x - srcPos.x) > horiDistance
							|| Mathf.Abs(ag.CenterPos.y - srcPos.y) > vertDistance
							|| (frontOnly && ((isFacingRight && srcPos.x > ag.CenterPos.x) || (!isFacingRight && srcPos.x < ag.CenterPos.x)))) continue;
						float destSQ = Vector2.SqrMagnitude(ag.CenterPos - srcPos);
						if (destSQ < closestDestSQ)
						{
							closestDestSQ = destSQ;
							closestEnemy = ag;
						}
					}

					return closestEnemy;
				}
				break;
			case ESideCode.Monster:
				BaseAgent closestTarget = null;
				EAIHatePriority priority = EAIHatePriority.Low;
				float closestDest = float.PositiveInfinity;
				foreach (var item in _playerSummonAgents)
				{
					BaseAgent ag = item.Value.CurrentAgent;
					// True when the summon lies on the side the source is facing. A summon at
					// exactly the same x counts as behind.
					bool isTargetToRight = (isFacingRight && srcPos.x < ag.CenterPos.x) 
						|| (!isFacingRight && srcPos.x > ag.CenterPos.x);
					float destSQ = Vector2.SqrMagnitude(ag.CenterPos - srcPos);
					// Here the range tests are strict (<), so a summon exactly at horiDistance is
					// excluded, unlike the player-side branch. Equal or higher priority plus a
					// closer distance replaces the best.
					if((!aliveOnly || !ag.Properties.IsDead)
						&& (!ignoreWeak || !ag.Properties.IsWeak)
						&& Mathf.Abs(ag.CenterPos.x - srcPos.x) < horiDistance
						&& Mathf.Abs(ag.CenterPos.y - srcPos.y) < vertDistance 
						&& destSQ < closestDest
						&& (!frontOnly || isTargetToRight)
						&& priority <= ag.HatePriority)
					{
						closestDest = destSQ;
						priority = ag.HatePriority;
						closestTarget = ag;
					}
				}
				bool IsPlayerAgentToRight = (isFacingRight && PlayerCtrl.CurrentAgent.CenterPos.x > srcPos.x) || 
					(!isFacingRight && PlayerCtrl.CurrentAgent.CenterPos.x < srcPos.x);
				if (PlayerCtrl.CurrentAgent && !PlayerCtrl.CurrentAgent.Properties.IsDead
					&& (!frontOnly || IsPlayerAgentToRight)
					&& Mathf.Abs(PlayerCtrl.CurrentAgent.CenterPos.x - srcPos.x) < horiDistance
					&& Mathf.Abs(PlayerCtrl.CurrentAgent.CenterPos.y - srcPos.y) < vertDistance)
				{
					BaseAgent ag = PlayerCtrl.CurrentAgent;
					float destSQ = Vector2.SqrMagnitude(ag.CenterPos - srcPos);
					// The player is taken only if closer than any chosen summon and the best
					// priority found is at most Normal.
					if (destSQ < closestDest && priority <= EAIHatePriority.Normal)
					{
						closestDest = destSQ;
						closestTarget = ag;
					}
				}
				return closestTarget;
			default:
				break;
		}
		return null;
	}
	/// <summary>
	/// 查找可作为子弹攻击对象的敌方对象位置
	/// </summary>
	/// <returns></returns>
	public Vector2? GetClosestAttackablePosForBullet(Vector2 srcPos, ESideCode side, bool aliveOnly = true, bool ignoreWeak = true)
	{
		// Returns a position rather than an agent, so body parts of multi-part monsters can be
		// aimed at directly.
		switch (side)
		{
			case ESideCode.Player:
				if (_enemies.Count > 0)
				{
					float closestDest = float.PositiveInfinity;
					Vector2? closestPos = null;
					foreach (var item in _enemies)
					{
						BaseAgent ag = item.Value.CurrentAgent;
						// && binds tighter than ||, so this reads as (aliveOnly and dead) or
						// (ignoreWeak and weak) or invincible. Invincible enemies are always
						// skipped.
						if(aliveOnly && ag.IsDead || ignoreWeak && ag.IsWeak || ag.IsInvicible) continue;
						float destSQ = (ag.CenterPos - srcPos).sqrMagnitude;
						if (closestDest > destSQ)
						{
							closestDest = destSQ;
							closestPos = ag.CenterPos;
						}
					}
					foreach (var item in _agentBodyParts)
					{
						AgentBodyPart part = item.Value;
						// Parts are compared by their own centre against the best whole-enemy
						// distance, so a nearer part beats its parent's centre. Only parts whose
						// parent is on the opposite side count.
						if(!part.ParentAgent || !XUtil.AreOppositeSide(side, part.ParentAgent.SideCode)) continue;
						if(aliveOnly && part.ParentAgent.IsDead || ignoreWeak && part.ParentAgent.IsWeak || part.ParentAgent.IsInvicible) continue;
						float destSQ = (((Vector2)part.CeterPosition) - srcPos).sqrMagnitude;
						if (closestDest > destSQ)
						{
							closestDest = destSQ;
							closestPos = (Vector2)part.CeterPosition;
						}
					}
					// If every enemy is filtered out this returns null.
					return closestPos;
				}
				break;
			case ESideCode.Monster:
				// Monster side always aims at the player's centre, with no distance check.
				if (PlayerCtrl.CurrentAgent)
				{
					if (!aliveOnly || !PlayerCtrl.CurrentAgent.Properties.IsDead)
					{
						return PlayerCtrl.CurrentAgent.CenterPos;
					}
					
				}
				break;
			case ESideCode.Neutral:
                break;
            default:
                break;
		}

		return null;
	}
	#region 查找目标
	/// <summary>
	/// The physics overlap uses the bullet layer, then keeps only tracked bullets that allow
	/// ability clearing. Example: a Player source with clearEnemyBullet true finishes Monster
	/// bullets, while false finishes bullets not on the opposite side.
	/// </summary>
	public void ClearBulletsInZoneByAbility(ESideCode sourceSide, Vector2 centerPos, float radius, bool clearEnemyBullet)
	{
		if (_bullets.Count > 0)
		{
			var colliders = Physics2D.OverlapCircleAll(centerPos, radius, Singleton<ManagerRoot>.Instance.GlobalCfg.BulletLayerMask);
			for (int i = 0; i < colliders.Length; i++)
			{
				Bullet bul = null;
				if (_bullets.TryGetValue(colliders[i].gameObject, out bul)
					&& bul.CanBeClearedByAbility)
				{
					if((XUtil.AreOppositeSide(sourceSide, bul.SideCode) && clearEnemyBullet) || 
						(!XUtil.AreOppositeSide(sourceSide, bul.SideCode) && !clearEnemyBullet))
					{
						bul.ForceFinish();
					}
				}
			}
 		}
	}
	public HashSet<BaseAgent> GetAllEnemiesAt(Vector2 centerPos, float radius, ESideCode sideCode, bool aliveOnly = true, bool ignoreInvisibleTarget = false)
	{
		HashSet<BaseAgent> res = new HashSet<BaseAgent>();
		// A cast of length 0.01 acts as an overlap around centerPos. The Player side tests the
		// monster layer mask, and any other side tests the player layer mask.
		RaycastHit2D[] raycasts = Physics2D.CircleCastAll(centerPos, radius, Vector2.up, 0.01f, 
			sideCode == ESideCode.Player?XUtil.GetGGC().GetLayerMaskBySideCode(ESideCode.Monster):Singleton<ManagerRoot>.Instance.GlobalCfg.PlayerLayerMask);
		for (int i = 0; i < raycasts.Length; i++)
		{
			GameObject obj = raycasts[i].collider.gameObject;
			BaseAgent ag = GetAgentWithGameObject(obj);
			// A multi-part agent is never added through its own collider, only through its parts'
			// colliders. The HashSet keeps one entry even when several parts are hit.
			if (ag && !ag.IsMultiPartMode && (!aliveOnly || !ag.IsDead)
				&& (!ignoreInvisibleTarget || !ag.IsInvicible))
			{
				res.Add(ag);
			}
			else
			{
				AgentBodyPart part = GetAgentPartByGameObject(obj);
				if(part && part.ParentAgent && part.ParentAgent.IsMultiPartMode 
					&& (!aliveOnly || !part.ParentAgent.IsDead)
					&& (!ignoreInvisibleTarget || !part.ParentAgent.IsInvicible))
				{
					res.Add(part.ParentAgent);
				}
			}
		}
		return res;
	}
	public HashSet<BaseAgent> GetAllAlliesAt(Vector2 centerPos, float radius, ESideCode sideCode, bool aliveOnly = true, bool ignoreInvisibleTarget = false)
	{
		HashSet<BaseAgent> res = new HashSet<BaseAgent>();
		// Same search as GetAllEnemiesAt, but on the caller's own side's layer mask.
		RaycastHit2D[] raycasts = Physics2D.CircleCastAll(centerPos, radius, Vector2.up, 0.01f, sideCode == ESideCode.Player?XUtil.GetGGC().GetLayerMaskBySideCode(ESideCode.Player):XUtil.GetGGC().GetLayerMaskBySideCode(ESideCode.Monster));
		for (int i = 0; i < raycasts.Length; i++)
		{
			GameObject obj = raycasts[i].collider.gameObject;
			BaseAgent ag = GetAgentWithGameObject(obj);
			if (ag && !ag.IsMultiPartMode && (!aliveOnly || !ag.IsDead)
				&& (!ignoreInvisibleTarget || !ag.IsInvicible))
			{
				res.Add(ag);
			}
			else
			{
				AgentBodyPart part = GetAgentPartByGameObject(obj);
				if(part && part.ParentAgent && part.ParentAgent.IsMultiPartMode 
					&& (!aliveOnly || !part.ParentAgent.IsDead)
					&& (!ignoreInvisibleTarget || !part.ParentAgent.IsInvicible))
				{
					res.Add(part.ParentAgent);
				}
			}
		}
		return res;
	}
	/// <summary>
	/// A player-side agent is threatened if any enemy reports an attack aimed at its GameObject. A
	/// monster-side agent is checked only against the player agent. Other sides always get false.
	/// </summary>
	public bool IsAgentGoingToBeAttacked(BaseAgent agent)
	{
		if (agent.SideCode == ESideCode.Player)
		{
			if (_enemies.Count > 0)
            {
				foreach (var enemyEntry in _enemies)
				{
					BaseAgent enemyAgent = enemyEntry.Value.CurrentAgent;
					if (enemyAgent.IsObjectGoingToBeAttacked(agent.gameObject))
						return true;
				}
 			}
			return false;
		}
		else if (agent.SideCode == ESideCode.Monster)
		{
			if (PlayerCtrl.CurrentAgent)
				return PlayerCtrl.CurrentAgent.IsObjectGoingToBeAttacked(agent.gameObject);
		}
		return false;
	}
	/// <summary>
	/// 检测特定位置是否存在敌方子弹
	/// </summary>
	public bool IsAnyEnemyBulletAt(Vector2 pos, Vector2 size, ESideCode sideCode)
	{
		// Only tracked bullets on the opposite side with CanBePerfectDodge set count. Other
		// bullets in the box are ignored.
		if (_bullets.Count > 0)
		{
			Collider2D[] cols = Physics2D.OverlapBoxAll(pos, size, 0f, Singleton<ManagerRoot>.Instance.GlobalCfg.BulletLayerMask);
			for (int i = 0; i < cols.Length; i++)
			{
				Bullet bul = null;
				if (_bullets.TryGetValue(cols[i].gameObject, out bul)
					&& XUtil.AreOppositeSide(bul.SideCode, sideCode) && bul.CanBePerfectDodge)
				{
					return true;
				}
			}
		}
		return false;
	}
	#endregion

	#region Multipart Monster
	/*多肢体怪物*/
	public void RegistAgentBodyPart(AgentBodyPart part) { _agentBodyParts.Add(part.gameObject, part); }
	/// <summary>
	/// Entries are keyed by the part's GameObject. Registering the same part twice makes
	/// Dictionary.Add throw, so each registration needs a matching UnRegist.
	/// </summary>
	public void UnRegistAgentBodyPart(AgentBodyPart part) { _agentBodyParts.Remove(part.gameObject); }
	/// <summary>
	/// Returns null for objects that are not registered parts.
	/// </summary>
	public AgentBodyPart GetAgentPartByGameObject(GameObject obj)
	{
		AgentBodyPart part = null;
		_agentBodyParts.TryGetValue(obj, out part);
		return part;
	}
	/// <summary>
	/// Only the Player side searches. Distance comes from the part's collider bounds, so a large
	/// part can be in range even when its centre is not. Parts of dead parents are always excluded.
	/// </summary>
	public AgentBodyPart GetClosestEnemyBodyPart(Vector2 srcPos, float distance, ESideCode side, bool ignoreWeak = true)
	{
		switch (side)
		{
			case ESideCode.Player:
				if (_agentBodyParts.Count > 0)
				{
					AgentBodyPart closestPart = null;
					float closestDestSQ = float.PositiveInfinity;
					float distSQ = distance * distance;
					foreach (var item in _agentBodyParts)
					{
						AgentBodyPart part = item.Value;
						float destSQ = part.GetSqrDistanceByColliderBound(srcPos);
						// ignoreWeak false lets weak parents through. The range test is inclusive
						// (<=), unlike the strict best-so-far comparison.
						bool isTargetValid = ((part.ParentAgent) && !part.ParentAgent.IsDead && (!part.ParentAgent.IsWeak || !ignoreWeak));
						if(isTargetValid && destSQ <= distSQ && destSQ < closestDestSQ)
						{
							closestDestSQ = destSQ;
							closestPart = part;
						}
					}
					return closestPart;
				}
				break;
			case ESideCode.Monster:
				break;
			case ESideCode.Neutral:
				/*目前无需兼容*/
				break;
			default:
				break;
		}
		return null;
	}
	#endregion

	#region Player
	/// <summary>
	/// 生成玩家角色，离开关卡时为避免角色跨关存在，将该角色回收
	/// </summary>
	public void SpawnPlayerAgent()
	{
		// Any existing agent is recycled first, so only one player agent lives at a time. The new
		// agent arrives through PlayerCtrl.OnObjectOrderReturn, not here.
		RecyclePlayerAgent();

		ProtagonistConfigure cfg = Singleton<SaveDataManager>.Instance.CurrProtagConfig;
		Singleton<ManagerRoot>.Instance.ObjPool.OrderObject(
			"Prefabs/Characters/" + cfg.PrefabName,
			PlayerCtrl.OnObjectOrderReturn);

		for (int i = 0; i < cfg.PreloadFxs.Count; i++)
		{
			Singleton<FXManager>.Instance.PrepareFx(cfg.PreloadFxs[i], true);
		}
		for (int i = 0; i < cfg.PreloadSpriteFxs.Count; i++)
		{
			Singleton<SpriteFxManager>.Instance.PrepareSpriteFx(cfg.PreloadSpriteFxs[i], true);
		}
		for (int i = 0; i < cfg.PreloadBullets.Count; i++)
		{
			// Player bullets are prepared unkept, with a pool capacity of 2.
			PrepareBullet(cfg.PreloadBullets[i], false, 2);
		}
		for (int i = 0; i < cfg.PreloadMonsters.Count; i++)
		{
			int id = cfg.PreloadMonsters[i];
			// Preload monster ids missing from the config are skipped. Each known one claims one
			// pooled character channel.
			if (ConfigManager.MonsterConfigs.ConfigDict.Contains(id))
			{
				MonsterConfigure monsterCfg = ConfigManager.MonsterConfigs.ConfigDict[id];
				Singleton<ManagerRoot>.Instance.ObjPool.ClaimObjectChannel("Prefabs/Characters/" + monsterCfg.PrefabName, 1);
			}
		}
	}
	/// <summary>
	/// 准备特定子弹占用的资源
	/// </summary>
	public void PrepareBullet(string bulletName, bool keep = false, uint capacity = 2)
	{
		// Null or empty names return early, so no channel is created for them.
		if (string.IsNullOrEmpty(bulletName)) return;
		string channel = "Prefabs/Bullets/" + bulletName;
		Singleton<ManagerRoot>.Instance.ObjPool.ClaimObjectChannel(channel);
		Singleton<ManagerRoot>.Instance.ObjPool.SetChannelKeep(channel, keep);
		Singleton<ManagerRoot>.Instance.ObjPool.SetChannelCapacity(channel, capacity);
	}
	/// <summary>
	/// 取消特定子弹资源的预留
	/// </summary>
	public void UnkeepBullet(string bulletName)
	{
		string channel = "Prefabs/Bullets/" + bulletName;
		Singleton<ManagerRoot>.Instance.ObjPool.SetChannelKeep(channel, false);
	}
	/// <summary>
	/// 回收玩家角色
	/// </summary>
	public void RecyclePlayerAgent()
	{
		// The controller releases the agent before OnRecycle and the pool return, so it does not
		// keep referring to a pooled object.
		if (PlayerCtrl.CurrentAgent)
		{
			BaseAgent ag = PlayerCtrl.CurrentAgent;
			PlayerCtrl.DepossessAgent();
			ag.OnRecycle();
			Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(ag.gameObject);
		}
	}
	public void OnPlayerAgentValid(bool valid)
	{
		// The game manager is told first. On valid, the agent is reset, its death hooked to
		// OnPlayerAgentDead, and the save data linked to it. On invalid, the link is cleared when
		// save data exists.
		Singleton<ManagerRoot>.Instance.GM.OnPlayerAgentValid(valid);
		/*被生成或是使用传送门来到Stage时初始化玩家角色*/
		if (valid)
		{
			// Assumes the possessed agent is a ProtagnistAgent; the `as` cast would give null
			// otherwise.
			ProtagnistAgent ag = PlayerCtrl.CurrentAgent as ProtagnistAgent;
			ag.Reset();
			ag.PlayerProp.AddDeadListoner(OnPlayerAgentDead);
			ag.AbilityMgr.SetAsPlayerAgent(true);
			Singleton<SaveDataManager>.Instance.CurrProtagData.LinkAgent(ag);
		}
		else if(Singleton<SaveDataManager>.Instance.CurrProtagData != null) Singleton<SaveDataManager>.Instance.CurrProtagData.LinkAgent(null);
	}
	/// <summary>
	/// 传送玩家角色到特定位置
	/// </summary>
	public void TeleportPlayerAgentTo(Vector2 pos)
	{
		if (PlayerCtrl.CurrentAgent)
		{
			PlayerCtrl.CurrentAgent.TeleportToPosition(pos, true);
		}
	}

	/// <summary>
	/// Records the death time that drives the restart delay, applies the soul penalty, counts a
	/// death stat, shows the game-over window with the penalty, and then notifies death listeners.
	/// </summary>
	void OnPlayerAgentDead()
	{
		_playerDeadTimeMark = Time.time;
		int soulsToReduce = 0;
		// The penalty applies only in normal mode; other modes reduce by 0. Example: 1001 souls
		// with a DeadPunishment of 0.1 gives ceil(100.1) = 101 souls lost.
		if (Singleton<GameInfo>.Instance.IsNormalMode)
			soulsToReduce = Mathf.CeilToInt(Singleton<SaveDataManager>.Instance.CurrProtagData.Soul * XUtil.GetGGC().DeadPunishment);
		Singleton<SaveDataManager>.Instance.CurrProtagData.ModifySoul(-soulsToReduce);

		Singleton<PlatformManager>.Instance.IncreaseStat(EStat.NumDeathes);
		Singleton<UIManager>.Instance.ShowUI<GameOverWindowCtrl>(EMenuType.GameOverWindow, delegate(GameOverWindowCtrl gameover, OrderInfo info) {
			if(gameover) gameover.SetPunishedSoulCount(soulsToReduce);
		});
		
		if (_onPlayerAgentDead != null) _onPlayerAgentDead.Invoke();
	}
	#endregion

	#region AI
	/// <summary>
	/// Creates the controller and orders the prefab, but the agent is attached later by
	/// ai.OnObjectOrderReturn. The returned controller is not added to _enemies here. The OrderInfo
	/// carries the summon, life-limit, facing, hate and inherited-HP settings to that callback.
	/// </summary>
	AIController SpawnAIAgent(MonsterConfigure monsterCfg, ESideCode sideCode, 
		Vector3 position, bool isBoss = false,
		int spawnTriggerId = -1,
		bool isSummoned = false, int summonId = 0, 
		bool hasLifeLimit = true, float summonLifeLimit = 30, int fxOnDisapear = -1, 
		Vector3 offsetOfDisapearFx = default(Vector3), bool isFacingRight = true,
		EAIHatePriority hatePriority = EAIHatePriority.Normal, float? inheritHP = null)
	{
		Singleton<SaveDataManager>.Instance.CurrProtagData.AddUnLockMonster(monsterCfg.Id);
		AIController ai = new AIController(spawnTriggerId, monsterCfg, sideCode, position, isBoss);
		ai.ConfigData = monsterCfg;
		/*将播放的Fx id登记，以便随时终止当前播放中的fx*/
		int fxid = Singleton<FXManager>.Instance.PlayFx(Singleton<ManagerRoot>.Instance.GlobalCfg.SpawnFxId);
		// Only valid fx ids are recorded, so ClearAllSpawnFX can stop spawn effects still playing
		// when a stage is left.
		if (fxid != -1) _spawnFxPlayingIds.Add(fxid);
		// Monster-side spawns are counted as in progress by the batch assistor; SpawnEnemyFaild
		// removes them again on failure.
		if (sideCode == ESideCode.Monster)
		{
			_spawnBatchAssist.AddInSpawningAI(ai);
		}
		string path = "Prefabs/Characters/" + monsterCfg.PrefabName;
		Singleton<ManagerRoot>.Instance.ObjPool.OrderObject(path, ai.OnObjectOrderReturn,
		new OrderInfo_AIAgent(fxid, isSummoned, summonId, hasLifeLimit, summonLifeLimit, fxOnDisapear, offsetOfDisapearFx, isFacingRight, hatePriority, inheritHP));
		return ai;
	}
	/// <summary>
	/// Callback of the spawn batch assistor. Unknown monster ids are skipped silently.
	/// </summary>
	void SpawnEnemy(SpawnInfo info)
	{
		if(ConfigManager.MonsterConfigs.ConfigDict.Contains(info.MonsterId))
		{
			MonsterConfigure monsterCfg = ConfigManager.MonsterConfigs.ConfigDict[info.MonsterId];
			SpawnAIAgent(monsterCfg, ESideCode.Monster, info.SpawnPos, info.IsBoss, info.SpawnTriggerId);
		}

	}
	/// <summary>
	/// Returns null for unknown monster ids. Otherwise it spawns as a summon, never as a boss, with
	/// the given side and life settings.
	/// </summary>
	public AIController SummonAgent(int monsterId, int summonId, int spawnTriggerId, ESideCode sideCode, 
		Vector3 summonPos, bool hasLifeLimit, float lifeLimit, int disapearFx, Vector3 offsetOfDisapearFx, 
		bool isFacingRight,
		EAIHatePriority hatePriority, float? inheritHP = null)
	{
		if (ConfigManager.MonsterConfigs.ConfigDict.Contains(monsterId))
		{
			MonsterConfigure monsterCfg = ConfigManager.MonsterConfigs.ConfigDict[monsterId];

			return SpawnAIAgent(monsterCfg, sideCode, summonPos, false, spawnTriggerId, true, summonId, 
				hasLifeLimit, lifeLimit, disapearFx, offsetOfDisapearFx, isFacingRight, hatePriority, inheritHP);
		}
		return null;
	}

	/// <summary>
	/// Units whose MonsterProp has NoRecycleOnDead leave their registry and get OnRecycle, but are
	/// parked in _tempKeepQueue. They stop being updated, and their objects are only pooled when
	/// ForceClearAllEnemies moves them to the recycle queue. Other units wait in _recycleQueue for
	/// DoRecycle.
	/// </summary>
	public void OnSummonAgentReachLifeLimit(GameObject obj)
	{
		AIController ai = null;
		if (_playerSummonAgents.TryGetValue(obj, out ai))
		{
			MobAgent ag = ai.CurrentAgent as MobAgent;
			if (ag.MonsterProp.NoRecycleOnDead)
			{
				_playerSummonAgents.Remove(ag.gameObject);
				ag.OnRecycle();
				_tempKeepQueue.Add(ai);
			}
			else
			{
				_recycleQueue.Add(ai);
			}
		}
		else if (_enemies.TryGetValue(obj, out ai))
		{
			MobAgent ag = ai.CurrentAgent as MobAgent;
			// Enemies report the death to the batch assistor before either branch, so spawn
			// progress counts them in both cases.
			_spawnBatchAssist.AIDead(ai);
			if (ag.MonsterProp.NoRecycleOnDead)
			{
				_enemies.Remove(ag.gameObject);
				ag.OnRecycle();
				_tempKeepQueue.Add(ai);
			}
			else
			{
				_recycleQueue.Add(ai);
			}
		}
	}
	/// <summary>
	/// Only relays the id to the listeners registered with AddFinishSummonListoner.
	/// </summary>
	public void FinishSummonAgent(int summonId)
	{
		if (_onFinishSummon != null) _onFinishSummon.Invoke(summonId);
	}

	/// <summary>
	/// 非自动触发的遇敌，例如：触发Spawner
	/// </summary>
	/// <param name="info"></param>
	public void EncounterWithEnemy(SpawnInfo info)
	{
		// Queues a single spawn info without changing SpawnTriggerGroup.
		_spawnBatchAssist.AddSpawnInfoDirectly(info);
	}

	/// <summary>
	/// 直接根据提供的spawninfos生成怪物
	/// </summary>
	/// <param name="group">生成任务记为几号组</param>
	public void EncounterWithEnemies(List<SpawnInfo> spawnInfos, int group)
	{
		// The group is set even when the list is empty, unlike the batch overload below.
		SpawnTriggerGroup = group;
		foreach (var item in spawnInfos)
		{
			_spawnBatchAssist.AddSpawnInfoDirectly(item);
		}
	}
	/// <summary>
	/// 由于触发器互斥，会按照重复出现来生成怪物，根据不同的触发器实例id储存触发器的怪物批次以便复用
	/// </summary>
	public void EncounterWithEnemies(int triggerInstanceId, List<List<SpawnInfo>> batchInfos, int group)
	{
		// An empty batch list leaves SpawnTriggerGroup and the assistor untouched.
		if (batchInfos.Count > 0)
		{
			SpawnTriggerGroup = group;
			_spawnBatchAssist.AddBatchInfos(triggerInstanceId, batchInfos);
		}
	}
	/// <summary>
	/// 刷怪失败时，将AIController从已登记的生成中批次中移除
	/// </summary>
	public void SpawnEnemyFaild(AIController ai) { _spawnBatchAssist.RemoveInSpawningAI(ai); }
	public void RegisterNewAIUnit(AIController ai) 
	{
		// Keyed by the agent's GameObject, so the agent must already be possessed. A second
		// registration of the same object makes Dictionary.Add throw.
		_enemies.Add(ai.CurrentAgent.gameObject, ai);
		
		_spawnBatchAssist.AISpawned(ai);

		//召唤AI的话，如果他是某个AI的召唤怪，生成好则回收原来的AI
		AIController controllerToClear = null;
		// If this unit was summoned by a master recorded in AddSummonRelation, the master is
		// force-cleared now that the summon exists. The mapping is dropped first.
		if(_reverseSummonMap.TryGetValue(ai, out controllerToClear))
		{
			_reverseSummonMap.Remove(ai);
			ForceClearEnemy(controllerToClear.CurrentAgent);
		}

		// The death listener captures this unit's config, so OnBossAgentDead receives the right
		// boss id.
		if (ai.IsBoss)
		{
			IsBossAlive = true;
			ai.CurrentAgent.Properties.AddDeadListoner(()=>OnBossAgentDead(ai.ConfigData));
		}
	}

	/// <summary>
	/// 召唤玩家阵营单位的时候，需要特别处理单位的登记，以此与怪物分开
	/// </summary>
	/// <param name="ai"></param>
	public void RegisterPlayerSummonAIUnit(AIController ai)
	{
		// Player summons go to their own registry but still report to the batch assistor as
		// spawned.
		_playerSummonAgents.Add(ai.CurrentAgent.gameObject, ai);

		_spawnBatchAssist.AISpawned(ai);
	}

	/// <summary>
	/// 怪物加入战斗需要调用的方法，主要用于启动状态机等操作
	/// </summary>
	public void AgentJoinBattle(MobAgent ag, int monsterId, ESideCode sideCode = ESideCode.Monster, bool isBoss = false)
	{
		// Brings an agent that is already in the scene into battle, instead of one ordered from
		// the pool. Unknown monster ids do nothing. Resources listed in the config are preloaded
		// first.
		if(ConfigManager.MonsterConfigs.ConfigDict.Contains(monsterId))
		{
			Singleton<SaveDataManager>.Instance.CurrProtagData.AddUnLockMonster(monsterId);
			MonsterConfigure monsterCfg = ConfigManager.MonsterConfigs.ConfigDict[monsterId];
			for (int i = 0; i < monsterCfg.PreloadFxs.Count; i++)
			{
				Singleton<FXManager>.Instance.PrepareFx(monsterCfg.PreloadFxs[i], false);
			}
			for (int i = 0; i < monsterCfg.PreloadSpriteFxs.Count; i++)
			{
				Singleton<SpriteFxManager>.Instance.PrepareSpriteFx(monsterCfg.PreloadSpriteFxs[i], false);
			}
			for (int i = 0; i < monsterCfg.PreloadBullets.Count; i++)
			{
				Singleton<ManagerRoot>.Instance.ObjPool.ClaimObjectChannel("Prefabs/Bullets/" + monsterCfg.PreloadBullets[i], 2);
			}
			for (int i = 0; i < monsterCfg.PreloadMonsters.Count; i++)
			{
				int id = monsterCfg.PreloadMonsters[i];
				if (ConfigManager.MonsterConfigs.ConfigDict.Contains(id))
				{
					MonsterConfigure subMonsterCfg = ConfigManager.MonsterConfigs.ConfigDict[id];
					Singleton<ManagerRoot>.Instance.ObjPool.ClaimObjectChannel("Prefabs/Characters/" + subMonsterCfg.PrefabName, 1);
				}
			}
			// A trigger id of -1 means the unit belongs to no spawn trigger.
			AIController ai = new AIController(-1, monsterCfg, sideCode, ag.FeetPos, isBoss);
			MonsterProperties mp = new MonsterProperties(monsterCfg, isBoss);
			ag.OnSpawn(mp, ag.FeetPos, Singleton<ManagerRoot>.Instance.GlobalCfg.GetLayerBySideCode(sideCode, ag.IsFlyable));
			// The agent faces the player's feet unless it is flagged IgnoreByBattleManager. This
			// reads PlayerCtrl.CurrentAgent, so a player agent must exist.
			bool isFacingRight = PlayerCtrl.CurrentAgent.FeetPos.x > ag.FeetPos.x;
			if (!ag.IgnoreByBattleManager)
			{
				ag.SetFaceToRight(isFacingRight);
			}
			if (monsterCfg.SkillIds.Count > 0)
			{
				for (int i = 0; i < monsterCfg.SkillIds.Count; i++)
				{
					int skillId = monsterCfg.SkillIds[i];
					ag.AbilityMgr.EquipSkill(skillId);
				}
			}
			// Shields are set up only for bosses whose config has a positive Shield_Capacity, and
			// the shield skill is equipped with them.
			if (isBoss && monsterCfg.Shield_Capacity > 0)
			{
				mp.SetupShield(ag.AbilityMgr.OnShieldBreaked, ag.AbilityMgr.OnShieldFinishRebuild);
				ag.AbilityMgr.EquipSkill(monsterCfg.Shield_SkillId);
			}
			// The agent is activated and detached from any parent before possession and
			// registration.
			ag.gameObject.SetActive(true);
			ag.transform.SetParent(null);

			ai.PossessAgent(ag);
			RegisterNewAIUnit(ai);
			
			// Non-machine mobs get a mob HUD and an arrow HUD, and bosses among them also get the
			// boss HUD and a game-manager notice. Machine mobs get only a mob HUD, and only when
			// HidingHeadHUD is false.
			MachineMobAgent mag = ag as MachineMobAgent;
			if (!mag)
			{
				if (isBoss)
				{
					Singleton<UIManager>.Instance.SetAgentForBossHUD(ag, monsterCfg.Name);
					Singleton<ManagerRoot>.Instance.GM.OnBossSpawn(ai);
				}
				Singleton<UIBattle>.Instance.CreateMobHUD(ag);

				Singleton<UIBattle>.Instance.CreateArrowHUD(ag);
			}
			else if(!mag.HidingHeadHUD)
			{
				Singleton<UIBattle>.Instance.CreateMobHUD(ag);
			}
		}
	}

	/// <summary>
	/// Routes every finished death through the same path as reaching a summon life limit.
	/// </summary>
	public void AgentFinishDead(BaseAgent ag, bool dontRecycle)
	{
		OnSummonAgentReachLifeLimit(ag.gameObject);
	}



	/// <summary>
	/// 被生怪Ability召唤出的怪需要记录召唤者，不然会被召唤出来的人刷掉死亡系数
	/// </summary>
	public void AddSummonRelation(AIController master, AIController summon)
	{
		// Keyed by the summon, so each summon has one master. Adding the same summon twice throws.
		_reverseSummonMap.Add(summon, master);
	}
	/// <summary>
	/// Only units in _enemies are affected. The unit is queued for recycling and reported dead to
	/// the batch assistor.
	/// </summary>
	public void ForceClearEnemy(BaseAgent targetAgent)
	{
		AIController ai = null;
		if (_enemies.TryGetValue(targetAgent.gameObject, out ai))
		{
			_recycleQueue.Add(ai);
			_enemies.Remove(targetAgent.gameObject);
			_spawnBatchAssist.AIDead(ai);
		}
	}
	/// <summary>
	/// Drops summon relations and all pending spawns, then queues every parked unit from
	/// _tempKeepQueue (including player summons parked there) and every enemy for DoRecycle. Player
	/// summons still active in _playerSummonAgents are not touched.
	/// </summary>
	public void ForceClearAllEnemies()
	{
		_reverseSummonMap.Clear();
		_spawnBatchAssist.ClearAll();

		foreach (var item in _tempKeepQueue)
		{
			_recycleQueue.Add(item);
		}
		_tempKeepQueue.Clear();

		foreach (var item in _enemies)
		{
			_recycleQueue.Add(item.Value);
		}
		_enemies.Clear();
	}

	/// <summary>
	/// 杀光当前已生成的怪
	/// </summary>
	public void KillAllEnemies()
	{
		// Kills immediately, then schedules up to two more passes on the next two frames.
		DoKillAllEnemies();
		//Hack: 目前怪物设计逻辑是怪物死前会出现更多怪，并且杀死并不清除生怪计划，
		//所以要等到下一帧再杀死一批怪
		Singleton<ManagerRoot>.Instance.GM.StartCoroutine(ForceKillExtraEnemies());
	}

	/// <summary>
	/// Pending spawns are cancelled before killing. Enemies already dead are skipped, so GetKilled
	/// runs only once per agent.
	/// </summary>
	void DoKillAllEnemies()
	{
		_spawnBatchAssist.ClearAll();
		foreach (var item in _enemies)
		{
			BaseAgent ag = item.Value.CurrentAgent;
			if(!ag.IsDead) ag.Properties.GetKilled();
		}
	}

	/// <summary>
	/// Each extra pass runs only if IsInBattle still holds. When the first kill ends the battle,
	/// the later passes do nothing.
	/// </summary>
	IEnumerator ForceKillExtraEnemies()
	{
		yield return null;
		if (IsInBattle)
		{
			DoKillAllEnemies();
			yield return null;
		}
		if(IsInBattle) DoKillAllEnemies();
	}

	/// <summary>
	/// Runs from the boss's death listener: TA boss count, kill all enemies, achievement, boss HUD
	/// removal, an optional hint when NoDispelHint is 0, and finally IsBossAlive false.
	/// </summary>
	void OnBossAgentDead(MonsterConfigure bossCfg)
	{
		if (Singleton<GameInfo>.Instance.IsTAMode)
		{
			Singleton<TAInfo>.Instance.IncreaseTABoss();
		}
		KillAllEnemies();
		SetAchievementWhenKillBoss(bossCfg.Id);
		Singleton<UIManager>.Instance.SetAgentForBossHUD(null);
		if (bossCfg.NoDispelHint == 0)
		{
			Singleton<UIManager>.Instance.ShowUI(EMenuType.KillBossHint);
		}
		IsBossAlive = false;
	}

	/// <summary>
	/// Maps boss config ids to achievements. Any id not listed sets nothing.
	/// </summary>
	void SetAchievementWhenKillBoss(int bossId)
	{
		EAchievement? achievementId = null;
		switch (bossId)
		{
			case 3004:
				achievementId = EAchievement.LYC_BOSS_XueLingJuYuan;
				break;
			case 3000:
				achievementId = EAchievement.LYC_BOSS_RenMianYu;
				break;
			case 3001:
				achievementId = EAchievement.LYC_BOSS_QingMianNingGui;
				break;
			case 3002:
				achievementId = EAchievement.LYC_BOSS_EXiuLuo;
				break;
			case 3003:
				achievementId = EAchievement.LYC_BOSS_ChuShi;
				break;
			case 3005:
				achievementId = EAchievement.LYC_BOSS_SanMianLuoCha;
				break;
			case 3006:
				achievementId = EAchievement.LYC_BOSS_YuanLingShuYao;
				break;
			case 3007:
				achievementId = EAchievement.LYC_BOSS_QianZhiZhangMo;
				break;
			case 3013:
				achievementId = EAchievement.LYC_BOSS_LongShen;
				break;
			case 3008:
				achievementId = EAchievement.LYC_BOSS_YinXiaoWei;
				break;
			case 3010:
				achievementId = EAchievement.LYC_BOSS_XiWuHou;
				break;
			case 3009:
				achievementId = EAchievement.LYC_BOSS_BaiDuFuRen;
				break;
			case 3011:
				achievementId = EAchievement.LYC_BOSS_XiaoWang;
				break;
			case 3012:
				achievementId = EAchievement.LYC_BOSS_ZhangHuaiZhou;
				break;
			case 3020:
				achievementId = EAchievement.XHX_BOSS_MangYeCha;
				break;
			case 3021:
				achievementId = EAchievement.XHX_BOSS_MiLuLiShi;
				break;
			case 3022:
				achievementId = EAchievement.XHX_BOSS_QuanYao;
				break;
			case 3026:
				achievementId = EAchievement.XHX_BOSS_HeiJiangJun;
				break;
			case 3023:
				achievementId = EAchievement.XHX_BOSS_TangMing;
				break;
			case 3030:
				achievementId = EAchievement.XHX_BOSS_HaiGuLuoHan;
				break;
			case 3033:
				achievementId = EAchievement.XHX_BOSS_YeChaGuiJiang;
				break;
			case 3024:
				achievementId = EAchievement.XHX_BOSS_WuTouXiaoWei;
				break;
			case 3028:
				achievementId = EAchievement.XHX_BOSS_GuiFo;
				break;
			case 3025:
				achievementId = EAchievement.XHX_BOSS_XueYiKuiLei;
				break;
			case 3027:
				achievementId = EAchievement.XHX_BOSS_FuZiKuiLei;
				break;
			case 3029:
				achievementId = EAchievement.XHX_BOSS_XueMo;
				break;
			case 3036:
				achievementId = EAchievement.XHX_BOSS_HunDun;
				break;
			default:
				break;
		}
		if (achievementId.HasValue)
		{
			Singleton<PlatformManager>.Instance.SetAchievement(achievementId.Value);
		}
	}
	#endregion
	#endregion

	#region 子弹创建和回收
	/// <summary>
	/// The bullet is initialised in OnBulletObjReturn. The channel capacity is set to 2 on every
	/// call.
	/// </summary>
	public void SpawnBullet(string prefabName, OrderInfo_Bullet info)
	{
		string path = "Prefabs/Bullets/" + prefabName;
		Singleton<ManagerRoot>.Instance.ObjPool.OrderObject(path, OnBulletObjReturn, info, info.SpawnPos);
		// 子弹在飞行中，难以计算是否时候可以消除子弹的引用，所以会多放几个在对象池中
		Singleton<ManagerRoot>.Instance.ObjPool.SetChannelCapacity(path, 2);
	}
	/// <summary>
	/// Objects without a Bullet component are returned to the pool and logged.
	/// </summary>
	void OnBulletObjReturn(GameObject obj, OrderInfo info)
	{
		Bullet b = obj.GetComponent<Bullet>();
		if (!b)
		{
			Debug.LogError(obj.name + " don't have bullet component");
			Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(obj);
			return;
		}
		OrderInfo_Bullet bulletInfo = (OrderInfo_Bullet)info;
		// If the shooter's target is inactive or dead by the time the object arrives, the bullet
		// is returned unused and never registered.
		BaseAgent target = bulletInfo.Shooter.Target;
		if (target)
		{
			if (!target.gameObject.activeSelf || target.Properties.IsDead)
			{
				Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(obj);
				return;
			}
		}
		Vector3 offset = bulletInfo ? bulletInfo.Offset : Vector3.zero;
		b.Init(bulletInfo.SpawnPos, target, bulletInfo.ShootDirection, 
			bulletInfo.SideCode, bulletInfo.AutoAim, 
			bulletInfo.AttackType,
			bulletInfo.Attack, bulletInfo.Strength, bulletInfo.SpecifyDistance, bulletInfo.HitMoveDistance,
			bulletInfo.PenetrateLevel, 
			bulletInfo.AttackDispel,
			bulletInfo.ExplodeRadius, bulletInfo.ExplodeAttack, bulletInfo.ExplodeStrength, 
			bulletInfo.ExplodeDispel,
			offset, target, bulletInfo.Carrior.Target, bulletInfo.BCT);
		b.enabled = true;
		// Registered before activation, so the bullet is tracked from its first active frame.
		_bullets.Add(obj, b);
		b.ClearTailComponent();
		obj.SetActive(true);
	}
	/// <summary>
	/// 强制回收某个子弹
	/// </summary>
	public bool RemoveBullet(GameObject obj)
	{
		// Returns whether the object was a tracked bullet. Untracked objects are left alone.
		Bullet b;
		bool res = _bullets.TryGetValue(obj, out b);
		if (res)
		{
			b.OnRecycle();
			_bullets.Remove(obj);
			Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(obj);
		}
		return res;
	}
	/// <summary>
	/// Recycles every tracked bullet right away, even those still flying, then empties the
	/// registry.
	/// </summary>
	void ClearAllBullets()
	{
		foreach (var item in _bullets)
		{
			item.Value.OnRecycle();
			Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(item.Value.gameObject);
		}
		_bullets.Clear();
	}
	#endregion

	#region 爆炸
	/// <param name="sideCode">作用者阵营</param>
	/// <param name="position">作用中心点</param>
	/// <param name="radius">作用半径</param>
	/// <param name="attack">作用者攻击力</param>
	/// <param name="strength">作用者力量值</param>
	/// <param name="dispelAttack">作用是否具有驱散值</param>
	public void ExplodeAtPosition(BaseAgent srcAgent, Vector2 position, float radius, ESideCode sideCode, float attack, float strength, bool dispelAttack = false, 
		int hitFx = -1, string hitSpriteFx = "", bool canBeDefence = true)
	{
		// The Player side hits enemy and flying-enemy layers and the Monster side the player
		// layer. Any other side leaves the -1 mask and exits early.
		int targetLayerMask = -1;
		switch (sideCode)
		{
			case ESideCode.Player:
				targetLayerMask = Singleton<ManagerRoot>.Instance.GlobalCfg.EnemyLayerMask | Singleton<ManagerRoot>.Instance.GlobalCfg.FlyEnemyLayerMask;
				break;
			case ESideCode.Monster:
				targetLayerMask = Singleton<ManagerRoot>.Instance.GlobalCfg.PlayerLayerMask;
				break;
		}
		if (targetLayerMask == -1) return;
		// A tiny cast acts as an overlap. Each hit collider is resolved to an agent or body part,
		// so a multi-part agent takes one hit per part collider in the radius.
		RaycastHit2D[] raycasts = Physics2D.CircleCastAll(position, radius, Vector2.right * 0.0001f, 0.0001f, targetLayerMask);
		for (int i = 0; i < raycasts.Length; i++)
		{
			Vector2 point = raycasts[i].point;
			GameObject obj = raycasts[i].collider.gameObject;
			BaseAgent agent = GetAgentWithGameObject(obj);
			if (agent && !agent.IsMultiPartMode && !agent.IsDead && !agent.IsWeak)
			{
				// Knockback direction comes from the explosion centre relative to the target's
				// feet: a centre left of the feet means attackOnRight is true.
				bool attackOnRight = position.x < agent.FeetPos.x;
				agent.BeAttack(srcAgent, attackOnRight, attack, strength, false, 0,
					 EAttackType.NormalAtk, 0, hitFx, hitSpriteFx, canBeDefence, true, point);
				if (dispelAttack)
				{
					agent.BeDispel(srcAgent, true, attackOnRight);
				}
			}
			else
			{
				AgentBodyPart part = GetAgentPartByGameObject(obj);
				if (part && part.ParentAgent && part.ParentAgent.IsMultiPartMode && !part.ParentAgent.IsDead && !part.ParentAgent.IsWeak)
				{
					bool attackOnRight = position.x < part.ParentAgent.FeetPos.x;
					part.TakeAttack(srcAgent, attackOnRight, attack, strength, false, 0,
						 EAttackType.NormalAtk, 0, hitFx, hitSpriteFx, point);
					if (dispelAttack)
					{
						part.BeDispel(srcAgent, true, attackOnRight);
					}
				}
			}
		}
	}
	#endregion

	#region Spawn SoulPoint

	/// <summary>
	/// 由于灵魂大小与总经验值相关，是需要遍历生成的，需要提前计算好灵魂池固定所占值，通常是小灵魂。一般而言较为恶心，优先考虑SpawnSoulPoint而不是GenerateSoulPoint
	/// </summary>
	public void GenerateSoulPoints(int smallPointCount, int bigPointCount, int totalExp, Vector2 centerPos)
	{
		// Splits totalExp scaled by SoulRewardFactor between fixed counts of small and big points,
		// with a big point weighted as 6 small parts. Example: 3 small, 1 big, 900 souls gives 9
		// parts, 300 for the small points (100 each) and 600 for the big one.
		int fixedSmallPointCount = smallPointCount;
		int fixedBigPointCount = bigPointCount;
		float souls = totalExp * PlayerCtrl.CurrentAgent.Properties.SoulRewardFactor;
		int totalParts = fixedSmallPointCount + fixedBigPointCount * 6;
		int soulLeftSmallPoint = (int)(souls * ((float)fixedSmallPointCount / (float)totalParts));
		int soulLeftBigPoint = Mathf.RoundToInt(souls) - soulLeftSmallPoint;
		int eachSouslLvSmal = fixedSmallPointCount > 0 ? soulLeftSmallPoint / fixedSmallPointCount : 0;
		int eachSoulLvBig = fixedBigPointCount > 0 ? soulLeftBigPoint / fixedBigPointCount : 0;
		for (int i = 0; i < fixedSmallPointCount; i++)
		{
			// The last point of each kind takes whatever remains after the others, so integer
			// division never loses souls. Example: 5000 across 3 big points gives 1666, 1666 and
			// 1668.
			int soulAmount = i == fixedSmallPointCount - 1 ? soulLeftSmallPoint : eachSouslLvSmal;
			// Small points launch between -45 and 90 degrees and big points between -5 and 45. The
			// x direction is mirrored when the player faces left.
			float angle = Mathf.Deg2Rad * UnityEngine.Random.Range(-45, 90);
			Vector2 startRandomDir = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
			startRandomDir.x *= (PlayerCtrl.CurrentAgent.IsFacingRight ? 1 : -1);
			string prefab = "Prefabs/Misc/SoulPointUnit_Small";

			SpawnSoulPoint(prefab, centerPos, new OrderInfo_SoulPoint(soulAmount, startRandomDir));
			soulLeftSmallPoint -= eachSouslLvSmal;
		}

		for (int i = 0; i < fixedBigPointCount; i++)
		{
			int soulAmount = i == fixedBigPointCount - 1 ? soulLeftBigPoint : eachSoulLvBig;
			float angle = Mathf.Deg2Rad * UnityEngine.Random.Range(-5, 45);
			Vector2 startRandomDir = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
			startRandomDir.x *= (PlayerCtrl.CurrentAgent.IsFacingRight ? 1 : -1);
			string prefab = "Prefabs/Misc/SoulPointUnit_Big";

			SpawnSoulPoint(prefab, centerPos, new OrderInfo_SoulPoint(soulAmount, startRandomDir));
			soulLeftBigPoint -= eachSoulLvBig;
		}
	}
	/// <summary>
	/// Chooses counts from the soul total. Above 2000 it uses only big points, ceil(souls/2000)
	/// capped at 11; otherwise only small points, ceil(souls/200). Example: 1000 souls gives 5
	/// small points of 200; 30000 gives 11 big points instead of 15.
	/// </summary>
	public void GenerateSoulPoints(int totalExp, Vector2 centerPos)
	{
		int soulLimit = 2000;
		float souls = totalExp * PlayerCtrl.CurrentAgent.Properties.SoulRewardFactor;
		/*大灵魂*/
		int fixedBigPointCount = souls > soulLimit ? Mathf.CeilToInt(souls / soulLimit) : 0;
		/*小灵魂*/
		int fixedSmallPointCount = souls > soulLimit ? 0 : Mathf.CeilToInt(souls / (soulLimit/10));
		fixedBigPointCount = Mathf.Min(11, fixedBigPointCount);
		// Here a big point weighs 5 parts, but only one kind is ever non-zero, so the whole sum
		// goes to that kind.
		int totalParts = fixedSmallPointCount + fixedBigPointCount * 5;
		int soulLeftSmallPoint = (int)(souls * ((float)fixedSmallPointCount / (float)totalParts));
		int soulLeftBigPoint = Mathf.RoundToInt(souls) - soulLeftSmallPoint;
		int eachSouslLvSmal = fixedSmallPointCount > 0 ? soulLeftSmallPoint / fixedSmallPointCount : 0;
		int eachSoulLvBig = fixedBigPointCount > 0 ? soulLeftBigPoint / fixedBigPointCount : 0;
		for (int i = 0; i < fixedSmallPointCount; i++)
		{
			int soulAmount = i == fixedSmallPointCount - 1 ? soulLeftSmallPoint : eachSouslLvSmal;
			float angle = Mathf.Deg2Rad * UnityEngine.Random.Range(-45, 90);
			Vector2 startRandomDir = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
			startRandomDir.x *= (PlayerCtrl.CurrentAgent.IsFacingRight ? 1 : -1);
			string prefab = "Prefabs/Misc/SoulPointUnit_Small";

			SpawnSoulPoint(prefab, centerPos, new OrderInfo_SoulPoint(soulAmount, startRandomDir));
			soulLeftSmallPoint -= eachSouslLvSmal;
		}

		for (int i = 0; i < fixedBigPointCount; i++)
		{
			int soulAmount = i == fixedBigPointCount - 1 ? soulLeftBigPoint : eachSoulLvBig;
			float angle = Mathf.Deg2Rad * UnityEngine.Random.Range(-5, 45);
			Vector2 startRandomDir = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
			startRandomDir.x *= (PlayerCtrl.CurrentAgent.IsFacingRight ? 1 : -1);
			string prefab = "Prefabs/Misc/SoulPointUnit_Big";

			SpawnSoulPoint(prefab, centerPos, new OrderInfo_SoulPoint(soulAmount, startRandomDir));
			soulLeftBigPoint -= eachSoulLvBig;
		}
	}

	public void SpawnSoulPoint(string soulPrefabPath, Vector2 pos, OrderInfo_SoulPoint info)
	{
		Singleton<ManagerRoot>.Instance.ObjPool.OrderObject(soulPrefabPath, OnSoulPointObjReturn, info, pos);
	}
	/// <summary>
	/// Objects without a SoulPointUnit are returned to the pool and logged. The unit is initialised
	/// toward the current player agent and then tracked until DoRecycle finds it finished.
	/// </summary>
	void OnSoulPointObjReturn(GameObject obj, OrderInfo info)
	{
		SoulPointUnit s = obj.GetComponent<SoulPointUnit>();
		if (!s)
		{
			Debug.LogError(obj.name + " don't have SoulPointUnit component");
			Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(obj);
			return;
		}
		OrderInfo_SoulPoint spInfo = info as OrderInfo_SoulPoint;
		if (!spInfo)
		{
			Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(obj);
		}
		s.Init(spInfo.SoulAmount, spInfo.StartDir, PlayerCtrl.CurrentAgent);
		_soulPoints.Add(s);
		obj.SetActive(true);
	}
	/// <summary>
	/// Finishes each point before recycling, so nothing tracked survives the clear.
	/// </summary>
	void ClearAllSoulPoints()
	{
		foreach (var item in _soulPoints)
		{
			item.ForceFinish();
			item.OnRecycle();
			Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(item.gameObject);
		}
		_soulPoints.Clear();
	}
	#endregion

	#region Spawn Fx
	/// <summary>
	/// Stops every recorded spawn fx id.
	/// </summary>
	void ClearAllSpawnFX()
	{
		foreach (var fxId in _spawnFxPlayingIds)
		{
			Singleton<FXManager>.Instance.StopFx(fxId);
		}
	}
	#endregion

	#region Summon
	/// <summary>
	/// The summoned object's life starts in OnSummonObjectReturn, and DoRecycle removes it once
	/// IsOutOfLife.
	/// </summary>
	public void SummonGameObject(string prefabPath, Vector2 summonPos, float duration, bool facingRight)
	{
		OrderInfo_SummonObject info = new OrderInfo_SummonObject
		{
			LifeDuration = duration, 
			FaceRight = facingRight
		};
		Singleton<ManagerRoot>.Instance.ObjPool.OrderObject(prefabPath, OnSummonObjectReturn, info, summonPos);
	}

	void OnSummonObjectReturn(GameObject obj, OrderInfo info)
	{
		obj.SetActive(true);
		SummonObject summonObj = obj.GetComponent<SummonObject>();
		OrderInfo_SummonObject sumInfo = (OrderInfo_SummonObject)info;
		if (!summonObj)
		{
			summonObj = obj.AddComponent<SummonObject>();
		}
		summonObj.OnSummon(sumInfo.LifeDuration);
		// Facing is applied by mirroring the x scale: -1 faces left.
		summonObj.transform.localScale = new Vector3(sumInfo.FaceRight ? 1 : -1, 1, 1);
		_summonObjs.Add(obj, summonObj);
	}

	/// <summary>
	/// Tries summon objects first, then player summons (queued for recycling), then enemies
	/// (force-cleared). Unknown objects are ignored.
	/// </summary>
	public void EndSummonObjectLife(GameObject obj)
	{
		SummonObject sumObj = null;
		if (_summonObjs.TryGetValue(obj, out sumObj))
		{
			sumObj.EndLife();
		}
		else
		{
			AIController ai;
			if (_playerSummonAgents.TryGetValue(obj, out ai))
			{
				_recycleQueue.Add(ai);
			}
			else if (_enemies.TryGetValue(obj, out ai))
			{
				ForceClearEnemy(ai.CurrentAgent);
			}
		}
	}
	/// <summary>
	/// Returns objects to the pool directly, without EndLife or finish fx.
	/// </summary>
	void ClearAllSummonObjects()
	{
		foreach (var item in _summonObjs)
		{
			Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(item.Key);
		}
		_summonObjs.Clear();
	}

	/// <summary>
	/// 保证玩家阵营被召唤出的单位能被清除，在离开关卡或是死亡时释放
	/// </summary>
	void ClearAllPlayerSummonAgents()
	{
		// Iterates over a copy because parked units are removed from _playerSummonAgents inside
		// the loop. Parked units follow the same NoRecycleOnDead rule as
		// OnSummonAgentReachLifeLimit.
		foreach (var item in new List<KeyValuePair<GameObject, AIController>>(_playerSummonAgents))
		{
			AIController ai = item.Value;
			MobAgent ag = ai.CurrentAgent as MobAgent;
			if (ag.MonsterProp.NoRecycleOnDead)
			{
				_playerSummonAgents.Remove(ag.gameObject);
				ag.OnRecycle();
				_tempKeepQueue.Add(ai);
			}
			else
			{
				_recycleQueue.Add(ai);
			}
		}
	}
	#endregion

	#region Handle Attack Message
	/// <summary>
	/// 传入 sourceAgent 是为了避免AI攻击obj时是否是为了攻击自己
	/// </summary>
	public EAttackResult HandleAttackMessage(BaseAgent sourceAgent, GameObject targetObj, 
		bool attackToRight, float damage, float strength, bool specifyDistance, float hitMoveDistance,
		EAttackType atkType, float bladeSoulPoint,
		int hitFxId, string hitSpriteFxName, 
		bool canBeDefence,
		bool canBeBlock = true, Vector2? hitPos = null, int shieldDamage = 0)
	{
		// A whole, non-multi-part agent and a registered body part are both tried. If the object
		// were both, the part's result would overwrite the agent's. Returns Miss when neither
		// matches, and the attacker is told the result of each hit.
		BaseAgent ag = GetAgentWithGameObject(targetObj);
		EAttackResult atkRes = EAttackResult.Miss;
		if (ag != null && !ag.IsMultiPartMode)
		{
			atkRes = ag.BeAttack(sourceAgent, attackToRight, damage, strength, specifyDistance, hitMoveDistance,
				atkType, bladeSoulPoint, hitFxId, hitSpriteFxName, canBeDefence, canBeBlock, hitPos, true, shieldDamage);
			sourceAgent.HandleAttackResult(ag, atkRes);
		}
		// A part hit reports the result against the part's ParentAgent.
		AgentBodyPart part = GetAgentPartByGameObject(targetObj);
		if (part)
		{
			atkRes = part.TakeAttack(sourceAgent, attackToRight, damage, strength, specifyDistance, hitMoveDistance,
				atkType, bladeSoulPoint, hitFxId, hitSpriteFxName, hitPos, true, shieldDamage);
			sourceAgent.HandleAttackResult(part.ParentAgent, atkRes);
		}

		// 战斗记录
		if (IsPlayerAgent(sourceAgent) && atkRes == EAttackResult.Hit)
		{
			// 判定一击致胜
			if (atkType == EAttackType.NiceDodgeAtk)
			{
				BattleStyleReward.BattleStyleEvent(BattleStyleRewardAssistor.EEvent.PerfectEvadeStrike);
				// Each flag limits the platform stat to one increment per frame, however many
				// targets one swing hits. Style-reward events still fire for every hit.
				if (!_currFrameEvadeStriked)
				{
					Singleton<PlatformManager>.Instance.IncreaseStat(EStat.NumEvadeStrikes);
					IncreaseBattleRecord(EBattleRecord.EvadeStrike);
					_currFrameEvadeStriked = true;
				}
			}
			else if (atkType == EAttackType.SlaughterAtk)
			{
				BattleStyleReward.BattleStyleEvent(BattleStyleRewardAssistor.EEvent.SlaughterAtk);
				if (!_currFrameSlaughtered)
				{
					Singleton<PlatformManager>.Instance.IncreaseStat(EStat.NumSlaughterAttacks);
					_currFrameSlaughtered = true;
				}
			}
			else if (atkType == EAttackType.FatalAtk)
			{
				BattleStyleReward.BattleStyleEvent(BattleStyleRewardAssistor.EEvent.FatalAttack);
				if (!_currFrameFatalAttacked)
				{
					Singleton<PlatformManager>.Instance.IncreaseStat(EStat.NumFatalAttacks);
					_currFrameFatalAttacked = true;
				}
			}
			else if (atkType == EAttackType.BlockAtk)
			{
				BattleStyleReward.BattleStyleEvent(BattleStyleRewardAssistor.EEvent.BlockStrike);
			}
		}
		else if (IsPlayerAgent(ag) && atkRes == EAttackResult.Hit)
		{
			// Hits landing on the player feed the BeAttacked style event. Hits between non-player
			// agents record nothing.
			BattleStyleReward.BattleStyleEvent(BattleStyleRewardAssistor.EEvent.BeAttacked);
		}
		return atkRes;

	}
	/// <summary>
	/// Set when a stat is counted and cleared at the start of each DoLateUpdate.
	/// </summary>
	bool _currFrameEvadeStriked;
	bool _currFrameSlaughtered;
	bool _currFrameFatalAttacked;
	#endregion

	#region Handle Dispel Message
	/// <summary>
	/// 传入 sourceAgent 是为了避免AI攻击obj时是否是为了攻击自己
	/// </summary>
	public bool HandleDispelMessage(BaseAgent sourceAgent, GameObject targetObj)
	{
		// monsterConfigId stays -1 when the target is not a MobAgent. A successful dispel by the
		// player agent is added to the save's dispel record.
		AIController ai;
		int monsterConfigId = -1;
		if (_enemies.TryGetValue(targetObj, out ai))
		{
			MobAgent mobAgent = ai.CurrentAgent as MobAgent;
			if (mobAgent)
			{
				monsterConfigId = mobAgent.MonsterProp.ConfigData.Id;
			}
			// If the enemy does not yield to the dispel, the body-part lookup below is still
			// tried.
			if (ai.CurrentAgent.BeDispel(sourceAgent))
			{
				if (sourceAgent == PlayerCtrl.CurrentAgent)
				{
					Singleton<SaveDataManager>.Instance.CurrProtagData.AddDispelRecord(monsterConfigId, 1);
				}
				
				return true;
			}

		}
		AgentBodyPart bodyPart;
		if (_agentBodyParts.TryGetValue(targetObj, out bodyPart))
		{
			MobAgent mobAgent = bodyPart.ParentAgent as MobAgent;
			if (mobAgent)
			{
				monsterConfigId = mobAgent.MonsterProp.ConfigData.Id;
			}
			if (bodyPart.BeDispel(sourceAgent))
			{
				if (sourceAgent == PlayerCtrl.CurrentAgent)
				{
					Singleton<SaveDataManager>.Instance.CurrProtagData.AddDispelRecord(monsterConfigId, 1);
				}
				return true;
			}
		}
		return false;
	}
	#endregion

	#region Listoners

	Action<bool> _onBattleStateChange;
	Action<int> _onFinishSummon;
	public void AddBattleStateListoner(Action<bool> listoner) { _onBattleStateChange -= listoner; _onBattleStateChange += listoner; }
	public void RemoveBattleStateListoner(Action<bool> listoner) { _onBattleStateChange -= listoner; }

	public void AddFinishSummonListoner(Action<int> listoner) { _onFinishSummon -= listoner; _onFinishSummon += listoner; }
	public void RemoveFinishSummonListoner(Action<int> listoner) { _onFinishSummon -= listoner; }
	/// <summary>
	/// Drops every summon-finish listener at once.
	/// </summary>
	public void ClearFinishSummonListoner() { _onFinishSummon = null; }

	#endregion

	#region Others
	/// <summary>
	/// Full teardown, including player summons and the player agent itself. The cooldown is zeroed
	/// so IsBattleCooled is true afterwards.
	/// </summary>
	public void ClearAll()
	{
		_battleCooldown = 0;
		ForceClearAllEnemies();
		ClearAllBullets();
		ClearAllSoulPoints();
		ClearAllSpawnFX();
		ClearAllSummonObjects();
		ClearAllPlayerSummonAgents();
		RecyclePlayerAgent();
	}
	/// <summary>
	/// 用于demo，更新清除所有对象的数据，避免数据被游戏结束前不正常状态下保留
	/// </summary>
	public void ClearForDemoEnd()
	{
		// Like ClearAll, but keeps the player agent, its summons and the cooldown.
		ForceClearAllEnemies();
		ClearAllBullets();
		ClearAllSoulPoints();
		ClearAllSpawnFX();
		ClearAllSummonObjects();
	}


	/// <summary>
	/// Entering the game scene spawns the player only when no valid agent exists. Any other phase
	/// tears everything down.
	/// </summary>
	public void OnGamePhaseChange(EGamePhase gamePhase)
	{
		if (gamePhase == EGamePhase.GameScene)
		{
			if (!IsPlayerAgentValid)
			{
				SpawnPlayerAgent();
			}
		}
		else
		{
			ClearAll();
		}
	}

	/// <summary>
	/// On ready, the agent is activated before the entry position is taken. Potions are refilled
	/// before teleporting, and summons are moved onto the same point. On not-ready, the level's
	/// objects are cleared but the player and its summons are kept.
	/// </summary>
	public void OnStageReady(bool ready)
	{
		if (ready)
		{
			PlayerCtrl.CurrentAgent.gameObject.SetActive(true);

			Vector2 spawnPos = Singleton<StageManager>.Instance.GetValidEnterPosition();
			RefreshRevivePotion();
			TeleportPlayerAgentTo(spawnPos);
			foreach (var item in _playerSummonAgents)
			{
				item.Value.CurrentAgent.TeleportToPosition(spawnPos, true);
			}
			// Commands and stand-on-stage state are reset after teleporting, so nothing carried
			// over from the previous stage acts at the new position.
			PlayerCtrl.CurrentAgent.ResetAllCommands();

			PlayerCtrl.CurrentAgent.ClearStandOnStageState();

			// A new stage starts cooled down and with no spawn-group restriction.
			_battleCooldown = 0;
			SpawnTriggerGroup = -1;
		}
		else
		{
			if (IsPlayerAgentValid)
				PlayerCtrl.CurrentAgent.ClearFeetShadowFadeAreas();
			ForceClearAllEnemies();
			ClearAllBullets();
			ClearAllSoulPoints();
			ClearAllSpawnFX();
			ClearAllSummonObjects();
		}
	}

	/// <summary>
	/// 根据神殿生成清泉水储蓄量
	/// </summary>
	void RefreshRevivePotion()
	{
		// Refills only when the transfer revive mark is set, and a broken shrine uses
		// PotionSupplyCountBroken instead. The count only rises to the target, never falls.
		// Example: a target of 3 with 5 potions leaves 5.
		int potionToRecover = XUtil.GetGGC().PotionSupplyCount;
		if (Singleton<StageManager>.Instance.TransferReviveMark)
		{
			if (Singleton<StageManager>.Instance.CurrStage != null && Singleton<StageManager>.Instance.CurrStage.Shrine != null && Singleton<StageManager>.Instance.CurrStage.Shrine.IsBrokenShrine)
			{
				potionToRecover = XUtil.GetGGC().PotionSupplyCountBroken;
			}
			if (Singleton<SaveDataManager>.Instance.CurrProtagData.PotionCount < potionToRecover)
			{
				Singleton<SaveDataManager>.Instance.CurrProtagData.SetPotionCount(potionToRecover);
			}
		}
		// The mark is cleared on every call, so a refill happens at most once per marked transfer.
		Singleton<StageManager>.Instance.ClearTransferMark();
	}


	/// <summary>
	/// Pausing stops updates, and unpausing resumes them.
	/// </summary>
	public void OnGamePause(bool pause)
	{
		IsUpdating = !pause;
	}
	#endregion

	#region Global BlackBoard Updating
	/// <summary>
	/// The blackboard exposes the player's position under the key "position" to decision-tree
	/// readers.
	/// </summary>
	void InitGlobalBlackBoard()
	{
		GlobalDTBB = new DTBlackBoard();
		GlobalDTBB.AddParam<Vector2>("position", Vector2.zero);
	}
	/// <summary>
	/// Updated before enemy AI in DoUpdate, so AI reads this frame's player feet position. Without
	/// an agent the last value stays.
	/// </summary>
	void UpdateGlobalBlackBoard()
	{
		if (PlayerCtrl.CurrentAgent)
		{
			GlobalDTBB.SetParam<Vector2>("position", PlayerCtrl.CurrentAgent.FeetPos);
		}
	}
	#endregion

	#region special event
	void PlayEncounterEnemyHint()
	{
		if (IsInBattle && !_hasPlayedEncounterHint)
		{
			Singleton<AudioManager>.Instance.PlayUISound(EUISound.EncounterEnemey);
			// The hint effect sits one unit above the player's head and 2 units toward the camera
			// along -z.
			Vector3 fxPos = (Vector3)PlayerCtrl.CurrentAgent.HeadPos + Vector3.up + Vector3.back * 2f;
			Singleton<FXManager>.Instance.PlayFx(Singleton<ManagerRoot>.Instance.GlobalCfg.EncounterEnemyFXId, fxPos, null, null,
				"encounter enemy", Singleton<ManagerRoot>.Instance.GlobalCfg.EncounterEnemyFXId.ToString());
			_hasPlayedEncounterHint = true;
		}
	}
	#endregion

	#region Update & Recycle
	/// <summary>
	/// Spawn timers advance only while the player agent is in battle stance.
	/// </summary>
	void UpdateEnemySpawn()
	{
		if (IsPlayerAgentInBattleStance)
			_spawnBatchAssist.Update(Time.deltaTime);
	}
	/// <summary>
	/// Dead units are skipped but stay registered until recycled.
	/// </summary>
	void UpdateEnemies()
	{
		foreach (var item in _enemies)
		{
			AIController ai = item.Value;
			if(!ai.CurrentAgent.IsDead) ai.Update();
		}
	}
	void UpdatePlayerSummonAI()
	{
		foreach (var item in _playerSummonAgents)
		{
			AIController ai = item.Value;
			if (!ai.CurrentAgent.IsDead)
				ai.Update();
		}
		
	}
	/// <summary>
	/// Controllers are unregistered, recycled and destroyed. Bullets both waiting for recycle and
	/// out of recycle time are untracked and pooled. Finished soul points and expired summon
	/// objects are pooled after their finish fx. Each group collects into a scratch set first, so
	/// no registry is modified during its own enumeration.
	/// </summary>
	void DoRecycle()
	{
		foreach (var item in _recycleQueue)
		{
			BaseController ctrl = item;
			BaseAgent ag = ctrl.CurrentAgent;
			if (ag)
			{
				// A controller may come from either registry, so it is removed from both. Destroy
				// runs even when the agent is already gone.
				_enemies.Remove(ag.gameObject);
				_playerSummonAgents.Remove(ag.gameObject);
				ag.OnRecycle();
				Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(ag.gameObject);
			}
			ctrl.Destroy();
		}
		_recycleQueue.Clear();
		#region Bullet
		foreach (var item in _bullets)
		{
			if (item.Value.IsWaitingForRecycle)
			{
				if (item.Value.IsOutOfRecycleTime)
				{
					_waitingForRecycleBullets.Add(item.Value);
				}
			}
		}
		foreach (var item in _waitingForRecycleBullets)
		{
			_bullets.Remove(item.gameObject);
			if (item.IsOutOfRecycleTime)
			{
				_recycledBullets.Add(item);
				item.OnRecycle();
				Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(item.gameObject);
			}
		}
		// Bullets that were recycled are removed from the waiting set.
		_waitingForRecycleBullets.ExceptWith(_recycledBullets);
		_recycledBullets.Clear();
		#endregion

		#region SoulPoint
		foreach (var item in _soulPoints)
		{
			if (item.IsWaitingForRecycle)
			{
				_obsSoulPoints.Add(item);
			}
		}
		foreach (var item in _obsSoulPoints)
		{
			_soulPoints.Remove(item);
			item.OnRecycle();
			Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(item.gameObject);
		}
		_obsSoulPoints.Clear();
		#endregion

		#region Summon Object
		foreach (var item in _summonObjs)
		{
			if (item.Value.IsOutOfLife)
			{
				item.Value.PlayFinishFx();
				_deadSummonObjs.Add(item.Value);
			}
		}
		foreach (var sumObj in _deadSummonObjs)
		{
			_summonObjs.Remove(sumObj.gameObject);
			Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(sumObj.gameObject);
		}
		_deadSummonObjs.Clear();
		#endregion
	}
	#endregion

	#region Battle State DTBlackboard
	/// <summary>
	/// Dead units and units flagged IgnoreByBattleManager do not keep the battle going.
	/// </summary>
	public bool IsAnyEnemyAlive()
	{
		foreach (var item in _enemies)
		{
			BaseAgent ag = item.Value.CurrentAgent;
			if(!ag.IsDead && !ag.IgnoreByBattleManager) return true;
		}
		return false;
	}
	void UpdateBattleState()
	{
		// The battle lasts while spawns are pending or an enemy lives. A dead player ends it only
		// once the restart delay has passed. Example: death at t=10 with delay 3 keeps IsInBattle
		// true until t>13, even with no enemies. This reads PlayerCtrl.CurrentAgent, so an agent
		// must exist.
		IsInBattle = (_spawnBatchAssist.HasMoreEnemies() || IsAnyEnemyAlive()) && !(PlayerCtrl.CurrentAgent.IsDead && HasReachedPlayerDeadDelay);
	}
	#endregion

	#region Battle Style Reward

	void ResetBattleActionFlagInCurrenFrame()
	{
		_currFrameEvadeStriked = false;
		_currFrameSlaughtered = false;
		_currFrameFatalAttacked = false;
	}
	#endregion

	#region BattleRecord
	/// <summary>
	/// Every EBattleRecord value gets a zero entry at battle start.
	/// </summary>
	void ResetRecordOnStartBattle()
	{
		foreach (int eventType in System.Enum.GetValues(typeof(EBattleRecord)))
		{
			_battleRecord[eventType] = 0;
		}
	}

	/// <summary>
	/// A missing key starts at 0 through TryGetValue. The new total is checked against achievement
	/// thresholds on every increase.
	/// </summary>
	public void IncreaseBattleRecord(EBattleRecord recordType, int amount = 1)
	{
		int typeVal = (int)recordType;
		int oriAmount = 0;
		_battleRecord.TryGetValue(typeVal, out oriAmount);
		int newAmount = oriAmount + amount;
		_battleRecord[typeVal] = newAmount;

		CheckBattleRecordAchievement(recordType, newAmount);
	}

	/// <summary>
	/// Thresholds: 5 dying evades, 3 dying blocks, or 3 blocked bullets within one battle. Other
	/// record types set nothing.
	/// </summary>
	void CheckBattleRecordAchievement(EBattleRecord recordType, int amount)
	{
		switch (recordType)
		{
			case EBattleRecord.DyingEvade:
				if (amount >= 5)
					Singleton<PlatformManager>.Instance.SetAchievement(EAchievement.EvadeDuringDying);
				break;
			case EBattleRecord.DyingBlock:
				if (amount >= 3)
					Singleton<PlatformManager>.Instance.SetAchievement(EAchievement.BlockDuringDying);
				break;
			case EBattleRecord.BlockBullet:
				if (amount >= 3)
					Singleton<PlatformManager>.Instance.SetAchievement(EAchievement.BlockBulletMultipleTimes);
				break;
			default:
				break;
		}
	}
	#endregion

}
