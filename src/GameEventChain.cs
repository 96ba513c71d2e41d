/*
 * Runs a sequence of game events for a GameEventHolder, then hands control to a branch chain,
 * forming a tree that is stored as JSON data. InitChain resets the cursor and binds every event.
 * Active then registers this chain as the holder's current one, so the holder's Update drives it
 * each frame. Each Update activates events in order and moves past those that allow passing,
 * stopping at the first that blocks. An event can request a jump to a given branch; otherwise the
 * first branch whose conditions hold takes over once all events are finished, and if none does,
 * the holder is told the run is over.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameEventChain : JsonDataItem 
{
	/// <summary>
	/// Groups are ORed: an empty list or any passing group lets the chain run.
	/// </summary>
	public List<GameEventConditionGroup> ConditionGroups = new List<GameEventConditionGroup>();

	//Events
	public List<GameEvent> GameEvents = new List<GameEvent>();
	/// <summary>
	/// Tried in list order, so earlier branches take precedence when several conditions hold.
	/// </summary>
	public List<GameEventChain> BranchChains = new List<GameEventChain>();

	public bool IsCollapseInEditor = false;

	/// <summary>
	/// Cursor into GameEvents: every event before it has been activated and allowed passing.
	/// </summary>
	int _currEventIndex = 0;

	private GameEventHolder _holder;
	/// <summary>
	/// Per-frame callbacks registered by events, invoked before event processing in Update.
	/// </summary>
	private System.Action<float> _updateChannel;
	/// <summary>
	/// Branch index requested by JumpToBranch; null means no jump, and any value stops event
	/// processing.
	/// </summary>
	private int? _indexOfBranchToJump;

	public GameEventChain()
		: base()
	{}

	/// <summary>
	/// True for an empty list. The cursor reaching the end does not end the chain: Update also
	/// waits until this reports every event finished.
	/// </summary>
	public bool AreAllEventFinished
	{
		get 
		{
			for (int e = 0; e < GameEvents.Count; ++e)
			{
				if(!GameEvents[e].IsFinished)
				{
					return false;
				}
			}
			return true;
		}

	}

	/// <summary>
	/// Preloads the whole subtree, recursing into every branch.
	/// </summary>
	public void Preload()
	{
		for (int e = 0; e < GameEvents.Count; ++e)
		{
			GameEvents[e].Preload();
		}
		for (int g = 0; g < BranchChains.Count; ++g)
		{
			BranchChains[g].Preload();
		}
	}

	public bool CheckCondition()
	{
		if (ConditionGroups.Count == 0)
		{
			return true;
		}
		for (int g = 0; g < ConditionGroups.Count; ++g)
		{
			GameEventConditionGroup group = ConditionGroups[g];
			if(group.Check())
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Must run before Active and Update. Events get their parent chain here, and resetting the
	/// cursor and jump request lets a chain be re-entered from the start.
	/// </summary>
	public void InitChain(GameEventHolder holder)
	{
		InitAllGameEvents();
		_holder = holder;
		_currEventIndex = 0;
		_indexOfBranchToJump = null;
	}

	public void Active()
	{
		_holder.SetCurrentChain(this);
	}

	public void Update(float deltaTime)
	{
		if(_updateChannel != null)
		{
			_updateChannel(deltaTime);
		}

		// Several events can be activated in one frame while each one allows passing. Example: A
		// and B pass at once and C does not, so A, B and C are all activated and the cursor rests
		// on C.
		while (_currEventIndex < GameEvents.Count && !_indexOfBranchToJump.HasValue)
		{
			GameEvent ev = GameEvents[_currEventIndex];
			if(!ev.IsActived)
			{
				ev.Active();
			}
			if(ev.CouldBePass)
			{
				_currEventIndex ++;
			}
			else
			{
				break;
			}
		}

		// A jump request takes priority over normal completion and ignores unfinished events; an
		// out-of-range index or a branch whose conditions fail ends the run.
		if(_indexOfBranchToJump.HasValue)
		{
			GameEventChain chain = null;
			if(_indexOfBranchToJump.Value >= 0 && _indexOfBranchToJump.Value < BranchChains.Count)
			{
				GameEventChain branch = BranchChains[_indexOfBranchToJump.Value];
				if(branch.CheckCondition())
				{
					chain = branch;
				}
			}
			if(chain)
			{
				//jump to branch chain
				chain.InitChain(_holder);
				// The branch replaces this chain as the holder's current chain, so this chain
				// stops being updated.
				chain.Active();
			}
			else{
				//end this chain
				_holder.OnFinished();
			}
		}
		// if all is finish, jump to next chain
		else if(AreAllEventFinished)
		{
			GameEventChain chain = null;
			// The first branch in list order whose conditions pass wins.
			for (int i = 0; i < BranchChains.Count; ++i)
			{
				GameEventChain branch = BranchChains[i];
				if(branch.CheckCondition())
				{
					chain = branch;
					break;
				}
			}
			if(chain)
			{
				//jump to branch chain
				chain.InitChain(_holder);
				chain.Active();
			}
			else
			{
				//end this chain
				_holder.OnFinished();
			}
		}
	}

	public void HandleInputCommand(InputCommandState inCmdState)
	{
		// Input goes only to the event under the cursor, which is the one currently blocking.
		if(_currEventIndex < GameEvents.Count)
		{
			GameEvent ev = GameEvents[_currEventIndex];
			ev.HandleInputCommand(inCmdState);
		}
	}

	/// <summary>
	/// Only events that are activated and not yet finished are force-finished; -1 means no target.
	/// </summary>
	public void ForceFinishEvent(int identifyCode)
	{
		if(identifyCode != -1)
		{
			foreach(GameEvent ev in GameEvents)
			{
				if(ev.IsActived && !ev.IsFinished && ev.IdentifyCode == identifyCode)
				{
					ev.ForceFinish();
				}
			}
		}
	}

	public void JumpToBranch(int branchIndex)
	{
		// The event loop checks this on every step, so a request made by an event during its
		// activation stops the loop in the same frame.
		_indexOfBranchToJump = branchIndex;
	}

	public void AddUpdateListoner(System.Action<float> listoner)
	{
		// Removing before adding keeps a listener from being registered twice.
		_updateChannel -= listoner;
		_updateChannel += listoner;
	}

	public void RemoveUpdateListoner(System.Action<float> listoner)
	{
		_updateChannel -= listoner;
	}

	#region editor

	public void MoveUpGameEvent_Editor(GameEvent eventToMove)
	{
		int index = GameEvents.IndexOf(eventToMove);
		// index > 0 also rejects the -1 that IndexOf returns for an absent event.
		if(index > 0 && index < GameEvents.Count)
		{
			int swapwith = index - 1;
			GameEvent ev = GameEvents[index];
			GameEvent swapEv = GameEvents[swapwith];
			GameEvents[swapwith] = ev;
			GameEvents[index] = swapEv;
		}
	}

	public void MoveDownGameEvent_Editor(GameEvent eventToMove)
	{
		int index = GameEvents.IndexOf(eventToMove);
		// The bound keeps the last event in place and ignores absent events.
		if(index >= 0 && index < GameEvents.Count - 1)
		{
			int swapwith = index + 1;
			GameEvent ev = GameEvents[index];
			GameEvent swapEv = GameEvents[swapwith];
			GameEvents[swapwith] = ev;
			GameEvents[index] = swapEv;
		}
	}

	public void MoveUpGameEventChain_Editor(GameEventChain chainToMove)
	{
		int index = BranchChains.IndexOf(chainToMove);
		if(index > 0 && index < BranchChains.Count)
		{
			int swapwith = index - 1;
			GameEventChain chain = BranchChains[index];
			GameEventChain swapchain = BranchChains[swapwith];
			BranchChains[swapwith] = chain;
			BranchChains[index] = swapchain;
		}
	}

	public void MoveDownEventChain_Editor(GameEventChain chainToMove)
	{
		int index = BranchChains.IndexOf(chainToMove);
		if(index >= 0 && index < BranchChains.Count - 1)
		{
			int swapwith = index + 1;
			GameEventChain chain = BranchChains[index];
			GameEventChain swapchain = BranchChains[swapwith];
			BranchChains[swapwith] = chain;
			BranchChains[index] = swapchain;
		}
	}


	#endregion editor

	/// <summary>
	/// Binds every event to this chain so it can call back into it, for example to force-finish or
	/// jump.
	/// </summary>
	private void InitAllGameEvents()
	{
		for (int ev = 0; ev < GameEvents.Count; ++ev)
		{
			GameEvents[ev].Init(this);
		}
	}
}
