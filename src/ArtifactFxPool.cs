/*
 * Keeps a pool of effect objects, one per given point. The assigned FxNodeActive is slot zero and
 * clones fill the remaining slots. SyncPoints grows the pool when needed, activates exactly as
 * many objects as there are points, hides the rest, then parents each active one under a root and
 * moves it onto its point. Clear hides every pooled object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ArtifactFxPool : MonoBehaviour
{
	public GameObject FxNodeActive;
	public int PreSpawnCount;

	private bool _bInitialize = false;
	private List<GameObject> _cacheObj = new List<GameObject>();

	void Awake()
	{
		Initialize();
	}

	void Initialize()
	{
		if (!_bInitialize)
		{
			_bInitialize = true;
			_cacheObj.Add(FxNodeActive);
			// The loop stops one short because the template already counts, so PreSpawnCount 3
			// gives the template plus two hidden clones.
			for (int i = 0; i < PreSpawnCount - 1; i++)
			{
				GameObject go = GameObject.Instantiate(FxNodeActive) as GameObject;
				_cacheObj.Add(go);
				go.SetActive(false);
				DontDestroyOnLoad(go);
			}
		}
	}

	/// <summary>
	/// 清空特效
	/// </summary>
	public void Clear()
	{
		foreach (GameObject go in _cacheObj)
		{
			if (go)
				go.SetActive(false);
		}
	}

	public void SyncPoints(List<Transform> points, Transform appendRoot)
	{
		Initialize();
		EnsureCapacity(points.Count);
		for (int i = 0; i < points.Count; i++)
		{
			Vector3 worldPoint = points[i].position;
			if (i < _cacheObj.Count)
			{
				GameObject go = _cacheObj[i];
				if (go)
				{
					go.transform.SetParent(appendRoot);
					go.transform.position = worldPoint;
				}
			}
		}
	}

	private void EnsureCapacity(int count)
	{
		// The pool only grows: a shorter point list never destroys objects, and the loop below
		// just hides the extras.
		int addCount = count - _cacheObj.Count;
		if (addCount > 0)
		{
			for (int i = 0; i < addCount; i++)
			{
				GameObject go = GameObject.Instantiate(FxNodeActive) as GameObject;
				_cacheObj.Add(go);
				DontDestroyOnLoad(go);
			}
		}

		GameObject goS = null;
		for (int i = 0; i < _cacheObj.Count; i++)
		{
			goS = _cacheObj[i];
			if (goS != null)
			{
				var bActive = goS.activeSelf;
				if (i >= count && bActive)
				{
					goS.SetActive(false);
				}
				else if (i < count && !bActive)
				{
					goS.SetActive(true);
				}
			}
		}
	}
}
