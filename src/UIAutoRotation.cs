/*
 * Spins the Image about the z axis at Speed full turns per second of scaled time.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAutoRotation : MonoBehaviour {
	private Image _imgSelft;
	public float Speed = 1;
	private RectTransform _rtransform;

	void Awake()
	{
		_imgSelft = GetComponent<Image>();
		_rtransform = _imgSelft.rectTransform;
	}

	// Update is called once per frame
	void Update ()
	{
		if (_rtransform)
		{
			// For example, Speed 0.5 gives 180 degrees per second.
			_rtransform.Rotate(Vector3.forward, 360 * Time.deltaTime * Speed);
		}
	}
}
