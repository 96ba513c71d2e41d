/*
 * Each frame passes real time and the MinScale/MaxScale bounds to ScaleSin, so the pulse ignores
 * the time scale.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIAutoScale : MonoBehaviour
{
	private Image _imgSelft;
	public float MinScale = 1;
	public float MaxScale = 1.2f;

	void Awake()
	{
		_imgSelft = GetComponent<Image>();
	}

	void Update()
	{
		if (_imgSelft)
		{
			_imgSelft.ScaleSin(Time.realtimeSinceStartup, MinScale, MaxScale);
		}
	}
}
