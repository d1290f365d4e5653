/*
 * Runs one continuous camera shake whose strength falls linearly with distance from Player: full
 * at zero distance, none at Distance or beyond.
 */
using UnityEngine;

public class ShakeByDistance : MonoBehaviour 
{
	public GameObject Player;
	private EZCameraShake.CameraShakeInstance _shakeInstance;

	public float Distance = 10;

	void Start()
	{
		_shakeInstance = EZCameraShake.CameraShaker.Instance.StartShake(2,14,0);
	}

	void Update()
	{
		var dist = Vector3.Distance(Player.transform.position, transform.position);
		_shakeInstance.ScaleMagnitude = 1 -  Mathf.Clamp01(dist/Distance);	

	}
}
