/*
 * Works as a portal: a trigger collider that moves the game to another page, or back to the last
 * page, when the player's agent enters outside battle and outside a game event. A short cooldown
 * restarts on each enable, so the portal cannot fire at once after it appears. An optional display
 * object is shown while not in battle and while any condition group passes. The same condition
 * check gates both the display and the transfer.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class TransferTrigger : MonoBehaviour
{
    /// <summary>
    /// 传送门脚本调节触发范围坐标(基于自身坐标偏移)，基础值需要与对应关卡中角色出生坐标一致
    /// </summary>
    public Vector2 TransferOffset = Vector2.zero;
    /// <summary>
    /// 传送目标关卡ID
    /// </summary>
    public int DestPageId = 0;
    /// <summary>
    /// 本传送门ID
    /// </summary>
    [Range(1, 32)]
    public int PortID = 1;
    /// <summary>
    /// 目标关卡传送门Id
    /// </summary>
    public int DestPortId = 0;
    /// <summary>
    /// 关联的提示图片
    /// </summary>
    public GameObject DisplayObject = null;
    /// <summary>
    /// 条件组合
    /// </summary>
    [HideInInspector]
    public List<GameEventConditionGroup> ConditionGroups = new List<GameEventConditionGroup>();
    [Header("传送模式(DestPageId和DestPortId为0时候有效)")]
    public bool TransferFane = false;
    // CD计时器
    private float _transferCDTimer = 0.0f;
    // CD时间，防止刷新出来直接重复触发
    private float _transferCD = 0.25f;
    // 碰撞盒
    private BoxCollider2D _boxCollider;
    // 触发偏移后的坐标
    public Vector2 PortFeetPos { get { return (Vector2)transform.position + TransferOffset; } }
    // CD冷却完毕
    private bool _isCooled { get { return _transferCDTimer >= _transferCD; } }

    private void Awake()
    {
        // 设置触发层
        gameObject.layer = Singleton<ManagerRoot>.Instance.GlobalCfg.TriggerLayerId;
        // 设置为碰撞触发
        _boxCollider = GetComponent<BoxCollider2D>();
        _boxCollider.isTrigger = true;

        if (DisplayObject)
        {
            // The initial visibility reflects only the conditions; battle state is applied from
            // the first Update on.
            DisplayObject.SetActive(IsAnyConditionGroupPass());
        }
    }

    private void OnEnable()
    {
        // 刚刚生成也需要等待CD
        _transferCDTimer = 0.0f;
    }

    private void Update()
    {
        _transferCDTimer += Time.deltaTime;
        
        // The display is hidden whenever a battle is running. Outside battle it is shown again
        // once the conditions pass, and Update never hides it there.
        if (DisplayObject)
        {
            if (Singleton<BattleManager2D>.Instance.IsInBattle)
            {
                if (DisplayObject.activeSelf)
                {
                    DisplayObject.SetActive(false);
                }
            }
            else
            {
                if (!DisplayObject.activeSelf && IsAnyConditionGroupPass())
                {
                    DisplayObject.SetActive(true);
                }
            }
        }
    }

    // 碰撞开始
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // All four gates must hold: the cooldown has elapsed, no battle is running, the collider
        // belongs to the player agent, and no game event is in progress.
        if (_isCooled && !Singleton<BattleManager2D>.Instance.IsInBattle && Singleton<BattleManager2D>.Instance.IsPlayerAgentGameObject(collision.gameObject) && !Singleton<UIManager>.Instance.IsInGameEvent)
        {
            if (IsAnyConditionGroupPass())
            {
                // A positive DestPageId takes priority. TransferFane applies only when DestPageId
                // is 0 or less, and if neither holds nothing happens.
                if (DestPageId > 0)
                {
                    // In TA mode the next level is advanced before the page transfer.
                    if (Singleton<GameInfo>.Instance.IsTAMode)
                    {
                        Singleton<GameInfo>.Instance.NextTALevel();
                    }
                    Singleton<StageManager>.Instance.TransferToPage(DestPageId, DestPortId);
                }
                else if(TransferFane)
                {
                    Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.Normal);
                    Singleton<StageManager>.Instance.TransferToLastPage();
                }
            }
        }
    }

    /// <summary>
    /// 是否有任意满足条件的条件组
    /// </summary>
    public bool IsAnyConditionGroupPass()
    {
        // An empty list counts as passing. Otherwise the groups are ORed, and the loop stops at
        // the first group that passes.
        if (ConditionGroups.Count == 0)
        {
            return true;
        }
        for (int i = 0; i < ConditionGroups.Count; ++i)
        {
            GameEventConditionGroup group = ConditionGroups[i];
            if (group.Check())
            {
                return true;
            }
        }
        return false;
    }
}
