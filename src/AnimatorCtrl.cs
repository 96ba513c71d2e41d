/*
 * Sets bool parameters on the sibling Animator, which is looked up once on first use, and passes
 * each new value, without its name, to registered callbacks.
 */
using System;
using UnityEngine;

public class AnimatorCtrl : MonoBehaviour
{
	private Animator m_Animator;
	private Animator anim
	{
		get
		{
			if (m_Animator == null)
			{
				m_Animator = GetComponent<Animator>();
			}
			return m_Animator;
		}
	}

	private Action<bool> m_OnBoolAct;
	public void AddBoolAct(Action<bool> act)
	{
		// Removing first means a callback that is added twice still runs once.
		m_OnBoolAct -= act;
		m_OnBoolAct += act;
	}

	public void SetBoolean(string name, bool bValue)
	{
		anim.SetBool(name, bValue);
		if (m_OnBoolAct != null)
		{
			m_OnBoolAct(bValue);
		}
	}
}
