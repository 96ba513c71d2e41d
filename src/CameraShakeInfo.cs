/*
 * Produces a decaying 2D camera shake offset from Perlin noise; a caller advances it with
 * UpdateShakeOffset each frame and reads GetShakeOffset until IsOutOfShakeTime.
 */
using System;
using UnityEngine;

public class CameraShakeInfo
{
	public float Amount;
	public float Frequence;
	public float ShakeDuration;
	public bool FallOff = true;

	private float _shakeTimer;
	private float _perlinTraval;
	private Vector2 _perlinPos;
	private Vector2 _shakeOffset;

	public CameraShakeInfo(ECameraShake intensity)
	{
		// Unhandled intensities leave every value at zero, so the shake is out of time at once and
		// the offset stays zero.
		switch (intensity)
		{
			case ECameraShake.Weak:
				Amount = 1.25f;
				Frequence = 4.25f;
				ShakeDuration = 0.267f;
				break;
			case ECameraShake.Normal:
				Amount = 2.0f;
				Frequence = 5.5f;
				ShakeDuration = 0.4f;
				break;
			case ECameraShake.Strong:
				Amount = 4.0f;
				Frequence = 8.0f;
				ShakeDuration = 0.6f;
				break;
			default:
				break;
		}
		
		FallOff = true;
		// A random noise start point keeps separate shakes from tracing the same path.
		_perlinPos = new Vector2(UnityEngine.Random.Range(-9999, 9999), UnityEngine.Random.Range(-9999, 9999));

		_shakeTimer = 0;
		UpdateShakeOffset(0);
	}

	public CameraShakeInfo(float amount = 4.0f, float frequence = 16f, float duration = 0.125f, bool fallOff = true)
	{
		Amount = amount;
		Frequence = frequence;
		ShakeDuration = duration;
		FallOff = fallOff;
		_perlinPos = new Vector2(UnityEngine.Random.Range(-9999, 9999), UnityEngine.Random.Range(-9999, 9999));

		_shakeTimer = 0;
		UpdateShakeOffset(0);
	}

	public bool IsOutOfShakeTime { get { return _shakeTimer >= ShakeDuration; } }

	/// <summary>
	/// With FallOff, amplitude falls linearly while frequency rises from half to full: Normal at
	/// 0.2 s gives amplitude 1.0 and frequency 4.125.
	/// </summary>
	public float ValidAmout { get { return (IsOutOfShakeTime) ? 0 : ((FallOff) ? Amount * (1 - _shakeTimer / ShakeDuration) : Amount); } }

	public float ValidFrequnce { get { return (IsOutOfShakeTime) ? 0 : ((FallOff) ? Frequence * (_shakeTimer / ShakeDuration + 1) * 0.5f : Frequence); } }

	public void UpdateShakeOffset(float elapsedTime)
	{
		_shakeTimer += elapsedTime;
		_perlinTraval += elapsedTime * ValidFrequnce;
		// The noise is centered on zero and scaled less horizontally than vertically.
		_shakeOffset.x = (Mathf.PerlinNoise(_perlinPos.x + _perlinTraval, 0) - 0.5f) * ValidAmout * 0.75f;
		_shakeOffset.y = (Mathf.PerlinNoise(0, _perlinPos.y + _perlinTraval) - 0.5f) * ValidAmout * 1.25f;
	}

	public Vector2 GetShakeOffset()
	{
		return _shakeOffset;
	}

	/// <summary>
	/// Allows if (shake) as a null check.
	/// </summary>
	public static implicit operator bool(CameraShakeInfo csi)
	{ return !(csi == null); }
}
