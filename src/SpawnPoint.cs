/*
 * Marks a monster spawn position and builds its SpawnInfo lazily, once monster configs exist. When
 * Worlds exceeds 1 and EvolutionID is configured, that id replaces MonsterID. A HardOnly point
 * yields info only above Difficulty 1. Once enabled with info, non-boss points register with the
 * stage manager, and effects and bullets are prepared for the monster's shield skill and each
 * listed skill.
 */
using System;
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public bool IsBoss;
    public int EvolutionID;
    public bool HardOnly = false;
    private SpawnInfo _spawnInfo;
    private bool _inited = false;
    public int MonsterID = 1000;

    public SpawnInfo SpawnInformation
    {
        get
        {
            // _inited makes a null result final. If configs aren't loaded yet, a later access
            // retries.
            if(_spawnInfo == null && ConfigManager.MonsterConfigs && !_inited)
            {
                int monsterID = MonsterID;
                if(Singleton<SaveDataManager>.Instance.CurrProtagData.Worlds > 1 && ConfigManager.MonsterConfigs.ConfigDict.Contains(EvolutionID))
                    monsterID = EvolutionID;

                if (ConfigManager.MonsterConfigs.ConfigDict.Contains(monsterID))
                {
                    if(!HardOnly || Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty > 1)
                        _spawnInfo = new SpawnInfo(monsterID, IsBoss, transform.position);
                }
                _inited = true;
            }

            return _spawnInfo;
        }
    }

    private void OnEnable()
    {
        if(SpawnInformation != null)
        {
            var cfg = ConfigManager.MonsterConfigs.ConfigDict[SpawnInformation.MonsterId];
            if(!IsBoss)
                Singleton<StageManager>.Instance.RegistSpawnInfo(SpawnInformation);
            
            XUtil.PrepareFxsAndBulletsForSkill(cfg.Shield_SkillId);
            foreach(var skillId in cfg.SkillIds)
            {
                XUtil.PrepareFxsAndBulletsForSkill(skillId);
            }
        }
    }
}
