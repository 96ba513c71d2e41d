using UnityEngine;

/// <summary>
/// xx 的 static 开关
/// </summary>
public class StaticFlag
{
	/// <summary>
	/// One value shared by every caller. It starts false and keeps whatever was last assigned.
	/// </summary>
	public static bool Flag_Mlid_Show = false;
}
