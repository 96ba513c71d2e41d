using UnityEngine;

/// <summary>
/// 3D音源刷新位置
/// </summary>
public class Audio3DBattleObject : MonoBehaviour
{
	#region 变量
	private Transform m_Target3DTransform;
	#endregion

	#region 外部工具
	/// <summary>
	/// 设置要跟踪的位置
	/// </summary>
	public void SetFollowTarget(GameObject targetObj)
	{
		// A null target leaves the previous target in place.
		if(targetObj)
		{
			m_Target3DTransform = targetObj.transform;
			// The position is copied at once so the sound does not start at the old spot before
			// the next Update.
			this.transform.position = m_Target3DTransform.position;
		}
	}
	/// <summary>
	/// 直接设置位置
	/// </summary>
	public void SetFollowPosition(Vector3 position)
	{
		this.transform.position = position;
	}
	#endregion
	

	#region unity
	// Update is called once per frame
	void Update () 
	{
		if(m_Target3DTransform)
		{
			this.transform.position = m_Target3DTransform.position;
		}
	}
	#endregion
}
