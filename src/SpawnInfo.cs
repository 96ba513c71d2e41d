using UnityEngine;

public class SpawnInfo
{
    public SpawnInfo(int monsterId, bool isBoss, Vector3 spawnPos)
    {
        MonsterId = monsterId;
        IsBoss = isBoss;
        SpawnPos = spawnPos;
    }

    public int MonsterId;
    public bool IsBoss;
    public Vector3 SpawnPos;
    /// <summary>
    /// Stays -1 unless the caller sets it after construction.
    /// </summary>
    public int SpawnTriggerId = -1;
}
