/*
 * Holds the game's global tuning values as a Unity ScriptableObject asset. These are mostly plain
 * inspector-edited fields: sound names, colours, asset bundle names, camera, difficulty, reward,
 * potion, combat, movement and physics layer settings. A few members derive values from those
 * fields. Layer masks come from layer indices. Level-based costs and experience go through
 * XUtil.CalculateGrowedValue and are rounded to multiples of 5 and 50. Hit power tiers come from
 * strength thresholds, and layers or masks are chosen per ESideCode. The stamina cost lookup
 * depends on call order: Init builds a private dictionary from the two serialized consume arrays,
 * and GetEpConsume reads it, clamping to the built key range.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


/// <summary>
/// CreateAssetMenu adds this type to the editor's Create menu. The field initializers below only
/// seed a newly created asset, because an existing asset keeps its serialized values, so changing a
/// default here does not alter assets already tuned.
/// </summary>
[CreateAssetMenu(menuName = "ScriptObject/GameGlobalConfig")]
public class GameGlobalConfig : ScriptableObject
{
    #region MENBERS
    /// <summary>
    /// Sentinel meaning "no id"; SpawnFxId defaults to it, so code reading that field cannot assume
    /// a real id.
    /// </summary>
    public const int InvalidId = -1;
    /// <summary>
    /// These are const, so their values are compiled into every assembly that references them;
    /// changing one takes effect there only after those assemblies are rebuilt.
    /// </summary>
    public const string AnimEventFadeIn = "fadeIn";     // 淡入回调
    public const string AnimEventFadeOut = "fadeOut";   // 淡出回调

    public const string SpriteFxSpeedParamName = "playSpeed";
    public const string SpriteFxPlayParamName = "play";

    public const float GoldRate = 0.618f;               // 黄金分割比

    public const string NPCTag = "NPC";
    public const string FollowerTag = "Follower";
    public const string FxTag = "Fx";

    [Header("UI相关")]
    [Tooltip("UI切换选项音效")] public string UISelectSound;
    [Tooltip("UI确认选项音效")] public string UIConfirmSound;
    [Tooltip("UI返回音效")] public string UIBackSound;
    [Tooltip("打开ESC界面")] public string UIShowESCSound;
    [Tooltip("打开小地图界面")] public string UIShowMapSound;
    [Tooltip("关闭小地图界面")] public string UIHideMapSound;
    [Tooltip("选择界面")] public string UIShowChoiceSound;
    [Tooltip("幕间教学")] public string UIShowTutorialSound;
    [Tooltip("开启新副本")] public string NewInstanceSound;
    [Tooltip("操作无效的音效")] public string NagetiveSound;
    [Tooltip("EP耗尽的音效")] public string OutOfEpSound;
    [Tooltip("吃血瓶音效")] public string TakePotionSound;
    [Tooltip("遇敌音效")] public string EncounterEnemySound;
    [Tooltip("穿装备的音效")] public string WearEquipSound;
    [Tooltip("脱装备的音效")] public string TakeOffEquipSound;
    [Tooltip("获取物品音效")] public string GetItemSound;
    [Tooltip("获得灵力音效")] public string GetSoulSound;
    [Tooltip("法器强化音效")] public string ImprovingEquipSound;
    [Tooltip("角色升级音效")] public string AgenLevelUpSound;
    [Tooltip("濒死音效")] public string NearDeathSound;
    [Tooltip("法力满音效")] public string ManaFullSound;
    [Tooltip("获得任务音效")] public string GetTaskSound;
    [Tooltip("完成任务音效")] public string CompleteTaskSound;
    [Tooltip("技能加点音效")] public string AddSkillPointSound;
    [Tooltip("获得法器音效")] public string GetArtifactSound;
    [Tooltip("击杀boss音效")] public string KillBossSound;
    [Tooltip("击杀boss音效")] public string UseStorySound;


    [Tooltip("遇敌FXid")] public int EncounterEnemyFXId;

    [Tooltip("标题背景音乐名字")] public string TitleBGMName;

    #region 曲线
    [Header("曲线参数")]
    public AnimationCurve InteractionCurve;

    // 3D相机X轴值
    public float Camera3DRotX;
    #endregion

    [Header("练功房")]
    public int ExercisePageId;
    public int ExercisePort;

    [Header("对应有效强度的防御耐力消耗")]
    [Tooltip("有效力量小于0时的耐力消耗，列表中的元素对应关系为：(index - length) : consume")]
    [Range(0, 200)]
    public int[] NagetiveStrengthConsumeList;
    [Tooltip("有效力量大于等于0时的耐力消耗，列表中的元素对应关系为：index : consume")]
    [Range(0, 200)]
    public int[] PositiveStrengthConsumeList;
    /// <summary>
    /// Lowest and highest keys that BuildEpConsumeDict wrote into _epConsumeDict. They are private
    /// and not serialized, so they hold meaningful values only after Init has run.
    /// </summary>
    private int _minValidStrForEPConsume;
    private int _maxValidStrForEPConsume;

    [Tooltip("从死亡到被回收的延迟时间")]
    [Range(0, 4)]
    public float MonsterDeadDuration;

    #region 角色UI配色
    // 品质1
    [Space(5)]
    public Color Style_ProgressBarColor1;
    // 品质2
    public Color Style_ProgressBarColor2;
    // 品质3
    public Color Style_ProgressBarColor3;

    #endregion

    #region 飘动数字配色
    [Tooltip("格挡时的音效")] public string BlockSound = "defence";
    [Header("飘动数字色彩配置")]
    [Tooltip("敌人受伤数字颜色")] public Color DamageNumber_Enemy = new Color(1, 0.25f, 0);
    [Tooltip("玩家受伤数字颜色")] public Color DamageNumber_Player = Color.red;
    [Tooltip("治疗数字颜色")] public Color HealNumber = Color.white;
    [Tooltip("伤害数字颜色")] public Color DamageNumber = new Color(1, 0.25f, 0);
    [Tooltip("耐力恢复数字颜色")] public Color EpRecover = Color.green;
    [Tooltip("耐力扣减数字颜色")] public Color EpReduce = Color.magenta;
    [Tooltip("获得灵力数字颜色")] public Color SoulReward = new Color(0.25f, 0.75f, 1);
    #endregion

    #region 资源包名称
    [Header("音频Asset Bundle")]
    public string BaseAudioABName = "audios";
    public string UIAudioABName = "audios_ui";
    public string CharacterAudioABName = "audios_characters";
    #endregion

    #region 相机参数
    [Header("2D相机参数(已废弃)")]
    public float CameraDefaultSize = 5;
    public float CameraFarClipPlane = 10000;
    public float CameraPosZ = -10;
    #endregion

    #region 新相机参数
    [Header("3D相机参数")]
    public float Camera3DFarClip = 9999;
    public float Camera3DPosZ = -9;
    [Range(1f, 179f)]
    public float Camera3DFov = 56;
    public float DefaultZoomSpeed = 8;
    [Range(1, 8)]
    public float CameraFollowSpeed = 4;
    #endregion

    #region 难度-敌人参数
    [Header("难度参数")]
    [Range(0.1f, 1f)] public float EasyEnemyHpFactor = 0.5f;
    [Range(0.1f, 1f)] public float EasyEnemyAtkFactor = 0.5f;
    [Range(0.1f, 1f)] public float EasyEnemyShieldFactor = 0.65f;

    [Range(0.1f, 2f)] public float NormalEnemyHpFactor = 0.85f;
    [Range(0.1f, 2f)] public float NormalEnemyAtkFactor = 0.9f;
    [Range(0.1f, 2f)] public float NormalEnemyShieldFactor = 0.8f;

    [Range(0.1f, 3f)] public float HardEnemyHpFactor = 0.6f;
    [Range(0.1f, 3f)] public float HardEnemyAtkFactor = 1.6f;
    [Range(0.1f, 3f)] public float HardEnemyShieldFactor = 0.6f;
    #endregion

    #region 奖惩机制
    [Space(5)]
    [Tooltip("濒死临界")] [Range(0, 1)] public float NearDeathPercent = 0.2f;
    [Tooltip("死亡灵力惩罚率")] [Range(0, 1)] public float DeadPunishment = 0.2f;
    [Tooltip("多重驱散奖励系数")] public float MultiDispelRewardFactor = 0.25f;
    [Tooltip("多重驱散之间的允许间隔时间")] public float MultiDispelInterval = 0.1f;
    #endregion

    #region 药水参数
    [Tooltip("药水ID")] public int PotionItemId = 4000;
    [Tooltip("药水数量上限")] [Range(1, 20)] public int PotionCapacity = 10;
    [Tooltip("默认的药水补给")] public int PotionSupplyCount = 5;
    [Tooltip("破碎神龛默认的药水补给")] public int PotionSupplyCountBroken = 3;
    [Tooltip("药水治疗率")] [Range(0f, 1f)] public float PotionHealFactor = 0.4f;
    [Tooltip("药水冷却")] [Range(0f, 15f)] public float PotionCD = 5f;
    [Tooltip("死亡重开等待时间")] [Range(0f, 10f)] public float PlayerDeadRestartTime = 3;
    /// <summary>
    /// 1f / 16f evaluates to 0.0625 seconds.
    /// </summary>
    [Tooltip("技能公公冷却时间")] [Range(0f, 10f)] public float SkillCoolDown = 1f / 16f;
    #endregion

    #region 等级参数
    [Tooltip("等级上限")] public int LevelCapacity = 30;
    [Tooltip("精华道具的Id")] public int EssenceItemId = 3000;  // 精华道具
    [Tooltip("灵力残片的Id")] public int CanPianItemId = 3003; // 灵力残片
    [Tooltip("灵力结块的Id")] public int JieKuaiItemId = 3004; // 灵力结块
    [Tooltip("灵力结晶的Id")] public int JieJingItemId = 3005; // 灵力结晶
    #endregion

    [Tooltip("脱战道具的Id")] public int SkipBattleItemId = 5000;
    #region 战斗参数配置

    [Tooltip("每批次刷怪的间隔时间")] public float EnemyBatchInterval = 0.25f;
    [Tooltip("掉落物诞生后可以被拾取的时间延迟，防止一产生就被玩家吸收")]
    [Range(0.1f, 2)]
    public float DropRewardObtainDelay = 1;
    [Tooltip("掉落物被主角吸引的距离")] public float DropRewardSuckionRange = 5;
    [Tooltip("法器返回灵力比例")] public float ArtifactUndoSoul = 60;
    #endregion

    [Header("试炼模式")]
    public int TA_SaveRecordCount = 10;     //试炼模式所有的保存次数
    public int TA_LYCBoss_StartPage = 9000; //炼狱层boss关卡开始记录的位置
    public int TA_XHXBoss_StartPage = 9100;//轩辕邢boss关卡开始记录的位置
    public int TA_AllBoss_StartPage = 9200;//金泉道君boss关卡开始记录的位置
    public int TA_LYCBoss_Limit = 17;//炼狱层boss关卡定位次数的上限
    public int TA_XHXBoss_Limit = 17;//轩辕邢boss关卡定位次数的上限
    public int TA_AllBoss_Limit = 34;//金泉道君boss关卡定位次数的上限

    #region 消融
    [Header("消融效果")]
    public float PlayerSkillDissolveTime = 1;
    #endregion

    [Header("音效")]
    // BGM淡出时间
    public float AudioFadeOutTime = 1;

    [Header("其他参数")]
    #region other
    // 护盾破碎的闪烁水平反转间隔
    public float ArrowFlashLoopTime = 1;
    // 主角濒死-角色变色面显示延迟
    public float InvertColorFaceTime = 0.5f;
    // 主角濒死-角色变色持续时间
    public float InvertColorDuration = 2;
    // 主角濒死-流血效果循环间隔
    public float BloodLossLoopTime = 1;
    // 主角濒死-流血效果最大可见度
    public float BloodLossMaxAlpha = 0.5f;
    // 教学面板隐藏时间
    public float HideTutorialWindow = 2;
    // 切换地图时重置地图显示时间
    public float ResetMapInterval = 2;
    #endregion

    [Header("其他参数")]
    #region 灵力等额参数
    // 灵力 1:5000
    public int SoulOneMaterial = 5000;
    [Header("超额补给")]
    public float OverSupplyCostBase = 300;
    public float OverSupplyCostLinear = 12.1f;
    public float OverSupplyCostPower = 1.078f;

    [Header("主角等级经验参数")]
    // 主角等级经验
    public float PlayerExpBase = 200;
    public float PlayerExpLinear = 37.8f;
    public float PlayerExpPower = 1.0425f;

    [Header("怪物经验参数")]
    // 怪物经验
    public float MonsterRecoverExpBonus = 0.1f;


    #endregion

    public int SoulPointExplodeFxId = 9008;

    /// <summary>
    /// Maps rounded valid strength, including negative values, to a stamina cost. Only
    /// BuildEpConsumeDict fills it. Unity does not serialize a Dictionary, so it is empty whenever
    /// the asset loads until Init runs, and until then GetEpConsume returns 1.
    /// </summary>
    private Dictionary<int, int> _epConsumeDict = new Dictionary<int, int>();

    #region 战斗参数
    [Header("受击硬直阈值")]
    public int HurtThreshold = 1;
    public int StaggerThreshold = 4;
    public int BreakThreshold = 7;

    [Header("受击闪烁参数")]
    // 受击闪烁总次数
    public int DefaultFlashTimes = 4;
    // 每次闪烁间隔
    public float DefaultFlashInterval = 0.25f;
    // 每次闪烁时间
    public float DefaultFlashDuration = 0.25f;
    // 受击闪烁颜色
    public Color DefaultFlashColor = Color.white;

    [Header("受击抖动参数")]
    // 受击抖动幅度
    public float HitShakeAmount = 0.625f;
    // 受击抖动振荡频率
    public float HitShakeFrequence = 32;
    // 受击抖动时间
    public float HitShakeDuration = 0.375f;

    #endregion

    public bool FallOff = true;

    [Header("物理Layer设置")]
    public int UILayerID = 5;
    // 地面Layer
    public int GroundLayerId = 8;
    // 玩家Layer
    public int PlayerLayer = 9;
    // 敌人Layer
    public int EnemyLayer = 10;
    // 单向平台Layer
    public int FloorLayerId = 11;
    // 触发器专属Layer
    public int TriggerLayerId = 12;
    // 子弹专属Layer
    public int BulletLayerId = 13;
    // 障碍物Layer
    public int ObstacleLayerId = 14;
    // 实体平台Layer
    public int SolidFloorLayerId = 15;
    // 光照交互扫描专用层
    public int LightEnvLayerId = 16;
    // 飞行怪物
    public int FlyEnemyLayer = 17;
    // 环境强交互组件
    public int InteractEnvLayer = 18;
    // 涉水组件
    public int StepMediaLayer = 19;
    // 掉落物
    public int RigidRewardLayer = 21;
    // 发光的FX
    public int FxLightupLayerId = 22;
    // NPCLayer
    public int NPCLayer = 23;
    // NPC交互触发器
    public int NPCTriggerLayer = 24;
    // 破碎效果
    public int DistortionLayer = 25;
    // 2号障碍物
    public int Obstacle2LayerId = 26;


    #region 角色相关属性
    [Header("角色相关属性设置")]
    [Tooltip("地面检测半径，用于判断角色是否着地")]
    [Range(0.05f, 1f)]
    public float GroundCheckRadius = 0.25f;

    [Tooltip("障碍物探测高度，暂时未被使用")]
    [Range(0.05f, 1.5f)]
    public float ObstacleTestHeight = 0.35f;

    [Tooltip("陆行阻力")] [Range(0.001f, 50)] public float GroundDamp = 16f;

    [Tooltip("空中阻力")] [Range(0.001f, 10)] public float AirDamp = 1f;

    [Tooltip("速度阈值，等于此速度会归零")] [Range(0.125f, 4f)] public float SpeedThreshold = 1f;

    [Tooltip("默认重力")] 
    [Range(0.125f, 5f)] 
    public float Gravity           = 2.5f;

    [Tooltip("加速下降的重力")] [Range(0.125f, 12f)] public float DiveGravity = 6f;

    [Tooltip("垂直限速")] [Range(1, 30)] public float VertSpeedLimit = 24;


    [Tooltip("脚下阴影最大有效距离")]
    [Range(0.1f, 10)]
    public float FeetShadowMaxDistance = 3;

    [Tooltip("脚下阴影最大Alpha")]
    [Range(0.05f, 1)]
    public float FeetShadowMaxAlpha = 0.66f;

    // 主角-灵夕-闪避FXID
    public int LYCDodgeFX = 1004;
    // 主角-轩辕邢-闪避FXID
    public int XHXDodgeFX = 1004;

    // 其他角色眩晕恢复FX
    public float DizzyRecoverFactor = 0.25f;
    #endregion

    #region 怪物专属属性
    [Header("怪物专属设置")]
    [Tooltip("怪物出生特效ID")]
    public int SpawnFxId = InvalidId;

    [Tooltip("按键输入的持续时间")]
    [Range(0.0167f, 0.25f)]
    public float InputBufferHoldDuration = 0.0625f;

    [Tooltip("决策周期")]
    [Range(0.0167f, 0.25f)]
    public float DecisionInterval = 0.0625f;

    [Tooltip("决策周期随机偏差")]
    [Range(0f, 0.125f)]
    public float DecisionIntervalVariance = 0.01f;

    [Tooltip("对玩家攻击距离的预判")]
    [Range(0f, 0.125f)]
    public float PlayerAttackRange = 2f;
    #endregion

    #region 主角专属属性
    [Header("主角专属设置")]
    [Tooltip("默认的生命跟随条的速率")]
    [Range(0, 1)]
    public float DefaultHPFollowRate = 0.25f;

    [Tooltip("默认的生命跟随条的延迟")]
    [Range(0, 4f)]
    public float DefaultHPFollowDelay = 1;

    [Space(5f)]
    [Tooltip("默认的耐力跟随条的速率")]
    [Range(0, 1)]
    public float DefaultEPFollowRate = 0.5f;

    [Tooltip("默认的耐力跟随条的延迟")]
    [Range(0, 4)]
    public float DefaultEPFollowDelay = 1f / 16f * 10;

    [Tooltip("默认的耐力恢复速度")]
    [Range(0, 100)]
    public float DefaultEPRecovery = 25;

    [Tooltip("默认的耐力恢复延迟")]
    [Range(0, 2)]
    public float DefaultEPRecoverDelay = 1f / 16f * 14;

    [Tooltip("空耐力后的恢复延迟系数")]
    public float DefaultZeroEPRecoverDelayFactor = 4;

    [Space(5f)]
    [Tooltip("完美闪避获得的刃气")]
    [Range(0, 100)]
    public int CloseCallBladeSoul = 5;

    [Tooltip("成功破招获得的刃气")]
    [Range(0, 100)]
    public int BlockBladeSoul = 25;

    [Tooltip("驱散范围")]
    [Range(0, 8)]
    public float PlayerDispelRange = 3;

    [Space(5f)]
    [Tooltip("地面加速度")] [Range(1, 128)]  public float GroundAcc        = 32;
    [Tooltip("空中加速度")][Range(1,  64)]   public float AirAcc           = 16;
    [Tooltip("最大速度")] [Range(1,    16)] public float PlayerMoveSpeed   = 8;
    [Tooltip("闪避冷却")] [Range(0.05f, 1)]   public float DodgeCD          = 0.2f;
    [Tooltip("破招冷却")] [Range(0.05f, 1)]   public float BlockCD          = 0.25f;
    [Tooltip("空中攻击冷却")] [Range(0.05f, 1)] public float AirAtkCD        = 0.25f;
    [Tooltip("自动收刀的等待时间")] [Range(1, 30)]
    public float AutoHideWeaponDelay = 5;
    [Tooltip("弹反子弹的伤害倍增数")]
    public float BlockBulletDamageFactor = 4;
    [Tooltip("完美闪避有效判定时间")]
    public float PerfectDodgeDuration = 0.15f;
    #endregion

    #region 风格相关
    [Header("战斗风格相关设置")]
    public int Style_ScoreRequestLv1 = 100;
    public int Style_ScoreRequestLv2 = 100;
    public int Style_ScoreRequestLv3 = 100;

    [Space(5f)]
    public float Style_SoulFactorLv1 = 0.10f;
    public float Style_SoulFactorLv2 = 0.30f;
    public float Style_SoulFactorLv3 = 1.00f;

    [Space(5f)]
    public int Style_MultiDispelScore = 100;
    public int Style_Skill = 30;
    public int Style_FatalAttack = 10;
    public int Style_Split = 25;
    public int Style_PerfectEvade = 30;
    public int Style_PerfectStrikeBack = 35;
    public int Style_Block = 75;
    public int Style_BlockStrike = 25;
    public int Style_BeAttacked = -50;
    #endregion

    #region 护盾相关
    [Header("护盾相关设置")]
    public int Shield_NormalAttackDamage = 1;
    public int Shield_SplitDamage = 10;
    public int Shield_FatalAttackDamage = 12;
    public int Shield_JumpSplitDamage = 12;
    public int Shield_NiceDodgeAttackDamage = 15;
    public int Shield_BlockAttackDamage = 25;
    public int Shield_SpellDamage = 1;

    [Range(0.1f, 8f)]
    public float Shield_HUDLineFollowSpeed = 0.5f;

    public float XHX_ShieldDamageFactor = 1.5f;
    #endregion

    // 全炼狱挑战成就
    [Header("全炼狱挑战成就")]
    public List<int> LYC_All_ChallengePageIds = new List<int>();
    public List<int> XHX_All_ChallengePageIds = new List<int>();
    #endregion

    #region PROPERTY
    /// <summary>
    /// 根据等级获取超额补给的灵力数量
    /// </summary>
    public int GetOverSupplyCost(int level)
    {
        // Dividing by 5, rounding and multiplying back snaps the cost to the nearest multiple of
        // 5. For example, a grown value of 312.4 becomes 62.48, rounds to 62 and returns 310.
        // RoundToInt sends exact halves to the even integer.
        return Mathf.RoundToInt(XUtil.CalculateGrowedValue
            (level, OverSupplyCostBase, OverSupplyCostLinear, OverSupplyCostPower) / 5f) * 5;
    }

    /// <summary>
    /// 根据等级计算角色经验
    /// </summary>
    public int GetPlayerExp(int level)
    {
        // 最终经验值取整50
        return Mathf.RoundToInt(
            XUtil.CalculateGrowedValue(level, PlayerExpBase, PlayerExpLinear, PlayerExpPower) / 50f) * 50;
    }

    public int UILayerMask
    {
        // Each mask property sets the single bit for its layer; with the default UILayerID of 5,
        // this returns 1 << 5 = 32.
        get { return 1 << UILayerID; }
    }

    /// <summary>
    /// 地面Layer mask
    /// </summary>
    public int GroundLayerMask
    {
        // With the default GroundLayerId of 8, this gives 256.
        get { return 1 << GroundLayerId; }
    }

    /// <summary>
    /// 玩家Layer mask
    /// </summary>
    public int PlayerLayerMask
    {
        get { return 1 << PlayerLayer; }
    }

    /// <summary>
    /// 敌人Layer mask
    /// </summary>
    public int EnemyLayerMask
    {
        get { return 1 << EnemyLayer; }
    }

    /// <summary>
    /// 单向平台Layer mask
    /// </summary>
    public int FloorLayerMask
    {
        get { return 1 << FloorLayerId; }
    }

    /// <summary>
    /// 触发器专属Layer mask
    /// </summary>
    public int TriggerLayerMask
    {
        get { return 1 << TriggerLayerId; }
    }

    /// <summary>
    /// 子弹专属Layer mask
    /// </summary>
    public int BulletLayerMask
    {
        get { return 1 << BulletLayerId; }
    }

    /// <summary>
    /// 障碍物专属Layer mask
    /// </summary>
    public int ObstacleLayerMask
    {
        get { return 1 << ObstacleLayerId; }
    }

    /// <summary>
    /// 实体平台Layer mask
    /// </summary>
    public int SolidFloorLayerMask
    {
        get { return 1 << SolidFloorLayerId; }
    }

    /// <summary>
    /// 环境扫描曝光专用Layer mask
    /// </summary>
    public int LightEnvLayerMask
    {
        get { return 1 << LightEnvLayerId; }
    }

    /// <summary>
    /// 飞行物专用Layer mask
    /// </summary>
    public int FlyEnemyLayerMask
    {
        get { return 1 << FlyEnemyLayer; }
    }

    /// <summary>
    /// 强交互环境专用Layer mask
    /// </summary>
    public int InteractEnvLayerMask
    {
        get { return 1 << InteractEnvLayer; }
    }

    /// <summary>
    /// 涉水组件专用Layer mask
    /// </summary>
    public int StepMediaLayerMask
    {
        get { return 1 << StepMediaLayer; }
    }

    /// <summary>
    /// 掉落物专用Layer mask
    /// </summary>
    public int RigidRewardLayerMask
    {
        get { return 1 << RigidRewardLayer; }
    }

    /// <summary>
    /// 发光的FX
    /// </summary>
    public int FxLightupLayerMask
    {
        get { return 1 << FxLightupLayerId; }
    }

    /// <summary>
    /// NPC LayerMask
    /// </summary>
    public int NPCLayerMask
    {
        get { return 1 << NPCLayer; }
    }

    /// <summary>
    /// NPC交互触发器
    /// </summary>
    public int NPCTriggerLayerMask
    {
        get { return 1 << NPCTriggerLayer; }
    }

    /// <summary>
    /// 破碎效果
    /// </summary>
    public int DistortionLayerMask
    {
        get { return 1 << DistortionLayer; }
    }

    /// <summary>
    /// 2号障碍物
    /// </summary>
    public int Obstacle2LayerMask
    {
        get { return 1 << Obstacle2LayerId; }
    }
    #endregion

    #region METHOD
    /// <summary>
    /// Returns a layer index, not a mask. Monster gives FlyEnemyLayer only when flyable is true.
    /// Neutral gives 0, Unity's Default layer. Any other side value gives -1, which is outside
    /// Unity's 0–31 layer range.
    /// </summary>
    public int GetLayerBySideCode(ESideCode side, bool flyable = false)
    {
        switch (side)
        {
            case ESideCode.Player:
                {
                    return PlayerLayer;
                }
            case ESideCode.Monster:
                {
                    return flyable ? FlyEnemyLayer : EnemyLayer;
                }
            case ESideCode.Neutral:
                {
                    return 0;
                }
            default:
                return -1;
        }
    }

    /// <summary>
    /// Returns a layer mask, not an index. Monster combines both enemy bits, so one query covers
    /// ground and flying enemies; with defaults 10 and 17 that is 1024 | 131072 = 132096. Neutral's
    /// 0 matches no layer. The default -1 has every bit set, which as a Unity layer mask matches
    /// all layers.
    /// </summary>
    public int GetLayerMaskBySideCode(ESideCode side)
    {
        switch (side)
        {
            case ESideCode.Player:return PlayerLayerMask;
            case ESideCode.Monster: return FlyEnemyLayerMask | EnemyLayerMask;
            case ESideCode.Neutral: return 0;
            default: return -1;
        }
    }

    /// <summary>
    /// Must run before GetEpConsume returns table values. Calling it again rebuilds the table from
    /// the current arrays without duplicate-key errors, because the build clears the dictionary
    /// first.
    /// </summary>
    public void Init()
    {
        BuildEpConsumeDict();
    }

    public float GetEpConsume(float validStrength)
    {
        // Mathf.RoundToInt rounds exact halves to the even integer, so 2.5 becomes 2, 3.5 becomes
        // 4 and -0.5 becomes 0.
        int vs = Mathf.RoundToInt(validStrength);

        // An empty dictionary gives a flat cost of 1. This happens when Init never ran or when
        // both consume arrays are empty.
        if (_epConsumeDict.Count <= 0)
        {
            return 1;
        }

        // Out-of-range strengths clamp to the end entries. With keys -2..2, a rounded strength of
        // -5 returns the cost for -2, and 9 returns the cost for 2.
        if (vs < _minValidStrForEPConsume)
        {
            return _epConsumeDict[_minValidStrForEPConsume];
        }

        if (vs > _maxValidStrForEPConsume)
        {
            return _epConsumeDict[_maxValidStrForEPConsume];
        }

        // The build makes the keys contiguous from min to max, so every integer between them is
        // present and this lookup finds a key.
        return _epConsumeDict[vs];
    }

    /// <summary>
    /// Maps strength to a tier from 0 to 3, testing the highest threshold first so a value above
    /// several thresholds gets the largest tier. With defaults 1, 4 and 7, strength 0.5 gives 0, 5
    /// gives 2 and 7 gives 3.
    /// </summary>
    public int GetHitPower(float validStength)
    {
        if (validStength >= BreakThreshold)
        {
            return 3;
        }
        if (validStength >= StaggerThreshold)
        {
            return 2;
        }
        if (validStength >= HurtThreshold)
        {
            return 1;
        }
        return 0;
    }

    private void BuildEpConsumeDict()
    {
        // Clearing first keeps a repeated Init from throwing in Dictionary.Add on keys that
        // already exist.
        _epConsumeDict.Clear();

        // 把正、负数的强度划分开来取偏移量从而避免索引为0
        int off_navigative = NagetiveStrengthConsumeList.Length;
        int off_positive = PositiveStrengthConsumeList.Length;

        // 如果没有数据
        if (off_navigative + off_positive == 0)
        {
            // With both arrays empty, no keys are added and the min and max fields are left
            // untouched; GetEpConsume's Count check returns 1 before it reads them.
            return;
        }

        // 设置负方向偏移值
        int off = -off_navigative;

        // Starting from -Length, the negative list takes keys -Length through -1, so element i
        // maps to key i - Length.
        for (int i = 0; i < NagetiveStrengthConsumeList.Length; i++)
        {
            _epConsumeDict.Add(off, NagetiveStrengthConsumeList[i]);
            ++off;
        }
        // After the negative loop, off has reached 0, so positive element index maps to key index.
        for (int index = 0; index < PositiveStrengthConsumeList.Length; ++index)
        {
            _epConsumeDict.Add(off, PositiveStrengthConsumeList[index]);
            ++off;
        }

        // Example: a negative list of 2 and a positive list of 3 give keys -2, -1, 0, 1, 2, so min
        // is -2 and max is 2. With no negative entries, min is 0.
        _minValidStrForEPConsume = off_navigative > 0 ? -off_navigative : 0;
        // With an empty positive list this is -1, the last negative key. The range still matches
        // the keys added.
        _maxValidStrForEPConsume = off_positive - 1;
    }
    #endregion
}
