/*
 * Each LateUpdate places the object at the main camera's x and y scaled by FollowFactor, keeping
 * its own z: 0 holds still, 1 moves with the camera.
 */
using System;
using UnityEngine;

public class ParallexPivot : MonoBehaviour
{
	[Range(-1f, 1f)]
	public float FollowFactor;

	private void LateUpdate()
	{
		if (Camera.main)
		{
			Vector3 position = Camera.main.transform.position;
			base.transform.position = new Vector3(position.x * this.FollowFactor, position.y * this.FollowFactor, base.transform.position.z);
		}
	}
}
