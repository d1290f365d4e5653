/*
 * Creates one shake and fades it out at once, then fades it in or out as a Player-tagged collider
 * enters or leaves the trigger.
 */
using UnityEngine;

public class ShakeOnTrigger : MonoBehaviour 
{
	private EZCameraShake.CameraShakeInstance _shakeInstance;

	void Start()
	{
		_shakeInstance = EZCameraShake.CameraShaker.Instance.StartShake(2,15,2);
		_shakeInstance.StartFadeOut(0);
		// Keeps the instance available so later fades can reuse it.
		_shakeInstance.DeleteOnInactive = false;
	}

	void OnTriggerEnter(Collider c)
	{
		if (c.CompareTag("Player"))
			_shakeInstance.StartFadeIn(1);
	}

	void OnTriggerExit(Collider c)
	{
		if (c.CompareTag("Player"))
			_shakeInstance.StartFadeOut(3);
	}
}
