/*
 * Carries the data that describes one bullet: its owner, side, attack, strength and an optional
 * follow offset.
 */
using UnityEngine;

public class BulletInfo
{
    public BulletInfo()
    {

    }

    // 发出子弹的角色
    public XWeakRef<BaseAgent> Owner = new XWeakRef<BaseAgent>(null);

    // 子弹所属势力（阵营）
    public ESideCode SideCode;

    // 攻击力
    public float Attack;

    // 攻击强度
    public float Strength;

    // 子弹动态设置
    public Vector3? FollowOffset;
}
