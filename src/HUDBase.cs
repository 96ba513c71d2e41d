/// <summary>
/// 背景HUD基类
/// </summary>
public class HUDBase : UIIntercation
{
}
