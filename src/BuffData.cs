using UnityEngine;

[System.Serializable]
public class BuffData : AbilityCarriorData
{
    /// <summary>
    /// 状态名称
    /// </summary>
    public int BuffNameMLId;

    /// <summary>
    /// 对应图标名称
    /// </summary>
    public string IconName = string.Empty;
    /// <summary>
    /// 状态类型
    /// </summary>
    public EBuffState StateType;
    /// <summary>
    /// 叠加层数上限
    /// </summary>
    public int StackCap = 1;
    /// <summary>
    /// 执行buff的目标身上播放的法术特效id，！和下面的特效id不一样！
    /// </summary>
    public int FxId = -1;
    /// <summary>
    /// 图片特效，不是法术特效（FXDef）
    /// </summary>
    public string SpriteFxName = string.Empty;
    /// <summary>
    /// 播放特效的offset，是相对object本身的，没有左右关系
    /// </summary>
    public Vector2 FxOffset = Vector2.zero;

    /// <summary>
    /// 重力系数，值越小表现上看起来落体越慢
    /// </summary>
    public float GravityFactor = 1;
    /// <summary>
    /// 会让角色掉落的状态下是否免疫掉落
    /// </summary>
    public bool IsInvicible = false;

    public string BuffName
    {
        get
        {
            // Looked up on every read, so the name follows the current language.
            return Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(BuffNameMLId);
        }
    }
}
