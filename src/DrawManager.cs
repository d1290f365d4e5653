/*
 * Works out how long the bot waits before unsheathing, from a rolling history of the player's last
 * three draw times held in the saved settings. SavePlayerLastDraw shifts each new time into the
 * three slots. GetBotDrawSeconds averages them, nudges the stored times down after a player win or
 * up after a loss, and scales the average by a random factor between 0.9 and 1.1. Both methods
 * read and write the same settings object, so every nudge carries into later averages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class DrawManager
{
    public const float DefaultBotLastDrawSeconds = 0.8f;

    /// <summary>
    /// Subtracted from each stored time after a player win, so the average drops by exactly 0.01 s.
    /// </summary>
    private const float BotDrawDecreaseSeconds = 0.01f;

    /// <summary>
    /// Added to each stored time after a player loss; three times the win step, so the bot eases
    /// off faster than it tightens.
    /// </summary>
    private const float BotDrawIncreaseSeconds = 0.03f;

    /// <summary>
    /// The random multiplier is drawn from 1 minus this value to 1 plus this value.
    /// </summary>
    private const float BotDrawRandomFactor = 0.1f;

    /// <summary>
    /// Holds the three draw slots, the first-play flag and the last duel result; it is passed in,
    /// not created here.
    /// </summary>
    private SavedSettingsManager savedSettingsManager;

    public DrawManager(SavedSettingsManager passedSavedSettingsManager)
    {
        this.savedSettingsManager = passedSavedSettingsManager;

        SetupForTesting();
    }

    private void SetupForTesting()
    {
    }

    /// <summary>
    /// On first play all three slots take the new time, so the average equals it. After that slot 1
    /// drops out and the new time enters slot 3: 0.9, 0.8, 0.7 followed by 0.6 becomes 0.8, 0.7,
    /// 0.6.
    /// </summary>
    public void SavePlayerLastDraw(float playerLastDrawSeconds)
    {
        if (this.savedSettingsManager.Is1PlayerFirstTimePlay)
        {
            this.savedSettingsManager.PlayerLastDraw1Seconds = playerLastDrawSeconds;
            this.savedSettingsManager.PlayerLastDraw2Seconds = playerLastDrawSeconds;
            this.savedSettingsManager.PlayerLastDraw3Seconds = playerLastDrawSeconds;
            this.savedSettingsManager.Is1PlayerFirstTimePlay = false;
        }
        else
        {
            this.savedSettingsManager.PlayerLastDraw1Seconds = this.savedSettingsManager.PlayerLastDraw2Seconds;
            this.savedSettingsManager.PlayerLastDraw2Seconds = this.savedSettingsManager.PlayerLastDraw3Seconds;
            this.savedSettingsManager.PlayerLastDraw3Seconds = playerLastDrawSeconds;
        }
    }

    private bool IsFirstTimePlay()
    {
        if (this.savedSettingsManager.PlayerLastDraw1Seconds == DefaultBotLastDrawSeconds &&
            this.savedSettingsManager.PlayerLastDraw2Seconds == DefaultBotLastDrawSeconds &&
            this.savedSettingsManager.PlayerLastDraw3Seconds == DefaultBotLastDrawSeconds)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the seconds the bot will take to unsheathe the sword.
    /// It is calculated based on the average of the 3 last times the player took to unsheathe the sword.
    /// If the player won the last duel, the average is shortened. The saved time is also shortened.
    /// If the player lost the last duel, the average is increased. The saved time is also increased.
    /// savedSettingsManager.PlayerWonLastDraw is used to determine this.
    /// </summary>
    public float GetBotDrawSeconds()
    {
        // Gathers the debug lines so they go out as one log entry at the end.
        StringBuilder debugText = new StringBuilder();

        List<double> playerLastDrawSeconds = new List<double>()
        {
            savedSettingsManager.PlayerLastDraw1Seconds,
            savedSettingsManager.PlayerLastDraw2Seconds,
            savedSettingsManager.PlayerLastDraw3Seconds
        };

        // Unadjusted average; on first play it goes on to the random step unchanged.
        float playerLastDrawSecondsAvg = (float)playerLastDrawSeconds.Average();

        string tmpDebugStr = string.Format("PlayerLastDrawSeconds: {0}, {1}, {2}. Avg: {3}",
            playerLastDrawSeconds[0].ToString("F2"),
            playerLastDrawSeconds[1].ToString("F2"),
            playerLastDrawSeconds[2].ToString("F2"),
            playerLastDrawSecondsAvg.ToString("F2"));
        debugText.AppendLine(tmpDebugStr);

        if (savedSettingsManager.Is1PlayerFirstTimePlay)
        {
            tmpDebugStr = "Is1PlayerFirstTimePlay: true";
        }
        else
        {
            bool playerWonLastDraw = savedSettingsManager.PlayerWonLastDraw;

            tmpDebugStr = string.Format("playerWonLastDraw: {0}", playerWonLastDraw.ToString());

            string tmpMathChar = string.Empty;
            float tmpMoveFactor = 0;
            // Every slot moves by the same step, so the average moves by that step too: 0.8, 0.8,
            // 0.8 after a win become 0.79 each. The changes are written back to the settings, so
            // they build up over calls.
            if (playerWonLastDraw)
            {
                savedSettingsManager.PlayerLastDraw1Seconds -= BotDrawDecreaseSeconds;
                savedSettingsManager.PlayerLastDraw2Seconds -= BotDrawDecreaseSeconds;
                savedSettingsManager.PlayerLastDraw3Seconds -= BotDrawDecreaseSeconds;
                tmpMathChar = "-";
                tmpMoveFactor = BotDrawDecreaseSeconds;
            }
            else
            {
                savedSettingsManager.PlayerLastDraw1Seconds += BotDrawIncreaseSeconds;
                savedSettingsManager.PlayerLastDraw2Seconds += BotDrawIncreaseSeconds;
                savedSettingsManager.PlayerLastDraw3Seconds += BotDrawIncreaseSeconds;
                tmpMathChar = "+";
                tmpMoveFactor = BotDrawIncreaseSeconds;
            }

            // Rebuilt from the settings so the new average includes the nudge.
            playerLastDrawSeconds = new List<double>()
            {
                savedSettingsManager.PlayerLastDraw1Seconds,
                savedSettingsManager.PlayerLastDraw2Seconds,
                savedSettingsManager.PlayerLastDraw3Seconds
            };

            playerLastDrawSecondsAvg = (float)playerLastDrawSeconds.Average();

            tmpDebugStr += string.Format(". New PlayerLastDrawSeconds ({0}{1}): {2}, {3}, {4}. Avg: {5}",
                tmpMathChar, // 0
                tmpMoveFactor.ToString("F2"), // 1
                playerLastDrawSeconds[0].ToString("F2"), // 2
                playerLastDrawSeconds[1].ToString("F2"), // 3
                playerLastDrawSeconds[2].ToString("F2"), // 4
                playerLastDrawSecondsAvg.ToString("F2") // 5
                );
        }

        // Repeated wins keep subtracting from the stored times and can push the average below
        // zero; taking the absolute value keeps the returned delay non-negative.
        playerLastDrawSecondsAvg = Mathf.Abs(playerLastDrawSecondsAvg);

        #region Generate random factor
        float randomMin = 1 - BotDrawRandomFactor;
        float randomMax = 1 + BotDrawRandomFactor;
        // For example, an average of 0.8 with a factor of 1.05 gives 0.84.
        float randomFactor = UnityEngine.Random.Range(randomMin, randomMax);
        playerLastDrawSecondsAvg *= randomFactor;
        #endregion

        tmpDebugStr += string.Format(" * random factor {0} = {1}", randomFactor.ToString("F2"), playerLastDrawSecondsAvg.ToString("F2"));
        debugText.AppendLine(tmpDebugStr);

        Debug.Log(debugText.ToString());

        return playerLastDrawSecondsAvg;
    }
}
