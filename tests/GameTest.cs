using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the engine stand-in afresh, over its own saved-settings file, with the console
/// captured, and steps frames in simulated time.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected const float FrameSeconds = 0.02f;

    private readonly string settingsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;

    protected GameScene Scene;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable(PlayerPrefs.FileVariable, settingsFile);
        Console.SetOut(output);
        Host.Reset();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(settingsFile);
    }

    protected MainManager Game
    {
        get { return Scene.Manager; }
    }

    protected string Output
    {
        get { return output.ToString(); }
    }

    protected string Instruction
    {
        get { return Game.InstructionText.text; }
    }

    /// <summary>
    /// Starts the game as the example does; called again, it is a restart over the same saved
    /// settings.
    /// </summary>
    protected void StartGame()
    {
        Host.Reset();
        Scene = GameScene.Build();
        Host.Step(0);
    }

    protected static void Run(float seconds)
    {
        for (float time = 0; time < seconds; time += FrameSeconds)
        {
            Host.Step(FrameSeconds);
        }
    }

    protected static void RunUntil(Func<bool> condition, float maxSeconds = 30)
    {
        for (float time = 0; !condition(); time += FrameSeconds)
        {
            Assert.True(time < maxSeconds, "timed out");
            Host.Step(FrameSeconds);
        }
    }

    /// <summary>
    /// Clicks a button and lets its 0.2 s animation play out before its action.
    /// </summary>
    protected void Click(string button)
    {
        Assert.Null(Scene.Click(button));
        Run(0.3f);
    }

    protected static void Tap(bool leftHalf)
    {
        Host.Press(new Vector3(leftHalf ? 480 : 1440, 540, 0));
        Host.Step(FrameSeconds);
    }

    protected static bool Lit(GameObject badge)
    {
        return badge.GetComponent<SpriteRenderer>().color.a == 1;
    }
}
