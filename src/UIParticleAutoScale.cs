/*
 * Gathers every descendant transform that carries a ParticleSystem, through an editor context-menu
 * command.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIParticleAutoScale : MonoBehaviour {
	public List<Transform> ParticleTransforms = new List<Transform>();

	[ContextMenu("find Particles")]
	public void FindParticles()
	{
		// Clearing first stops repeated runs from adding duplicates.
		ParticleTransforms.Clear();
		StoreParticleChildrenTrans(transform);
	}

	private void StoreParticleChildrenTrans(Transform trans)
	{
		for (int i = 0; i < trans.childCount; i++)
		{
			Transform child = trans.GetChild(i);
			ParticleSystem particle = child.GetComponent<ParticleSystem>();
			if (particle)
			{
				ParticleTransforms.Add(child);
			}
			// The walk recurses whether or not the child had a system, so nested systems are found
			// in depth-first order; the root itself is never added.
			StoreParticleChildrenTrans(child);
		}
	}
}
