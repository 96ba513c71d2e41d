/*
 * Context objects passed along with global delegates: a base with a log builder, plus subclasses
 * carrying an id, or a reward count and direction.
 */
using System.Text;
using UnityEngine;

/// <summary>
/// 全局委托传递参数的上下文类型
/// </summary>
public class OrderInfo
{
    /// <summary>
    /// 委托发起者的字符串，相当于日志
    /// </summary>
    public StringBuilder OrdererStringBuilder = new StringBuilder(64);

    /// <summary>
    /// Lets an instance stand in a condition, true exactly when it is not null.
    /// </summary>
    public static implicit operator bool(OrderInfo info)
    {
        return info != null;
    }
}

public class OrderInfo_Id : OrderInfo
{
    public int Id;

    public OrderInfo_Id(int id)
    {
        Id = id;
    }
}


public class OrderInfo_Reward : OrderInfo
{
    public int Num;
    public Vector2 Direction;

    public OrderInfo_Reward(int num, Vector2 direction)
    {
        Num = num;
        Direction = direction;
    }
}
