/*
 * Calls the assignable OnUpdate callback every frame, and does nothing while it is unset.
 */
using System;
using UnityEngine;

/// <summary>
/// 滑动列表循环更新脚本
/// <see cref="UIGridContainerUpdate"/>
/// </summary>
public class UIGridContainerUpdate : MonoBehaviour
{
	#region Export
	public Action OnUpdate;
	#endregion;
	#region Mono
	private void Update()
	{
		if (OnUpdate != null)
			OnUpdate();
	}
	#endregion;
}
