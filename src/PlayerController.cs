/*
 * Player-side controller. When a pooled object comes back, it spawns that object as the player
 * agent from the current protagonist config and save data, then possesses it. Possession hooks
 * property changes to the player HUD and button input to InputCommandHandler. Depossession removes
 * both hooks and ends the agent's battle state, and Destroy depossesses.
 */
using System;
using UnityEngine;

public class PlayerController : BaseController
{
	public override ESideCode SideCode
	{
		get
		{
			return ESideCode.Player;
		}
		set
		{
		}
	}

	public override void OnObjectOrderReturn(GameObject obj, OrderInfo info = null)
	{
		BaseAgent component = obj.GetComponent<BaseAgent>();
		// An object without an agent is logged and returned to the pool instead.
		if (!component)
		{
			Debug.LogError(obj.name + " dosn't have Agent Component!");
			Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(obj);
		}
		else
		{
			ProtagRuntimeData currProtagData = Singleton<SaveDataManager>.Instance.CurrProtagData;
			ProtagonistConfigure currProtagConfig = Singleton<SaveDataManager>.Instance.CurrProtagConfig;
			component.OnSpawn(new PlayerProperties(currProtagConfig, currProtagData), Vector3.zero, Singleton<ManagerRoot>.Instance.GlobalCfg.GetLayerBySideCode(ESideCode.Player, false), 3);
			this.PossessAgent(component);
			// The object stays inactive until the stage is ready.
			obj.gameObject.SetActive(Singleton<StageManager>.Instance.IsReady);
		}
	}

	public override void PossessAgent(BaseAgent agent)
	{
		// Releasing any previous agent first removes its listeners, so they are not left on the
		// old agent or added twice.
		this.DepossessAgent();
		this.CurrentAgent = agent;
		if (this.CurrentAgent != null)
		{
			this.CurrentAgent.Properties.AddPropChangeListoner(new Action<ECharPropType, ECharPropPart, float>(Singleton<UIManager>.Instance.SetPlayerHUDValue));
			Singleton<UserInputManager>.Instance.AddButtonStateListoner(new Action<InputCommandState>(this.InputCommandHandler));
		}
	}

	public override void DepossessAgent()
	{
		if (this.CurrentAgent != null)
		{
			Singleton<UserInputManager>.Instance.RemoveButtonStateListoner(new Action<InputCommandState>(this.InputCommandHandler));
			this.CurrentAgent.Properties.RemovePropChangeListoner(new Action<ECharPropType, ECharPropPart, float>(Singleton<UIManager>.Instance.SetPlayerHUDValue));
			// The agent is told the battle state has ended before it is dropped.
			this.CurrentAgent.OnBattleStateChange(false);
		}
		this.CurrentAgent = null;
	}

	public override void ReleaseAllInput()
	{
		Singleton<UserInputManager>.Instance.ForceReleaseAllInputCommand();
		base.ReleaseAllInput();
	}

	public override void Destroy()
	{
		this.DepossessAgent();
	}

	public override void BattleStateChanged(bool isInBattle)
	{
		if (this.CurrentAgent)
		{
			this.CurrentAgent.OnBattleStateChange(isInBattle);
		}
	}
}
