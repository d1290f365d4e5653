/*
 * Checks camera shake on a camera object that starts at a rest pose: a one-off shake, shake scaled
 * by how far the player is from a source, and shake driven by trigger enter and exit messages. It
 * also checks two vector helpers. Each test steps simulated frames, then reads the camera's
 * position and rotation to tell whether a shake is still running.
 */
using EZCameraShake;
using UnityEngine;
using Xunit;

public class CameraShakeTests : GameTest
{
    private static readonly Vector3 Rest = new Vector3(0, 1, -10);

    private readonly Transform camera;

    public CameraShakeTests()
    {
        GameObject cameraObject = new GameObject("MainCamera", typeof(Camera), typeof(CameraShaker));
        cameraObject.transform.position = Rest;
        camera = cameraObject.transform;
        Host.Step(FrameSeconds);
    }

    private bool AtRest
    {
        // The comparison is exact, so a shake that has not fully faded leaves an offset and fails
        // it.
        get { return camera.position.Equals(Rest) && camera.localEulerAngles.Equals(new Vector3()); }
    }

    [Fact]
    public void AShakeOnceMovesTheCameraAndItSettlesBackToRest()
    {
        CameraShaker.Instance.ShakeOnce(2, 10, 0, 2);
        Run(0.1f);
        Assert.False(AtRest);

        Run(2);
        Assert.True(AtRest);
    }

    [Fact]
    public void ShakeByDistanceIsFullAtThePlayerAndNoneAtDistanceOrBeyond()
    {
        GameObject player = new GameObject("Player");
        ShakeByDistance source = new GameObject("Source").AddComponent<ShakeByDistance>();
        source.Player = player;
        Run(0.1f);
        Assert.False(AtRest);

        // Placing the player exactly at source.Distance checks the boundary, where the shake must
        // already be none.
        player.transform.position = new Vector3(source.Distance, 0, 0);
        Run(0.1f);
        Assert.True(AtRest);
    }

    [Fact]
    public void ShakeOnTriggerShakesOnlyWhileThePlayerIsInsideEachTimeTheyEnter()
    {
        GameObject trigger = new GameObject("Trigger", typeof(ShakeOnTrigger));
        Collider other = new GameObject("Rock", typeof(Collider)).GetComponent<Collider>();
        Collider player = new GameObject("Player", typeof(Collider)).GetComponent<Collider>();
        player.gameObject.tag = "Player";
        Run(1);
        // A collider on an object not tagged Player must leave the camera still.
        trigger.SendMessage("OnTriggerEnter", other);
        Run(1);
        Assert.True(AtRest);

        trigger.SendMessage("OnTriggerEnter", player);
        Run(1);
        Assert.False(AtRest);

        trigger.SendMessage("OnTriggerExit", player);
        Run(1);
        // Right after the exit the camera still moves, and only after a further 2.1 s is it back
        // at rest.
        Assert.False(AtRest);
        Run(2.1f);
        Assert.True(AtRest);

        // Entering again starts a new shake, so the trigger works more than once.
        trigger.SendMessage("OnTriggerEnter", player);
        Run(1);
        Assert.False(AtRest);
    }

    [Fact]
    public void CameraUtilitiesDampTheShortWayRoundAndMultiplyByComponent()
    {
        Vector3 velocity = new Vector3();
        // Damping from 350 toward 10 goes the short way through 360, so the result stays above 350
        // and the velocity is positive.
        Vector3 damped = CameraUtilities.SmoothDampEuler(new Vector3(350, 0, 0), new Vector3(10, 0, 0), ref velocity, 0.1f);

        Assert.InRange(damped.x, 350.01f, 370);
        Assert.True(velocity.x > 0);
        // (1,2,3) times (2,2,0), taken component by component, gives (2,4,0).
        Assert.Equal(new Vector3(2, 4, 0), CameraUtilities.MultiplyVectors(new Vector3(1, 2, 3), new Vector3(2, 2, 0)));
    }
}
