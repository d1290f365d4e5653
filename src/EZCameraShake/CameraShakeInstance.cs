using UnityEngine;

namespace EZCameraShake
{
	/// <summary>
	/// One shake: smooth noise of a magnitude that varies as fast as its roughness, with a strength
	/// from 0 to 1 that fades in and out over the given seconds. A fade of 0 s changes at once.
	/// </summary>
	public class CameraShakeInstance
	{
		public float Magnitude;
		public float Roughness;
		public float ScaleMagnitude = 1;
		public bool DeleteOnInactive;

		private readonly bool sustain = true;
		private readonly float fadeOutTime;
		private readonly float noiseStart = Random.Range(0f, 1000f);
		private float strength;
		private float fadeRate;
		private float noiseTime;

		/// <summary>
		/// A shake that fades in and holds until StartFadeOut.
		/// </summary>
		public CameraShakeInstance(float magnitude, float roughness, float fadeInTime)
		{
			Magnitude = magnitude;
			Roughness = roughness;
			StartFadeIn(fadeInTime);
		}

		/// <summary>
		/// A shake that fades in, then out, and is dropped once inactive.
		/// </summary>
		public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
			: this(magnitude, roughness, fadeInTime)
		{
			sustain = false;
			this.fadeOutTime = fadeOutTime;
			DeleteOnInactive = true;
		}

		public CameraShakeState CurrentState
		{
			get
			{
				if (fadeRate > 0)
					return CameraShakeState.FadingIn;
				if (fadeRate < 0)
					return CameraShakeState.FadingOut;
				return strength > 0 ? CameraShakeState.Sustained : CameraShakeState.Inactive;
			}
		}

		public void StartFadeIn(float fadeInTime)
		{
			Fade(1, fadeInTime);
		}

		public void StartFadeOut(float fadeOutTime)
		{
			Fade(0, fadeOutTime);
		}

		/// <summary>
		/// Moves the shake on by deltaTime and returns its offset on each axis.
		/// </summary>
		public Vector3 UpdateShake(float deltaTime)
		{
			if (!sustain && CurrentState == CameraShakeState.Sustained)
				StartFadeOut(fadeOutTime);

			strength = Mathf.Clamp01(strength + fadeRate * deltaTime);
			if ((fadeRate > 0 && strength == 1) || (fadeRate < 0 && strength == 0))
				fadeRate = 0;

			noiseTime += deltaTime * Roughness;
			Vector3 noise = new Vector3(Noise(0), Noise(1), Noise(2));
			return noise * (Magnitude * ScaleMagnitude * strength);
		}

		private void Fade(float target, float seconds)
		{
			if (seconds <= 0)
			{
				strength = target;
				fadeRate = 0;
			}
			else
			{
				fadeRate = (target - strength) / seconds;
			}
		}

		private float Noise(int axis)
		{
			return Mathf.PerlinNoise(noiseStart + noiseTime, axis * 10.5f) * 2 - 1;
		}
	}
}
