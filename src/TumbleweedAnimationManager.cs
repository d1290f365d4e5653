/*
 * Randomizes the assigned Animator's playback speed with Random.Range, picking a float from 0.5 to
 * 2, both ends included.
 */
using UnityEngine;

public class TumbleweedAnimationManager : MonoBehaviour
{
    public Animator TumbleweedAnimator;
    private const float TumbleweedAnimator_SpeedMin = 0.5f;
    private const float TumbleweedAnimator_SpeedMax = 2f;

    public void SetTumbleweedAnimationSpeedRandom()
    {
        TumbleweedAnimator.speed = Random.Range(TumbleweedAnimator_SpeedMin, TumbleweedAnimator_SpeedMax);
    }
}
