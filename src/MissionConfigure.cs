/*
 * Serializable mission record: mission id, destination page id and image, and an IsMainQuest int.
 */
using System;
using UnityEngine;


[Serializable]
public class MissionConfigure : Configure
{
    public int MissionId;
    public int DestPageId;
    public string DestImage = string.Empty;
    public int IsMainQuest;
}
