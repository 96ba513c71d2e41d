/*
 * A scene trigger that owns a tree of event chains loaded from JsonString and starts it on
 * entering the trigger, on interacting, after a battle or on entering the stage. Starting goes
 * through the UIManager with the holder itself. InitInteraction stores the finish callback and
 * resets the root chain. Active then waits out disarming and the kill-boss hint in a coroutine
 * before activating the root chain. From then on Update drives whichever chain is current, chains
 * swap themselves in through SetCurrentChain, and OnFinished restores the HUD, camera and audio
 * state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider2D))]
public class GameEventHolder : MonoBehaviour, IInteractive 
{
	public enum ETriggerType
	{
		EnterTrigger,
		Interact,
		AfterBattle,
		EnterStage,
	}

	public ETriggerType TriggerBy;
	public Vector2 InteractionHintOffset;
	/// <summary>
	/// When set, the player is disarmed and the start waits until the player leaves battle stance.
	/// </summary>
	public bool DisarmFirst;
	/// <summary>
	/// How long the player's animation is stopped at the start; zero or less skips it.
	/// </summary>
	public float StopPlayerInTime;
	/// <summary>
	/// Localization id for the interaction hint text.
	/// </summary>
	public int HintDescriptionLId = 2206;
	/// <summary>
	/// Written into UIManager.CurrentShopId when the chain starts.
	/// </summary>
	public int ShopId = -1;
	public bool HideHUDDuringActivating = true;

	BoxCollider2D _mCollider;
	public GameEventChain RootGameEventChain { get; set; }
	/// <summary>
	/// Serialized form of the chain tree; an empty string yields a blank chain.
	/// </summary>
	public string JsonString = string.Empty;
	/// <summary>
	/// The chain currently driven by Update and given input; null while idle.
	/// </summary>
	GameEventChain _currChain;
	/// <summary>
	/// Callback supplied by InitInteraction and run when the run ends.
	/// </summary>
	System.Action _onFinish;

	//------------for IInteractive

	public Vector3 InteractHintPosition
	{
		get{return CenterPosition + (Vector3)InteractionHintOffset;}
	}

	public string HintDescription
	{
		get{return Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(HintDescriptionLId);}
	}

	//--------end of IInteractive

	BoxCollider2D _collider
	{
		// Caches the collider on first use and forces it to be a trigger, so the player passes
		// through and fires OnTriggerEnter2D instead of colliding.
		get
		{
			if(!_mCollider)
			{
				_mCollider = GetComponent<BoxCollider2D>();
				_mCollider.isTrigger = true;
			}
			return _mCollider;
		}
	}

	public Vector3 CenterPosition
	{
		get
		{
			return transform.position + (Vector3)_collider.offset;
		}
	}

	public bool HidingHUD
	{
		get;
		private set;
	}

	void Awake()
	{
		// Moves the object onto the globally configured trigger layer.
		gameObject.layer = XUtil.GetGGC().TriggerLayerId;

		// The chain tree must exist before Preload, so loading from JSON comes first.
		RefreshDataFromJson();

		RootGameEventChain.Preload();
	}

	void OnEnable()
	{
		// Subscribed only while enabled and only for AfterBattle holders; OnDisable undoes it.
		if(TriggerBy == ETriggerType.AfterBattle && Singleton<BattleManager2D>.Instance != null)
		{
			Singleton<BattleManager2D>.Instance.AddBattleStateListoner(OnBattleStateChanged);
		}
	}
	
	void OnDisable()
	{
		if(TriggerBy == ETriggerType.AfterBattle && Singleton<BattleManager2D>.Instance != null)
		{
			Singleton<BattleManager2D>.Instance.RemoveBattleStateListoner(OnBattleStateChanged);
		}
	}

	void Update()
	{
		if(_currChain)
		{
			_currChain.Update(Time.deltaTime);
		}
	}

	public void OnEnterStage(bool enter)
	{
		if(enter && TriggerBy == ETriggerType.EnterStage && CouldActive())
		{
			StreightActive();
		}
	}

	void OnTriggerEnter2D(Collider2D collision)
	{	
		// Only the player agent starts anything, and only while CouldActive holds.
		if(Singleton<BattleManager2D>.Instance.IsPlayerAgentGameObject(collision.gameObject) && CouldActive())
		{
			switch(TriggerBy)
			{
			case ETriggerType.EnterTrigger:
				StreightActive();
				break;
			case ETriggerType.Interact:
				RegistInteraction();
				break;
			// AfterBattle holders start from OnBattleStateChanged instead.
			case ETriggerType.AfterBattle:
				break;
			}
		}
	}

	void OnTriggerStay2D(Collider2D collision)
	{
	}

	void OnTriggerExit2D(Collider2D collision)
	{
		// Leaving the trigger withdraws the interaction hint.
		if(TriggerBy == ETriggerType.Interact)
		{
			UnregistInteraction();
		}
	}

	public bool CouldActive()
	{
		// Requires that some chain reachable from the root has passing conditions and at least one
		// event, and that the player agent is alive.
		return IsChainOrAnyBranchValid(RootGameEventChain) && !Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.IsDead;
	}

	/// <summary>
	/// Depth-first: a chain whose conditions fail rules out its whole subtree, and a passing chain
	/// with events is enough. A passing chain with no events counts only if some branch qualifies.
	/// Example: a passing, empty root with branches [failing, passing with events] returns true.
	/// </summary>
	bool IsChainOrAnyBranchValid(GameEventChain chain)
	{
		if(chain.CheckCondition())
		{
			if(chain.GameEvents.Count > 0)
			{
				return true;
			}
			else if(chain.BranchChains.Count > 0)
			{
				foreach(GameEventChain branch in chain.BranchChains)
				{
					if(IsChainOrAnyBranchValid(branch))
					{
						return true;
					}
				}
				return false;
			}
			else
			{
				return false;
			}
		}
		return false;
	}

	public int GetHintDescriptionLId()
	{
		return HintDescriptionLId;
	}

	public void OnBattleStateChanged(bool inBattle)
	{
		// Starts when the state flips to not in battle.
		if(!inBattle && TriggerBy == ETriggerType.AfterBattle && CouldActive())
		{
			StreightActive();
		}
	}

	public void RegistInteraction()
	{
		Singleton<UIManager>.Instance.RegistInteractionHUD(this);
	}

	public void UnregistInteraction()
	{
		Singleton<UIManager>.Instance.UnRegistInteractionHUD(this);
	}

	public void StreightActive()
	{
		if(Singleton<UIManager>.Instance != null)
		{
			Singleton<UIManager>.Instance.StreightActiveInteraction(this);
		}
	}

	public void InitInteraction(System.Action onFinish)
	{
		_onFinish = onFinish;
		// Resets the root chain so that a repeated run starts from its first event.
		RootGameEventChain.InitChain(this);
	}

	public void Active()
	{
		// Starting during battle, or once the conditions no longer hold, finishes at once, so the
		// finish callback still runs.
		if(!Singleton<BattleManager2D>.Instance.IsInBattle && CouldActive())
		{
			StartCoroutine(DoActive());
		}
		else
		{
			OnFinished();
		}
	}

	IEnumerator DoActive()
	{
		if(StopPlayerInTime > 0)
		{
			Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.StopAnimationByEvent(StopPlayerInTime);
		}
		if(DisarmFirst)
		{
			Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.RemoveForcilbyMove();
			Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.Disarm();
			// Waits frame by frame until the player agent leaves battle stance.
			while(Singleton<BattleManager2D>.Instance.IsPlayerAgentInBattleStance)
			{
				yield return null;
			}
		}
		// Also waits while the kill-boss hint is showing or marked visible.
		while(Singleton<UIManager>.Instance.IsShowingUI(EMenuType.KillBossHint)
			|| Singleton<UIManager>.Instance.GetUIVisibleMark(EMenuType.KillBossHint))
		{
			yield return null;
		}
		HidingHUD = HideHUDDuringActivating;
		Singleton<UIManager>.Instance.CurrentShopId = ShopId;
		// The root chain registers itself as current here, so Update starts driving it from the
		// next frame.
		RootGameEventChain.Active();
	}
	
	public void OnFinished()
	{
		// Reached from chain completion, from a failed start, and from a branch that cannot be
		// taken.
		HidingHUD = false;
		if(_onFinish != null)
		{
			_onFinish();
			// The current chain is cleared only when a finish callback was supplied.
			SetCurrentChain(null);
		}
		// Camera zoom and forced focus are kept while the boss hint is showing.
		if(Singleton<ManagerRoot>.Instance.CameraCtrl
			&& !Singleton<UIManager>.Instance.IsShowingUI(EMenuType.BossComeOutHint))
		{
			Singleton<ManagerRoot>.Instance.CameraCtrl.Target.StopZoom();
			Singleton<ManagerRoot>.Instance.CameraCtrl.Target.StopForceFocus();
		}
		// Fades out dialog audio and hides the film cover, undoing what events may have left on.
		Singleton<AudioManager>.Instance.FadeOutDialogAudio(0.0625f);
		Singleton<UIManager>.Instance.HideUI(EMenuType.FilmCoverWindow);
	}

	public void ForceFinish()
	{
	}

	/// <summary>
	/// Called by chains as they become active; null stops updates and input routing.
	/// </summary>
	public void SetCurrentChain(GameEventChain chain)
	{
		_currChain = chain;
	}

	public void HandleInputCommand(InputCommandState inCmdState)
	{
		if(_currChain)
		{
			_currChain.HandleInputCommand(inCmdState);
		}
	}

	#region editor

	public void RefreshDataFromJson()
	{
		// An empty string yields a fresh empty chain without parsing.
		RootGameEventChain = JsonString.Length == 0 ? new GameEventChain() : JsonDataItem.FromJsonString<GameEventChain>(JsonString);
	}

	public void RefreshDataFromJson_Editor()
	{
		RootGameEventChain = JsonString.Length == 0 ? new GameEventChain() : JsonDataItem.FromJsonString<GameEventChain>(JsonString);
	}

	public void RefreshJsonFromData()
	{
		// Writes the current tree back into JsonString and logs the result.
		JsonString = JsonDataItem.ToJsonString(RootGameEventChain);
		Debug.Log(JsonString);
	}

	public void AddNewEvent_Editor(GameEventChain chain, EGameEventType eventType)
	{
		// The factory builds the event from the chosen type, and it is appended at the end of the
		// chain.
		GameEvent ge = GameEvent.Factory(eventType);
		chain.GameEvents.Add(ge);
	}

	public void RemoveEvent_Editor(GameEventChain chain, GameEvent ev)
	{
		chain.GameEvents.Remove(ev);
	}

	public void AddBranchChain_Editor(GameEventChain chain)
	{
		chain.BranchChains.Add(new GameEventChain());
	}

	public void RemoveBranchChain_Editor(GameEventChain fromChain, GameEventChain branchChain)
	{
		fromChain.BranchChains.Remove(branchChain);
	}

	#endregion editor
}
