/*
 * Pulses the Image's alpha between MinAlpha and MaxAlpha from real time, so it ignores the time
 * scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAutoAlpha : MonoBehaviour {
	public Image ImgSelft;
	public float MinAlpha;
	public float MaxAlpha = 1;
	void Awake()
	{
		// Replaces any Image set in the inspector with the one on this object.
		ImgSelft = GetComponent<Image>();
	}
	// Update is called once per frame
	void Update () {
		if (ImgSelft)
		{
			ImgSelft.ColorAlphaSin(Time.realtimeSinceStartup,MinAlpha,MaxAlpha);
		}
	}
}
