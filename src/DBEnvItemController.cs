/*
 * On Start, plays one randomly chosen animation of the armature from a random progress point, so
 * copies of the same item don't animate in step.
 */
using DragonBones;
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UnityArmatureComponent))]
public class DBEnvItemController : MonoBehaviour
{
	private UnityArmatureComponent _dbArmature;

	private void Awake()
	{
		this._dbArmature = base.GetComponent<UnityArmatureComponent>();
	}

	private void OnEnable()
	{
	}

	private void Start()
	{
		this.RandomAnimation();
	}

	private void Update()
	{
	}

	private void RandomAnimation()
	{
		if (this._dbArmature && this._dbArmature.animation != null)
		{
			List<string> animationNames = this._dbArmature.animation.animationNames;
			if (animationNames.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, animationNames.Count);
				// Play times of -1 leave the loop count to the animation's own setting.
				this._dbArmature.animation.GotoAndPlayByProgress(animationNames[index], UnityEngine.Random.Range(0f, 1f), -1);
			}
		}
	}
}
