using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each part of the game, played through MainManager in the example's scene as a player would.
/// </summary>
public class GameplayTests : GameTest
{
    /// <summary>
    /// In the one-player match player 1 picks the next character, the Cowgirl, so the winner's
    /// speech must be one of these phrases.
    /// </summary>
    private static readonly string[] CowgirlPhrases =
    {
        "'This place ain't big enough for the both of us!'",
        "'Yeee-haw!'",
        "'I'm the fastest soaker in the West!'"
    };

    private bool OnMenu
    {
        // The menu counts as shown when the one-player button is visible and the players are
        // hidden.
        get { return Game.Play1PlayerButton.gameObject.activeInHierarchy && !Game.Players.activeSelf; }
    }

    [Fact]
    public void TheGameStartsOnTheMenu()
    {
        StartGame();

        Assert.True(Game.LogoImage.gameObject.activeInHierarchy);
        Assert.All(new[] { Game.Play1PlayerButton, Game.Play2PlayerButton, Game.TutorialButton, Game.PracticeButton, Game.SendFeedbackButton, Game.SettingsButton },
            button => Assert.True(button.gameObject.activeInHierarchy && button.interactable));
        Assert.EndsWith("Version 0.1.0-alpha", Game.CreditsText.text);
        // An X on a toggle marks that setting as on, and music is on by default.
        Assert.Equal("X", Game.SettingsPanel_MusicToggleButton.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.True(Game.MenuMusicAudioSource.isPlaying);
        Assert.False(Game.Players.activeSelf || Game.Props.activeSelf || Game.Badges.activeSelf);
    }

    [Fact]
    public void AOnePlayerMatchIsWonByTheFasterDrawAndEndsBackOnTheMenu()
    {
        StartGame();
        Click("Play1PlayerButton");
        Assert.Equal("Select player", Instruction);
        Click("Player1SelectNextCharacterButton");
        // The first OK click starts the button's animation and makes it not interactable, so an
        // immediate second click is refused with that message.
        Scene.Click("OKButton");
        Assert.Equal("OKButton is not interactable", Scene.Click("OKButton"));
        // This lets the button's animation finish before waiting for READY.
        Run(0.3f);
        RunUntil(() => Instruction == "READY...");
        float ready = Time.time;
        Assert.Equal("You", Game.Player1LabelText.text);
        Assert.Equal("Computer", Game.Player2LabelText.text);

        GameObject[] badges = { Game.Player1_Badge1, Game.Player1_Badge2 };
        for (int point = 0; point < 3; point++)
        {
            RunUntil(() => Instruction == "DRAW!");
            // For the first point only, DRAW! must come 3 to 6.1 s after READY.
            Assert.True(point > 0 || Time.time - ready >= 3 && Time.time - ready <= 6.1f);
            // A tap on the left half shoots for player 1. The extra frame lets the camera shake
            // and the splash on player 2, the Fireman, start.
            Tap(true);
            Host.Step(FrameSeconds);
            Assert.NotEqual(GameScene.CameraPosition, Game.MainCamera.transform.position);
            Assert.Contains("[effect] Players/FiremanPrefab(Clone)/WaterSplash", Output);
            if (point < 2)
            {
                // Waiting 2.05 s lets the point finish, so its badge lights and the saved draw
                // speed shows with two decimals.
                Run(2.05f);
                Assert.True(Lit(badges[point]));
                Assert.Equal(string.Format("Draw speed: {0:F2} seconds", new SavedSettingsManager().PlayerLastDraw3Seconds), Game.SubInstructionText.text);
            }
        }
        // The winning third point plays at a time scale of 0.3 while the Fireman falls, and normal
        // speed returns with the win text.
        Assert.Equal(0.3f, Time.timeScale);
        Assert.Contains("[anim] Players/FiremanPrefab(Clone): FallingRight", Output);

        RunUntil(() => Instruction == "YOU WIN!");
        Assert.Equal(1f, Time.timeScale);
        RunUntil(() => Game.SubInstructionText.text == "Click anywhere to continue");
        Assert.Contains(Game.Player1SpeechText.text, CowgirlPhrases);
        // A tap after the win text goes straight back to the menu, and the last clicks check that
        // a new match can start.
        Tap(false);
        Assert.True(OnMenu);
        Click("Play1PlayerButton");
        Click("OKButton");
    }

    [Fact]
    public void AtTwoAllItIsMatchPointAndTheComputerWinsTheThirdPointInSlowMotion()
    {
        StartGame();
        Click("Play1PlayerButton");
        Click("OKButton");
        // The player wins the first two points, and the computer draws unopposed on the next two,
        // which makes the score 2-2.
        for (int point = 0; point < 4; point++)
        {
            RunUntil(() => Instruction == "DRAW!");
            if (point < 2)
            {
                Tap(true);
            }
            // The point is decided once the instruction moves off DRAW!.
            RunUntil(() => Instruction != "DRAW!");
        }
        RunUntil(() => Instruction == "MATCH POINT!");
        RunUntil(() => Instruction == "NO PRESSURE...");
        RunUntil(() => Instruction == "DRAW!");
        RunUntil(() => Instruction != "DRAW!");

        Assert.Equal(0.3f, Time.timeScale);
        Assert.Contains("[anim] Players/FiremanPrefab(Clone): FallingLeft", Output);
        RunUntil(() => Instruction == "COMPUTER WINS!");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(2, Output.Split('\n').Count(line => line == "[vibrate]"));
        Assert.True(Lit(Game.Player2_Badge3));
        // A computer win is saved as the player not having won the last draw.
        Assert.False(new SavedSettingsManager().PlayerWonLastDraw);
    }

    [Fact]
    public void ATapBeforeTheBarkMissesAndThatSideCannotShootThisPoint()
    {
        StartGame();
        Click("Play1PlayerButton");
        Click("OKButton");
        // A tap before the point's READY does nothing, and no miss is shown.
        Tap(true);
        Assert.DoesNotContain("MISSED", Output);

        RunUntil(() => Instruction == "READY...");
        Run(2);
        // Two seconds into READY is before DRAW!, which comes no sooner than 3 s, so this tap
        // misses.
        Tap(true);
        Assert.Equal("YOU MISSED!", Instruction);
        RunUntil(() => Instruction == "DRAW!");
        // Player 1 has already missed, so this tap at DRAW! has no effect and the computer takes
        // the point.
        Tap(true);
        RunUntil(() => Instruction != "DRAW!");
        Run(2.05f);

        Assert.True(Lit(Game.Player2_Badge1));
        Assert.False(Lit(Game.Player1_Badge1));
    }

    [Fact]
    public void ATwoPlayerMatchReplaysAPointBothMissedAndIsWonByPlayer2WithNoVibrationWhenItIsOff()
    {
        // Vibration is switched off in the saved settings before the game starts.
        new SavedSettingsManager().Vibrate = false;
        StartGame();
        Click("Play2PlayerButton");
        Assert.Equal("Select players", Instruction);
        Click("OKButton");
        RunUntil(() => Instruction == "READY...");
        Run(2);
        // Both sides tap early: the instruction names player 1, then both players, and the point
        // is played again with no score.
        Tap(true);
        Assert.Equal("PLAYER 1 MISSED!", Instruction);
        Tap(false);
        Assert.Equal("BOTH PLAYERS MISSED!", Instruction);
        RunUntil(() => Instruction == "READY...");

        for (int point = 0; point < 3; point++)
        {
            RunUntil(() => Instruction == "DRAW!");
            // Tapping the right half first makes player 2 the faster draw each time.
            Tap(false);
            Tap(true);
        }
        RunUntil(() => Instruction == "PLAYER 2 WINS!");
        Assert.DoesNotContain("[vibrate]", Output);
        Assert.True(Lit(Game.Player2_Badge3));
        Assert.False(Lit(Game.Player1_Badge1));
        // A two-player match leaves the first-play flag set, and practice does the same.
        Assert.True(new SavedSettingsManager().Is1PlayerFirstTimePlay);
    }

    [Fact]
    public void TheTutorialWalksThroughOneShotAndReturnsToTheMenu()
    {
        StartGame();
        Click("TutorialButton");
        string[] intros =
        {
            "You have been challenged to a water pistol duel",
            "The fastest draw wins",
            "The loser gets drenched!",
            "When the dog barks, click ANYWHERE on your side of the screen",
            "Warning: Draw before the dog barks and you will miss. You only get one shot!"
        };
        foreach (string intro in intros)
        {
            // Each intro is checked after 0.6 s, then a tap on either half moves on. Only the
            // fourth intro lights player 1's half.
            Run(0.6f);
            Assert.Equal(intro, Instruction);
            Assert.Equal("Click anywhere to continue", Game.SubInstructionText.text);
            Assert.Equal(intro == intros[3], Game.Player1HighlightImage.gameObject.activeSelf && Game.Player1HighlightImage.color.a > 0);
            Tap(false);
        }
        Assert.Equal("READY...", Instruction);
        float ready = Time.time;
        Run(0.5f);
        int before = Output.Length;
        Tap(true);
        // An early tap in the tutorial prints nothing, whereas in a match it counts as a miss.
        Assert.Equal(before, Output.Length);
        RunUntil(() => Instruction == "DRAW!");
        // The tutorial's DRAW! comes 3 s after READY, to within a tenth of a second.
        Assert.Equal(3, Time.time - ready, 1);
        Tap(false);
        // A tap on the right half leaves the tutorial's point open.
        Assert.Equal("DRAW!", Instruction);
        Tap(true);
        before = Output.Length;
        Tap(true);
        // A second tap after the shot adds no output, because each side has one shot per point.
        Assert.Equal(before, Output.Length);
        Run(2.05f);

        Assert.True(Lit(Game.Player1_Badge1));
        Assert.Equal("Excellent!", Instruction);
        Tap(false);
        Assert.True(OnMenu);
    }

    [Fact]
    public void PracticeShowsTheDrawSpeedWithNoScoreUntilTheXButton()
    {
        StartGame();
        Click("PracticeButton");
        Assert.Equal("Select player", Instruction);
        // Practice offers only player 1's character choice and shows no badges.
        Assert.False(Game.Player2SelectNextCharacterButton.gameObject.activeInHierarchy);
        Click("OKButton");
        Assert.False(Game.Badges.activeSelf);
        RunUntil(() => Instruction == "READY...");
        Run(2);
        Tap(true);
        Assert.Equal("YOU MISSED!", Instruction);
        RunUntil(() => Instruction == "READY...");

        RunUntil(() => Instruction == "DRAW!");
        Tap(true);
        Run(2.05f);
        Assert.StartsWith("Draw speed: ", Game.SubInstructionText.text);
        Assert.Contains("[anim] Players/PlayerPractice: Shot", Output);
        Assert.True(new SavedSettingsManager().Is1PlayerFirstTimePlay);

        // Only the X button ends practice.
        Click("ExitGameButton");
        Assert.True(OnMenu);
    }

    [Fact]
    public void TheCharacterArrowsStepThroughTheCharactersAndTheChoiceIsSaved()
    {
        StartGame();
        Click("Play2PlayerButton");
        // The first player 2 object is kept so the test can check it is hidden once another
        // character replaces it.
        GameObject fireman = Game.Player2;
        Click("Player2SelectNextCharacterButton");

        Assert.Equal("Cowgirl", Game.Player2LabelText.text);
        Assert.Equal("CowgirlPrefab(Clone)", Game.Player2.name);
        Assert.False(fireman.activeInHierarchy);
        Assert.True(Game.Player2.GetComponent<SpriteRenderer>().flipX);
        // The Cowgirl is the last choice, so next is disabled and previous is enabled.
        Assert.False(Game.Player2SelectNextCharacterButton.interactable);
        Assert.True(Game.Player2SelectPreviousCharacterButton.interactable);
        Click("Player1SelectNextCharacterButton");
        Click("Player1SelectPreviousCharacterButton");
        Assert.Equal("Fireman", Game.Player1LabelText.text);
        Assert.False(Game.Player1SelectPreviousCharacterButton.interactable);

        // After a restart both saved character choices come back.
        StartGame();
        Click("Play2PlayerButton");
        Assert.Equal("Cowgirl", Game.Player2LabelText.text);
        Assert.Equal("Fireman", Game.Player1LabelText.text);
    }

    [Fact]
    public void TheSettingsTogglesFlipSaveAndRelabelAndEscapeClosesThePanel()
    {
        StartGame();
        Click("SettingsButton");
        Assert.True(Game.SettingsPanel.activeSelf);
        Click("SettingsPanel_MusicToggleButton");
        Assert.False(Game.MenuMusicAudioSource.isPlaying);
        Click("SettingsPanel_SoundEffectsToggleButton");
        int before = Output.Length;
        Click("SettingsPanel_VibrateToggleButton");
        // Sound effects are already off by this click, so the vibrate toggle makes no [sound]
        // line.
        Assert.DoesNotContain("[sound]", Output.Substring(before));
        Host.PressKey(KeyCode.Escape);
        Run(0.3f);
        Assert.False(Game.SettingsPanel.activeSelf);

        StartGame();
        // Empty toggle labels after the restart show all three settings saved as off.
        Assert.All(new[] { Game.SettingsPanel_MusicToggleButton, Game.SettingsPanel_SoundEffectsToggleButton, Game.SettingsPanel_VibrateToggleButton },
            toggle => Assert.Equal(string.Empty, toggle.GetComponentInChildren<UnityEngine.UI.Text>().text));
        Assert.False(Game.MenuMusicAudioSource.isPlaying);
        Click("SettingsButton");
        Click("SettingsPanel_MusicToggleButton");
        Assert.True(Game.MenuMusicAudioSource.isPlaying);
        Assert.Equal("X", Game.SettingsPanel_MusicToggleButton.GetComponentInChildren<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void SendFeedbackOpensAMailWithThisMachinesDetails()
    {
        StartGame();
        Click("SendFeedbackButton");

        // Exactly one [url] line must be printed: the mailto link passed to OpenURL.
        string url = Output.Split('\n').Single(line => line.StartsWith("[url] "));
        Assert.StartsWith("[url] mailto:" + MainManager.FeedbackEmailAddress + "?subject=" + MainManager.FeedbackEmailSubject + "&body=", url);
        Assert.Contains("Device model: " + SystemInfo.deviceModel + ".", url);
        Assert.Contains("Device type: Desktop.", url);
        Assert.Contains("Operating System: " + SystemInfo.operatingSystem + ".", url);
        Assert.Contains("Game version: 0.1.0-alpha.", url);
    }

    [Fact]
    public void EscapeOnTheMenuAsksToExitAndYesQuits()
    {
        StartGame();
        // Escape on the menu opens the exit panel. No closes it without quitting, and Yes requests
        // the quit.
        Host.PressKey(KeyCode.Escape);
        Host.Step(FrameSeconds);
        Assert.True(Game.ExitPanel.activeSelf);
        Click("ExitPanelNoButton");
        Assert.False(Game.ExitPanel.activeSelf);
        Assert.False(Host.QuitRequested);

        Host.PressKey(KeyCode.Escape);
        Host.Step(FrameSeconds);
        Click("ExitPanelYesButton");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void TheTumbleweedRollsAtARandomSpeedOnceShown()
    {
        StartGame();
        // On the menu the tumbleweed keeps speed 1 for a full loop. Once a match starts, one loop
        // gives it a random speed from 0.5 to 2.
        Run(TumbleweedRollAnimation.LoopSeconds + 0.1f);
        Assert.Equal(1, Scene.TumbleweedAnimator.speed);

        Click("Play1PlayerButton");
        Run(TumbleweedRollAnimation.LoopSeconds);
        Assert.NotEqual(1, Scene.TumbleweedAnimator.speed);
        Assert.InRange(Scene.TumbleweedAnimator.speed, 0.5f, 2);
    }
}
