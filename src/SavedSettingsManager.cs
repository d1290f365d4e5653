/*
 * Keeps the game's saved preferences in memory, mirrored in Unity PlayerPrefs. The constructor
 * loads every value once through GetSavedSettings, and after that the getters read only the cached
 * fields. Each setter updates its field, writes it under a key named like the property, and calls
 * PlayerPrefs.Save straight away. Booleans are stored as the integers 1 or 0 through Convert.
 */
using UnityEngine;
using System;

public class SavedSettingsManager
{
    private bool music;
    private bool soundEffects;
    private bool vibrate;
    private float playerLastDraw1Seconds;
    private float playerLastDraw2Seconds;
    private float playerLastDraw3Seconds;
    private bool playerWonLastDraw;
    private bool is1PlayerFirstTimePlay;

    private int player1Character;
    private int player2Character;

    /// <summary>
    /// Values are read only here, so another instance's later changes are not seen, because the
    /// getters never reread PlayerPrefs.
    /// </summary>
    public SavedSettingsManager()
    {
        GetSavedSettings();
    }

    public bool Music
    {
        get { return music; }
        set
        {
            music = value;
            // PlayerPrefs has no boolean type, so Convert.ToInt32 stores true as 1 and false as 0.
            PlayerPrefs.SetInt("Music", Convert.ToInt32(music));
            // Saving on every set writes the change to disk at once, so it is kept even if the app
            // is killed before it quits normally.
            PlayerPrefs.Save();
        }
    }

    public bool SoundEffects
    {
        get { return soundEffects; }
        set
        {
            soundEffects = value;
            PlayerPrefs.SetInt("SoundEffects", Convert.ToInt32(soundEffects));
            PlayerPrefs.Save();
        }
    }

    public bool Vibrate
    {
        get { return vibrate; }
        set
        {
            vibrate = value;
            PlayerPrefs.SetInt("Vibrate", Convert.ToInt32(vibrate));
            PlayerPrefs.Save();
        }
    }


    public float PlayerLastDraw1Seconds
    {
        get { return playerLastDraw1Seconds; }
        set
        {
            playerLastDraw1Seconds = value;
            PlayerPrefs.SetFloat("PlayerLastDraw1Seconds", playerLastDraw1Seconds);
            PlayerPrefs.Save();
        }
    }

    public float PlayerLastDraw2Seconds
    {
        get { return playerLastDraw2Seconds; }
        set
        {
            playerLastDraw2Seconds = value;
            PlayerPrefs.SetFloat("PlayerLastDraw2Seconds", playerLastDraw2Seconds);
            PlayerPrefs.Save();
        }
    }

    public float PlayerLastDraw3Seconds
    {
        get { return playerLastDraw3Seconds; }
        set
        {
            playerLastDraw3Seconds = value;
            PlayerPrefs.SetFloat("PlayerLastDraw3Seconds", playerLastDraw3Seconds);
            PlayerPrefs.Save();
        }
    }

    public bool PlayerWonLastDraw
    {
        get { return playerWonLastDraw; }
        set
        {
            playerWonLastDraw = value;
            PlayerPrefs.SetInt("PlayerWonLastDraw", Convert.ToInt32(playerWonLastDraw));
            PlayerPrefs.Save();
        }
    }

    public bool Is1PlayerFirstTimePlay
    {
        get { return is1PlayerFirstTimePlay; }
        set
        {
            is1PlayerFirstTimePlay = value;
            PlayerPrefs.SetInt("Is1PlayerFirstTimePlay", Convert.ToInt32(is1PlayerFirstTimePlay));
            PlayerPrefs.Save();
        }
    }

    public int Player1Character
    {
        get { return player1Character; }
        set 
        { 
          player1Character = value; 
          PlayerPrefs.SetInt("Player1Character", player1Character);
          PlayerPrefs.Save();
        }
    }

        public int Player2Character
    {
        get { return player2Character; }
        set 
        { 
          player2Character = value; 
          PlayerPrefs.SetInt("Player2Character", player2Character);
          PlayerPrefs.Save();
        }
    }

    private void GetSavedSettings()
    {
        // Missing keys default to 1, so music, sound effects and vibration start on;
        // Convert.ToBoolean treats any nonzero stored int as true.
        music = Convert.ToBoolean(PlayerPrefs.GetInt("Music", 1));
        soundEffects = Convert.ToBoolean(PlayerPrefs.GetInt("SoundEffects", 1));
        vibrate = Convert.ToBoolean(PlayerPrefs.GetInt("Vibrate", 1));
        // The three draw times fall back to DrawManager.DefaultBotLastDrawSeconds until a value
        // has been saved.
        playerLastDraw1Seconds = PlayerPrefs.GetFloat("PlayerLastDraw1Seconds", DrawManager.DefaultBotLastDrawSeconds);
        playerLastDraw2Seconds = PlayerPrefs.GetFloat("PlayerLastDraw2Seconds", DrawManager.DefaultBotLastDrawSeconds);
        playerLastDraw3Seconds = PlayerPrefs.GetFloat("PlayerLastDraw3Seconds", DrawManager.DefaultBotLastDrawSeconds);
        // With no saved value, the player counts as not having won the last draw.
        playerWonLastDraw = Convert.ToBoolean(PlayerPrefs.GetInt("PlayerWonLastDraw", 0));
        // Defaults to true, so a fresh install counts as a first one-player play until something
        // sets it false.
        is1PlayerFirstTimePlay = Convert.ToBoolean(PlayerPrefs.GetInt("Is1PlayerFirstTimePlay", 1));
        // Both character choices default to 0 when nothing is stored.
        player1Character = PlayerPrefs.GetInt("Player1Character", 0);
        player2Character = PlayerPrefs.GetInt("Player2Character", 0);
    }
}
