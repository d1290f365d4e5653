/*
 * Per-axis vector helpers: SmoothDampEuler damps each Euler angle with wrap-around handling, and
 * MultiplyVectors scales two vectors component by component.
 */
using UnityEngine;

namespace EZCameraShake
{
	public class CameraUtilities
	{
		public static Vector3 SmoothDampEuler(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime)
		{
			Vector3 result;

			// Each axis keeps its own velocity in the ref vector, which the caller must keep
			// between frames.
			result.x = Mathf.SmoothDampAngle(current.x, target.x, ref velocity.x, smoothTime);
			result.y = Mathf.SmoothDampAngle(current.y, target.y, ref velocity.y, smoothTime);
			result.z = Mathf.SmoothDampAngle(current.z, target.z, ref velocity.z, smoothTime);

			return result;
		}

		public static Vector3 MultiplyVectors(Vector3 v, Vector3 w)
		{
			v.x *= w.x;
			v.y *= w.y;
			v.z *= w.z;

			return v;
		}
	}
}
