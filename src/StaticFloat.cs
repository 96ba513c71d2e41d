using UnityEngine;

/// <summary>
/// float 类的扩展函数
/// </summary>
public static class StaticFloat {

	public static bool IsZero(this float self, float dest){

		// True when the two values differ by less than 0.01. For example 2.995 against 3 is true,
		// and 2.98 against 3 is false.
		return Mathf.Abs(self - dest) < 0.01f;
	}
}
