/*
 * Keeps a list of shakes; each Update advances every one by the frame time, sums their offsets and
 * sets the camera to its rest pose plus that sum, scaled per axis by PositionInfluence for
 * position and RotationInfluence for Euler angles. The rest pose is read once in Start, and any
 * other move of the camera is overwritten every frame. ShakeOnce shakes are dropped once inactive,
 * while StartShake shakes stay in the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
	/// <summary>
	/// Sits on the main camera. Each frame it adds up the active shakes and offsets the camera
	/// from its resting pose by them, scaled by the influences.
	/// </summary>
	public class CameraShaker : MonoBehaviour
	{
		public static CameraShaker Instance;

		public Vector3 PositionInfluence = new Vector3(0.15f, 0.15f, 0.15f);
		public Vector3 RotationInfluence = new Vector3(1, 1, 1);

		private readonly List<CameraShakeInstance> shakes = new List<CameraShakeInstance>();
		private Vector3 restPosition;
		private Vector3 restRotation;

		void Awake()
		{
			Instance = this;
		}

		void Start()
		{
			restPosition = transform.localPosition;
			restRotation = transform.localEulerAngles;
		}

		void Update()
		{
			Vector3 shake = new Vector3();
			// The loop iterates over a copy, so removing a finished shake mid-loop is allowed.
			foreach (CameraShakeInstance instance in shakes.ToArray())
			{
				shake += instance.UpdateShake(Time.deltaTime);
				if (instance.CurrentState == CameraShakeState.Inactive && instance.DeleteOnInactive)
					shakes.Remove(instance);
			}

			// With the default 0.15 influence, a summed shake of 1 on x moves the camera 0.15
			// along x but turns it 1 degree.
			transform.localPosition = restPosition + CameraUtilities.MultiplyVectors(shake, PositionInfluence);
			transform.localEulerAngles = restRotation + CameraUtilities.MultiplyVectors(shake, RotationInfluence);
		}

		public CameraShakeInstance ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
		{
			return Add(new CameraShakeInstance(magnitude, roughness, fadeInTime, fadeOutTime));
		}

		public CameraShakeInstance StartShake(float magnitude, float roughness, float fadeInTime)
		{
			return Add(new CameraShakeInstance(magnitude, roughness, fadeInTime));
		}

		private CameraShakeInstance Add(CameraShakeInstance instance)
		{
			shakes.Add(instance);
			return instance;
		}
	}
}
