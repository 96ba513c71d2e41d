/*
 * Shows or hides characters in one step. The player is toggled through its MeshRenderer, or its
 * SpriteRenderer when there is no MeshRenderer. Each named NPC or follower has its whole
 * GameObject activated or deactivated.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// GE插入表现：指定角色（多个不同种类NPC）出现或消失
/// </summary>
public class GE_ShowOrHideCharacter : GameEvent
{
    public List<String> NPCNames = new List<string>();
    public bool IncludeProtagnist;
    public bool OperateFollower;
    public bool ShowUp;
    public override void Active()
    {
        base.Active();

        if (IncludeProtagnist)
        {
            var playerObj = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;
            // Only the player's renderer is toggled, so its GameObject stays active.
            var playerMesh = playerObj.GetComponent<UnityEngine.MeshRenderer>();
            if (playerMesh)
            {
                playerMesh.enabled = ShowUp;
            }
            else
            {
                var playerSpri = playerObj.GetComponent<UnityEngine.SpriteRenderer>();
                playerSpri.enabled = ShowUp;
            }
        }

        foreach (var item in NPCNames)
        {

            var npcObject = Singleton<StageManager>.Instance.GetNPCGameObject(item, OperateFollower ? "Follower" : "NPC");
            if (npcObject)
            {
                // Deactivating an NPC also ends a running GE_DriveCharacter on it, since that
                // event checks activeSelf.
                npcObject.SetActive(ShowUp);
            }
            else
            {
                UnityEngine.Debug.LogError("ShowHideNPC ERROR: npc not found!: " + item);
            }
        }
        OnFinish();
    }

    public void AddNPC()
    {
        NPCNames.Add(string.Empty);
    }

    public void RemoveNPC(int index)
    {
        if (index < 0 || index >= NPCNames.Count) return;
        NPCNames.RemoveAt(index);
    }
}
