/// <summary>
/// Carries a summon order's life duration and facing direction, which defaults to right.
/// </summary>
public class OrderInfo_SummonObject : OrderInfo
{
    public float LifeDuration;
    public bool FaceRight = true;
    
}
