/*
 * Stores one stage's saved progress as a JSON data item: cleared flag, current and fastest
 * clear-time fields, and integer reward flags.
 */
using LitJson;
using System;
using XEnum;

[Serializable]
public class StageInstance : JsonDataItem
{
    public int InstanceId;
    public bool Cleared = false;
    public int CurrentClearSecond = 0;
    public int FastestClearSecond = 0;

    public int HasFirstReward;
    public int HasClearRewardO;
    public int HasClearRewardS;
    public int HasClearRewardT;
    //is not saved, just for update stage levels
    public int Difficulty = -1;
}
