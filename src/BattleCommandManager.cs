/*
 * Gathers button states for each input command and checks them against named battle commands.
 * CacheButtonCmd fills the cache, keyed by command value, and keeps only the latest state for each
 * command. Update then compares every battle command's requests with the cache and empties it. The
 * owner and the cached states are held through XWeakRef wrappers, and Clear resets all three.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleCommandManager
{
    public BattleCommandManager()
    {
        ButtonCmdCache = new Dictionary<int, XWeakRef<InputCommandState>>();
        BattleCmdList = new Dictionary<string,BattleCommand>();
    }
    public Dictionary<string,BattleCommand> BattleCmdList { get; private set; }
    public Dictionary<int, XWeakRef<InputCommandState>> ButtonCmdCache { get; private set; }
    public XWeakRef<BaseAgent> OwnerAgent { get; private set; }
    public void SetupOwner(BaseAgent owner)
    {
        OwnerAgent = new XWeakRef<BaseAgent>(owner);
    }
    public void Clear()
    {
        OwnerAgent.SetNewTarget(null);
        ButtonCmdCache.Clear();
        BattleCmdList.Clear();
    }
    public void Update()
    {
        // The pass runs only when an owner is held and at least one state was cached; otherwise
        // cached states wait for a later call.
        if(OwnerAgent && ButtonCmdCache.Count > 0)
        {
            //background check all battlecommand whether pass the test
            var batCmdEnum = BattleCmdList.GetEnumerator();
            while(batCmdEnum.MoveNext())
            {
                BattleCommand batCmd = batCmdEnum.Current.Value;
                bool fulFill = true;
                var btnReqEnum = batCmd.RequestButtonCombine.GetEnumerator();
                while(btnReqEnum.MoveNext())
                {
                    ButtonRequest btnReq = btnReqEnum.Current.Value;
                    XWeakRef<InputCommandState> buttonWr;
                    // A request whose command has no cached state is skipped and leaves fulFill
                    // unchanged. For example, a command needing keys 3 and 5 with only 3 cached is
                    // judged on key 3 alone.
                    if(ButtonCmdCache.TryGetValue(btnReqEnum.Current.Key,out buttonWr))
                    {
                        var btnState = buttonWr.Target;
                        // Both the state and the hold time must match. For example, a required
                        // hold of 0.5 against a held 0.4 sets fulFill to false for good.
                        fulFill &= (btnState.InputState == btnReq.ButtonState && btnState.HoldTime>=btnReq.HoldTime);
                    }
                }
            }
            // Each cached state counts for one pass only, so CacheButtonCmd must refill the cache
            // before the next check.
            ButtonCmdCache.Clear();
        }
    }
    public void AddBattleCommand(string cmdName,BattleCommand batCmd)
    {
        BattleCommand btnCmd;
        // A name that is already registered keeps its original command, and batCmd is dropped.
        if(!BattleCmdList.TryGetValue(cmdName,out btnCmd))
        {
            BattleCmdList.Add(cmdName, batCmd);
        }
    }
    public void RemoveBattlCommand(string cmdName)
    {
        BattleCmdList.Remove(cmdName);
    }
    public void CacheButtonCmd(InputCommandState inCmdState)
    {
        int cmdValue = (int)inCmdState.InputCommand;
        XWeakRef<InputCommandState> inCmdWeakRef;
        // A second state for the same command replaces the first, so only the latest state is
        // tested.
        if (ButtonCmdCache.TryGetValue(cmdValue,out inCmdWeakRef))
        {
            ButtonCmdCache[cmdValue] = new XWeakRef<InputCommandState>(inCmdState);
        }
        else
        {
            ButtonCmdCache.Add(cmdValue, new XWeakRef<InputCommandState>(inCmdState));
        }
    }
}
