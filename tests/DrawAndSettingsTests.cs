using UnityEngine;
using Xunit;

public class DrawAndSettingsTests : GameTest
{
    /// <summary>
    /// The times come oldest first, so a whole sequence can be checked in one assert.
    /// </summary>
    private static float[] Draws(SavedSettingsManager settings)
    {
        return new[] { settings.PlayerLastDraw1Seconds, settings.PlayerLastDraw2Seconds, settings.PlayerLastDraw3Seconds };
    }

    [Fact]
    public void TheFirstDrawFillsAllThreeSlotsAndLaterDrawsPushOutTheOldest()
    {
        SavedSettingsManager settings = new SavedSettingsManager();
        DrawManager drawManager = new DrawManager(settings);

        // On a first-time play the first save fills all three slots and clears the first-play
        // flag. Each later save shifts the slots left and puts the new time in slot 3.
        drawManager.SavePlayerLastDraw(0.5f);
        Assert.Equal(new[] { 0.5f, 0.5f, 0.5f }, Draws(settings));
        Assert.False(settings.Is1PlayerFirstTimePlay);

        drawManager.SavePlayerLastDraw(0.6f);
        drawManager.SavePlayerLastDraw(0.7f);
        drawManager.SavePlayerLastDraw(0.4f);
        Assert.Equal(new[] { 0.6f, 0.7f, 0.4f }, Draws(settings));
    }

    [Fact]
    public void TheBotDrawsInTheAverageTimeAdjustedForTheLastResultTimesARandomFactor()
    {
        SavedSettingsManager settings = new SavedSettingsManager();
        DrawManager drawManager = new DrawManager(settings);

        // First play: the saved draws as they are.
        Assert.InRange(drawManager.GetBotDrawSeconds(), 0.8f * 0.9f, 0.8f * 1.1f);
        // Asking for the bot time on a first play leaves the saved draws as they were.
        Assert.Equal(new[] { 0.8f, 0.8f, 0.8f }, Draws(settings));

        drawManager.SavePlayerLastDraw(0.9f);
        drawManager.SavePlayerLastDraw(0.8f);
        drawManager.SavePlayerLastDraw(0.7f);
        settings.PlayerWonLastDraw = true;
        // The 0.0001 margins on both ends absorb float rounding in the product with the random
        // factor.
        Assert.InRange(drawManager.GetBotDrawSeconds(), 0.79f * 0.9f - 0.0001f, 0.79f * 1.1f + 0.0001f);
        // Asking for the bot time also rewrites the third saved draw, and the new value depends on
        // the last result: 0.69 after a player win, 0.72 after a loss.
        Assert.Equal(0.69f, settings.PlayerLastDraw3Seconds, 4);

        settings.PlayerWonLastDraw = false;
        Assert.InRange(drawManager.GetBotDrawSeconds(), 0.82f * 0.9f - 0.0001f, 0.82f * 1.1f + 0.0001f);
        Assert.Equal(0.72f, settings.PlayerLastDraw3Seconds, 4);
    }

    [Fact]
    public void TheBotDrawTimeIsNeverNegative()
    {
        SavedSettingsManager settings = new SavedSettingsManager();
        DrawManager drawManager = new DrawManager(settings);
        // A draw time this small, followed by a player win, is the case the test name covers: the
        // bot time stays positive, near 0.006.
        drawManager.SavePlayerLastDraw(0.004f);
        settings.PlayerWonLastDraw = true;

        Assert.InRange(drawManager.GetBotDrawSeconds(), 0.006f * 0.9f - 0.0001f, 0.006f * 1.1f + 0.0001f);
    }

    [Fact]
    public void SettingsHaveTheirDefaultsWhenNothingIsSaved()
    {
        SavedSettingsManager settings = new SavedSettingsManager();

        Assert.True(settings.Music && settings.SoundEffects && settings.Vibrate && settings.Is1PlayerFirstTimePlay);
        Assert.Equal(new[] { 0.8f, 0.8f, 0.8f }, Draws(settings));
        Assert.False(settings.PlayerWonLastDraw);
        Assert.Equal(0, settings.Player1Character);
        Assert.Equal(0, settings.Player2Character);
    }

    [Fact]
    public void EverySettingIsReadBackByANewInstanceAfterARestart()
    {
        SavedSettingsManager settings = new SavedSettingsManager();
        settings.Music = false;
        settings.SoundEffects = false;
        settings.Vibrate = false;
        settings.Is1PlayerFirstTimePlay = false;
        settings.PlayerLastDraw1Seconds = 0.1f;
        settings.PlayerLastDraw2Seconds = 0.2f;
        settings.PlayerLastDraw3Seconds = 0.3f;
        settings.PlayerWonLastDraw = true;
        settings.Player1Character = 1;
        settings.Player2Character = 1;

        // Host.Reset stands for a restart, and a new instance must then read back every value set
        // above.
        Host.Reset();
        SavedSettingsManager restarted = new SavedSettingsManager();

        Assert.False(restarted.Music || restarted.SoundEffects || restarted.Vibrate || restarted.Is1PlayerFirstTimePlay);
        Assert.Equal(new[] { 0.1f, 0.2f, 0.3f }, Draws(restarted));
        Assert.True(restarted.PlayerWonLastDraw);
        Assert.Equal(1, restarted.Player1Character);
        Assert.Equal(1, restarted.Player2Character);
    }
}
