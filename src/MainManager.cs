/*
 * Runs a reaction-time duel game from one Unity component: a menu, character selection, one- and
 * two-player matches, a practice mode against a target and a step-by-step tutorial. Button click
 * handlers play a sound and a short scale animation through coroutines, then call an action method
 * that changes GameState and shows or hides UI. A point moves from InitialiseNewPoint through
 * Standby, SetReady and Draw, while Update polls the mouse and turns clicks into early misses or
 * shots depending on LevelState. Shots schedule score increments, which lead either to the next
 * point or to ShowGameOver, and from there back to the menu through InitialiseLevel. Timing,
 * scores and running coroutines live in shared fields, so each phase stops the coroutines it
 * replaces before starting new ones.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using EZCameraShake;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Expects the public fields to be wired in the Unity inspector; Start reads the Player1 and
/// Player2 positions and the camera size, so those references must exist before the first frame.
/// </summary>
public class MainManager : MonoBehaviour
{
    /// <summary>
    /// Signature of the parameterless actions that run once a button's click animation has
    /// finished.
    /// </summary>
    private delegate void ButtonClickActionDelegate();

    /// <summary>
    /// Top-level mode; HandleInput, ShowPlayers and the scoring coroutines branch on it, and
    /// InitialiseLevel returns it to Menu.
    /// </summary>
    private enum GameState
    {
        Menu,
        Level_1Player,
        Level_2Player,
        Tutorial,
        Practice
    }

    /// <summary>
    /// Phase of the current point in the level modes; HandleInput accepts clicks only in Ready,
    /// Draw and GameOverClickToContinue and drops them in every other phase.
    /// </summary>
    private enum LevelState
    {
        AwaitingCharacterSelection,
        Standby,
        Ready,
        /// <summary>
        /// Set by BothPlayersFiredEarly while the point waits to restart, so clicks in that pause
        /// are ignored.
        /// </summary>
        BothPlayersFiredEarly,
        Draw,
        /// <summary>
        /// Set by the first real shot of a point, so later clicks in the same point are dropped.
        /// </summary>
        PointOver,
        GameOver,
        GameOverClickToContinue
    }

    /// <summary>
    /// Steps of the tutorial, advanced in declared order by IncrementTutorialState, except that
    /// PlayerPlayPrompt is moved on by Draw when the dog barks.
    /// </summary>
    private enum TutorialState
    {
        Intro1,
        Intro2,
        Intro3,
        Intro4,
        Intro5,
        PlayerPlayPrompt,
        PlayerDrawPrompt,
        PlayerShot,
        PlayerScoreIncremented,
        Exit
    }

    public Camera MainCamera;
    public Image LogoImage;
    public Text InstructionText;
    public Text SubInstructionText;
    public Text CreditsText;
    public Text Player1SpeechText;
    public Text Player2SpeechText;
    public Button Play1PlayerButton;
    public Button Play2PlayerButton;
    public Button TutorialButton;
    public Button PracticeButton;
    public Button SendFeedbackButton;
    public Button SettingsButton;
    public GameObject SettingsPanel;
    public GameObject ExitPanel;
    public Button ExitPanelYesButton;
    public Button ExitPanelNoButton;
    public Button SettingsCloseButton;
    public Button SettingsPanel_MusicToggleButton;
    public Button SettingsPanel_SoundEffectsToggleButton;
    public Button SettingsPanel_VibrateToggleButton;
    public Button ExitGameButton;
    public Image Player1HighlightImage;
    public Text Player1LabelText;
    public Text Player2LabelText;
    public Button Player1SelectPreviousCharacterButton;
    public Button Player1SelectNextCharacterButton;
    public Button Player2SelectPreviousCharacterButton;
    public Button Player2SelectNextCharacterButton;
    public Button OKButton;
    public GameObject Players;
    public GameObject Player1;
    public GameObject Player2;
    public GameObject PlayerPractice;
    public GameObject Props;
    public GameObject Player1_Gun;
    public GameObject Player2_Gun;
    public ParticleSystem Player1_WaterSplash;
    public ParticleSystem Player1_WaterDrip;
    public ParticleSystem Player1Gun_WaterShoot;
    public ParticleSystem Player1Gun_WaterDribble;
    public ParticleSystem Player2_WaterSplash;
    public ParticleSystem Player2_WaterDrip;
    public ParticleSystem Player2Gun_WaterShoot;
    public ParticleSystem Player2Gun_WaterDribble;
    public ParticleSystem PlayerPractice_WaterSplash;
    public ParticleSystem PlayerPractice_WaterDrip;
    public AudioSource WaterSplashAudioSource;
    public AudioSource WaterDribbleAudioSource;
    public AudioSource PointAudioSource;
    public AudioSource WinAudioSource;
    public AudioSource DogBarkAudioSource;
    public AudioSource CharacterThudAudioSource;
    public AudioSource SpeechAudioSource;
    public AudioSource ButtonClickAudioSource;
    public AudioSource MenuMusicAudioSource;
    public AudioSource TensionAudioSource;
    public AudioSource ButtonClickNegativeAudioSource;
    public GameObject FiremanPrefab;
    public GameObject CowgirlPrefab;
    public GameObject Badges;
    public GameObject Player1_Badge1;
    public GameObject Player1_Badge2;
    public GameObject Player1_Badge3;
    public GameObject Player2_Badge1;
    public GameObject Player2_Badge2;
    public GameObject Player2_Badge3;
    public ParticleSystem Player1_Badge1_BadgeEffect;
    public ParticleSystem Player1_Badge2_BadgeEffect;
    public ParticleSystem Player1_Badge3_BadgeEffect;
    public ParticleSystem Player2_Badge1_BadgeEffect;
    public ParticleSystem Player2_Badge2_BadgeEffect;
    public ParticleSystem Player2_Badge3_BadgeEffect;
    public Animator Player1Animator;
    public Animator Player2Animator;
    public Animator Player1GunAnimator;
    public Animator Player2GunAnimator;
    public Animator PlayerPracticeAnimator;
    public Animator DogAnimator;

    /// <summary>
    /// Zoom rates are in orthographic size units per second of scaled time; the zoom-in stops once
    /// the size drops below CameraMinOrthographicSize.
    /// </summary>
    const float CameraZoomInSpeed = 0.1f;
    const float CameraZoomOutSpeed = 1f;
    const float CameraMinOrthographicSize = 4f;
    const float HighlightImage_AlphaMax = 0.4f;
    const float HighlightImage_PingPongRate = 0.5f;
    const float GameOverDelayIntervalSeconds = 1f;
    const float ShowGameOverIntervalSeconds = 4f;
    const float StandbyIntervalSeconds = 2f;
    const float StandbyMatchPointMessageIntervalSeconds = 3f;
    const float ShowPointWinIntervalSeconds = 1f;
    const float PauseAfterBothPlayersFiredEarlyIntervalSeconds = 2f;
    const float PauseBeforeIncrementingScoreIntervalSeconds = 2f;
    /// <summary>
    /// Waits built on WaitForSeconds use scaled time, so while a winning shot holds Time.timeScale
    /// at SlowMotionFactor a 0.67 s pause lasts about 2.2 real seconds.
    /// </summary>
    const float PauseBeforePlayerFallIntervalSeconds = 0.67f;
    const float PlayerMissDelayIntervalSeconds = 1f;
    const float PauseBeforeSecondFallIntervalSeconds = 0.33f;
    const float CharacterThudAudioSourceVolume_FirstFall = 1f;
    const float CharacterThudAudioSourceVolume_SecondFall = 0.5f;
    const float PlayerSpeechDelayIntervalSeconds = 2f;
    const float PlayerSpeechWriteCharacterIntervalSeconds = 0.03f;
    /// <summary>
    /// SetReady adds a random extra between the min and max below to this delay, so the bark comes
    /// between 3 and 6 seconds after READY.
    /// </summary>
    const float Draw_InitialDelayIntervalSeconds = 3f;
    const float Draw_RandomDelayMinIntervalSeconds = 0f;
    const float Draw_RandomDelayMaxIntervalSeconds = 3f;
    /// <summary>
    /// Each fade step changes alpha by 0.1, so a full fade takes ten steps spread over its
    /// interval.
    /// </summary>
    const float TextFadeInAlphaIncrement = 0.1f;
    const float TextFadeOutAlphaIncrement = 0.1f;
    const float GameOverTextFadeInIntervalSeconds = 0.3f;
    const float TutorialFadeInIntervalSeconds = 0.5f;
    const float GameOverClickToContinueFadeInIntervalSeconds = 0.5f;
    const float NonWinShotCameraShake_Magnitude = 2f;
    const float NonWinShotCameraShake_Roughness = 10f;
    const float NonWinShotCameraShake_FadeOutTime = 2f;
    const float WinShotCameraShake_Magnitude = 5f;
    const float WinShotCameraShake_Roughness = 10f;
    const float WinShotCameraShake_FadeOutTime = 2f;
    const float CharacterSpeech_PitchRangeMin = 0.5f;
    const float CharacterSpeech_PitchRangeMax = 1.5f;
    const float Button_ScaleUpFactor = 1.05f;
    const float Button_ScaleUpDuration = 0.1f;
    const float Button_ScaleDownDuration = 0.1f;
    const float MenuMusicFadeOutIntervalSeconds = 1.5f;
    /// <summary>
    /// A player who reaches this score wins; LastShotActions treats a shot taken at score 2 as the
    /// winning one because the increment happens later.
    /// </summary>
    const int WinningScore = 3;
    /// <summary>
    /// Time.timeScale applied during the winning shot; CheckIfGameOver puts it back to 1.
    /// </summary>
    const float SlowMotionFactor = 0.3f;
    /// <summary>
    /// Application.version with a suffix chosen by prefix: a version starting "0.1." gains
    /// "-alpha", one starting "0.2." gains "-beta", and any other is returned unchanged.
    /// </summary>
    public string Version
    {
        get
        {
            string gameVersion = Application.version;
            if (gameVersion.StartsWith("0.1."))
            {
                gameVersion += "-alpha";
            } else if (gameVersion.StartsWith("0.2."))
            {
                gameVersion += "-beta";
            }
            return gameVersion;
        }
    }
    /// <summary>
    /// URL-encoded carriage return and line feed, the same sequence FeedbackEmailBody uses to break
    /// lines inside a mailto body.
    /// </summary>
    public const string MailtoLineFeedCarriageReturn = "%0D%0A";
    public const string FeedbackEmailAddress = "support@mail.example";
    public const string FeedbackEmailSubject = "Drench Warfare Feedback";
    /// <summary>
    /// The angle-bracket placeholders are replaced by SendFeedbackButtonActions with device and
    /// version details before the mailto link is opened.
    /// </summary>
    public const string FeedbackEmailBody = "%0D%0A%0D%0A%0D%0ATechnical details: %0D%0ADevice model: <DeviceModel>. %0D%0ADevice type: <DeviceType>. %0D%0AOperating System: <DeviceOperatingSystem>. %0D%0AGame version: <GameVersion>.";
    /// <summary>
    /// Character names indexed by the saved character number; index 0 matches FiremanPrefab and 1
    /// CowgirlPrefab in the Set...Character switches, and the list's bounds decide whether the
    /// previous and next arrows are enabled.
    /// </summary>
    readonly List<string> characters = new List<string>() {
        "Fireman",
        "Cowgirl"
    };
    /// <summary>
    /// Win lines picked at random for character index 0 by GetRandomCharacterPhrase;
    /// cowgirlWinPhrases serves index 1.
    /// </summary>
    readonly List<string> firemanWinPhrases = new List<string>() {
        "'Looks like you couldn't stand the heat!'",
        "'Cool off!'",
        "'It was time to put you out!'"
    };
    readonly List<string> cowgirlWinPhrases = new List<string>() {
        "'This place ain't big enough for the both of us!'",
        "'Yeee-haw!'",
        "'I'm the fastest soaker in the West!'"
    };
    /// <summary>
    /// Score badges are tinted opaque white when earned and half-transparent black when reset.
    /// </summary>
    readonly Color BadgeActiveColor = new Color(1, 1, 1);
    readonly Color BadgeInactiveColor = new Color(0, 0, 0, 0.5f);
    /// <summary>
    /// Spawn points for instantiated characters; Player2's mirrors Player1's across x = 0.
    /// </summary>
    readonly Vector3 Player1Pos = new Vector3(-3.5f, -2f, 0);
    readonly Vector3 Player2Pos = new Vector3(3.5f, -2f, 0);

    SavedSettingsManager savedSettingsManager;
    DrawManager drawManager;
    /// <summary>
    /// Captured at start so ZoomOutCamera knows where to stop.
    /// </summary>
    float cameraInitialOrthographicSize;
    int player1Score;
    int player2Score;
    /// <summary>
    /// Screen-space regions in pixels tested against Input.mousePosition: player 1 owns the left
    /// half, player 2 the area from the centre rightwards, and screenRect the whole screen for
    /// tutorial clicks.
    /// </summary>
    Rect player1ClickRect;
    Rect player2ClickRect;
    Rect screenRect;
    GameState currentGameState;
    LevelState currentLevelState;
    TutorialState currentTutorialState;
    /// <summary>
    /// Seconds Draw waits before the bark; SetReady or the tutorial sets it before Draw starts.
    /// </summary>
    float drawIntervalSeconds;
    /// <summary>
    /// drawTime is stamped at the bark and playerFireTime at the real shot; ShowDrawSpeed subtracts
    /// the two.
    /// </summary>
    DateTime drawTime;
    DateTime playerFireTime;
    /// <summary>
    /// Whether each player has used their one shot in the current point; InitialiseNewPoint clears
    /// both.
    /// </summary>
    bool player1Fired;
    bool player2Fired;
    /// <summary>
    /// Stays true from the first zoom-in through early-miss restarts, so SetReady does not start a
    /// second zoom; StopPlay clears it when a real shot ends the point.
    /// </summary>
    bool cameraZoomingIn;
    /// <summary>
    /// Scene positions of the Player1 and Player2 objects present at start, restored by
    /// InitialiseLevel.
    /// </summary>
    Vector3 player1_StartingPos;
    Vector3 player2_StartingPos;
    /// <summary>
    /// Handles of running coroutines, kept so StopCoroutineManaged can cancel the exact instance;
    /// each is overwritten when a new instance starts.
    /// </summary>
    IEnumerator standbyCoroutine;
    IEnumerator drawCoroutine;
    IEnumerator botDrawCoroutine;
    IEnumerator bothPlayersFiredEarlyCoroutine;
    IEnumerator cameraZoomInCoroutine;
    IEnumerator showPointWinCoroutine;
    IEnumerator instructionTextFadeInOutCoroutine;
    IEnumerator instructionTextFadeInCoroutine;
    IEnumerator instructionTextFadeOutCoroutine;
    IEnumerator subInstructionTextFadeInCoroutine;
    IEnumerator player1MissCoroutine;
    IEnumerator player2MissCoroutine;
    /// <summary>
    /// Action ButtonClick runs after the click animation; each _Click handler assigns it just
    /// before starting ButtonClick.
    /// </summary>
    ButtonClickActionDelegate buttonClickAction;

    private void Start()
    {
        InitialiseScene();
    }

    /// <summary>
    /// Runs every frame; duel clicks are read by polling Input rather than through UI events, so
    /// any point on a player's half of the screen counts.
    /// </summary>
    private void Update()
    {
        HandleInput();
        HandleHardwareInput();
    }

    /// <summary>
    /// Escape (which Unity also reports for the Android back button) is handled only on the menu:
    /// it closes the settings panel if it is open, otherwise it opens the exit confirmation.
    /// </summary>
    private void HandleHardwareInput()
    {
        if (currentGameState != GameState.Menu)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (SettingsPanel.activeSelf)
            {
                SettingsCloseButton_Click();
            }
            else
            {
                ExitApp();
            }
        }                
    }

    /// <summary>
    /// Asks for confirmation instead of quitting; the quit happens in ExitPanelYesButtonActions.
    /// </summary>
    private void ExitApp()
    {
        PlaySoundEffect(ButtonClickAudioSource);
        ExitPanel.SetActive(true);
    }

    public void ExitPanelYesButton_Click()
    {
        buttonClickAction = ExitPanelYesButtonActions;
        StartCoroutine(ButtonClick(ExitPanelYesButton));
    }

    private void ExitPanelYesButtonActions()
    {
        ExitPanel.SetActive(false);
        Application.Quit();
    }

    public void ExitPanelNoButton_Click()
    {
        buttonClickAction = ExitPanelNoButtonActions;
        StartCoroutine(ButtonClick(ExitPanelNoButton));
    }

    private void ExitPanelNoButtonActions()
    {
        ExitPanel.SetActive(false);
    }

    /// <summary>
    /// Disabling the button first stops repeat clicks from starting a second ButtonClick during the
    /// 0.2 s animation; ShowMenuUI re-enables it.
    /// </summary>
    public void Play1PlayerButton_Click()
    {
        Play1PlayerButton.interactable = false;
        buttonClickAction = Play1PlayerButtonActions;
        StartCoroutine(ButtonClick(Play1PlayerButton));
    }

    /// <summary>
    /// The state must be set before HideMenuUI and SelectPlayers, since both branch on
    /// currentGameState to choose badges, players and which selection controls appear.
    /// </summary>
    private void Play1PlayerButtonActions()
    {
        currentGameState = GameState.Level_1Player;
        HideMenuUI();
        ResetScores();
        SelectPlayers();
    }

    public void Play2PlayerButton_Click()
    {
        Play2PlayerButton.interactable = false;
        buttonClickAction = Play2PlayerButtonActions;
        StartCoroutine(ButtonClick(Play2PlayerButton));
    }

    private void Play2PlayerButtonActions()
    {
        currentGameState = GameState.Level_2Player;
        HideMenuUI();
        ResetScores();
        SelectPlayers();
    }

    public void SendFeedbackButton_Click()
    {
        buttonClickAction = SendFeedbackButtonActions;
        StartCoroutine(ButtonClick(SendFeedbackButton));
    }

    /// <summary>
    /// Builds a mailto URL with device model, device type, operating system and Version filled into
    /// the body, and hands it to the platform through Application.OpenURL.
    /// </summary>
    private void SendFeedbackButtonActions()
    {
        string emailBody = FeedbackEmailBody;
        emailBody = emailBody.Replace("<DeviceModel>", UnityEngine.SystemInfo.deviceModel);
        emailBody = emailBody.Replace("<DeviceType>", UnityEngine.SystemInfo.deviceType.ToString());
        emailBody = emailBody.Replace("<DeviceOperatingSystem>", UnityEngine.SystemInfo.operatingSystem);
        emailBody = emailBody.Replace("<GameVersion>", Version);

        var urlPath = string.Format("mailto:{0}?subject={1}&body={2}", FeedbackEmailAddress, FeedbackEmailSubject, emailBody);
        Application.OpenURL(urlPath);
    }

    /// <summary>
    /// Assumes Player1Character is a valid index into characters.
    /// </summary>
    private void SetPlayer1CharacterName()
    {
        string characterName = characters[savedSettingsManager.Player1Character];
        Player1LabelText.text = characterName;
    }

    private void SetPlayer2CharacterName()
    {
        string characterName = characters[savedSettingsManager.Player2Character];
        Player2LabelText.text = characterName;
    }

    /// <summary>
    /// Replaces Player1 with a fresh instance of the chosen prefab at Player1Pos under Players,
    /// then refreshes the animator and particle references the rest of the class uses, since the
    /// old ones pointed into the destroyed object.
    /// </summary>
    private void SetPlayer1Character()
    {
        GameObject playerGameObject = null;
        switch (savedSettingsManager.Player1Character)
        {
            case 0:
                playerGameObject = FiremanPrefab;
                break;
            case 1:
                playerGameObject = CowgirlPrefab;
                break;
        }

        // Destroy previously instantiated character
        if (Player1 != null)
        {
            Destroy(Player1);
        }

        // Instantiate character
        Player1 = Instantiate(playerGameObject, Player1Pos, Quaternion.identity);
        Player1.transform.SetParent(Players.transform);

        // Update references to Player 1 character components
        Player1Animator = Player1.GetComponent<Animator>();
        // Relies on the prefab's child order: the first ParticleSystem found is the splash and the
        // second the drip.
        Player1_WaterSplash = Player1.GetComponentsInChildren<ParticleSystem>()[0];
        Player1_WaterDrip = Player1.GetComponentsInChildren<ParticleSystem>()[1];

        // Set Player 1 character name
        SetPlayer1CharacterName();
    }

    /// <summary>
    /// Same steps as SetPlayer1Character for Player2, with the sprite mirrored so the two
    /// characters face each other.
    /// </summary>
    private void SetPlayer2Character()
    {
        GameObject playerGameObject = null;
        switch (savedSettingsManager.Player2Character)
        {
            case 0:
                playerGameObject = FiremanPrefab;
                break;
            case 1:
                playerGameObject = CowgirlPrefab;
                break;
        }

        // Destroy previously instantiated character
        if (Player2 != null)
        {
            Destroy(Player2);
        }

        // Instantiate character
        Player2 = Instantiate(playerGameObject, Player2Pos, Quaternion.identity);
        Player2.transform.SetParent(Players.transform);

        // Flip the image for Player 2
        Player2.GetComponent<SpriteRenderer>().flipX = true;

        // Update references to Player 2 character components
        Player2Animator = Player2.GetComponent<Animator>();
        Player2_WaterSplash = Player2.GetComponentsInChildren<ParticleSystem>()[0];
        Player2_WaterDrip = Player2.GetComponentsInChildren<ParticleSystem>()[1];

        // Set Player 2 character name
        SetPlayer2CharacterName();

    }

    /// <summary>
    /// Uses ButtonClickWithDelegate so the action travels as a parameter instead of through the
    /// shared buttonClickAction.
    /// </summary>
    public void Player1SelectPreviousCharacterButton_Click()
    {
        Player1SelectPreviousCharacterButton.interactable = false;
        StartCoroutine(ButtonClickWithDelegate(Player1SelectPreviousCharacterButton, Player1SelectPreviousCharacterButtonActions));
    }

    /// <summary>
    /// At index 0 it returns at once, leaving the button disabled by the click handler. Otherwise
    /// it swaps the character and recomputes both arrows, e.g. moving from 1 to 0 disables Previous
    /// and enables Next.
    /// </summary>
    private void Player1SelectPreviousCharacterButtonActions()
    {
        int previousCharacterNum = savedSettingsManager.Player1Character - 1;
        if (previousCharacterNum < 0)
        {
            return;
        }
        savedSettingsManager.Player1Character--;
        SetPlayer1Character();
        Player1SelectPreviousCharacterButton.interactable = PreviousCharacterExists(savedSettingsManager.Player1Character);
        Player1SelectNextCharacterButton.interactable = NextCharacterExists(savedSettingsManager.Player1Character);
    }

    public void Player1SelectNextCharacterButton_Click()
    {
        Player1SelectNextCharacterButton.interactable = false;
        StartCoroutine(ButtonClickWithDelegate(Player1SelectNextCharacterButton, Player1SelectNextCharacterButtonActions));
    }

    /// <summary>
    /// Mirrors the previous-character action: with two characters index 1 is the last, so a click
    /// there returns and Next stays disabled.
    /// </summary>
    private void Player1SelectNextCharacterButtonActions()
    {
        if (savedSettingsManager.Player1Character >= (characters.Count - 1))
        {
            return;
        }
        savedSettingsManager.Player1Character++;
        SetPlayer1Character();
        Player1SelectPreviousCharacterButton.interactable = PreviousCharacterExists(savedSettingsManager.Player1Character);
        Player1SelectNextCharacterButton.interactable = NextCharacterExists(savedSettingsManager.Player1Character);
    }

    public void Player2SelectPreviousCharacterButton_Click()
    {
        Player2SelectPreviousCharacterButton.interactable = false;
        StartCoroutine(ButtonClickWithDelegate(Player2SelectPreviousCharacterButton, Player2SelectPreviousCharacterButtonActions));
    }

    private void Player2SelectPreviousCharacterButtonActions()
    {
        int previousCharacterNum = savedSettingsManager.Player2Character - 1;
        if (previousCharacterNum < 0)
        {
            return;
        }
        savedSettingsManager.Player2Character--;
        SetPlayer2Character();
        Player2SelectPreviousCharacterButton.interactable = PreviousCharacterExists(savedSettingsManager.Player2Character);
        Player2SelectNextCharacterButton.interactable = NextCharacterExists(savedSettingsManager.Player2Character);
    }

    public void Player2SelectNextCharacterButton_Click()
    {
        Player2SelectNextCharacterButton.interactable = false;
        StartCoroutine(ButtonClickWithDelegate(Player2SelectNextCharacterButton, Player2SelectNextCharacterButtonActions));
    }

    private void Player2SelectNextCharacterButtonActions()
    {
        if (savedSettingsManager.Player2Character >= (characters.Count - 1))
        {
            return;
        }
        savedSettingsManager.Player2Character++;
        SetPlayer2Character();
        Player2SelectPreviousCharacterButton.interactable = PreviousCharacterExists(savedSettingsManager.Player2Character);
        Player2SelectNextCharacterButton.interactable = NextCharacterExists(savedSettingsManager.Player2Character);
    }

    public void OKButton_Click()
    {
        OKButton.interactable = false;
        buttonClickAction = OKButtonActions;
        StartCoroutine(ButtonClick(OKButton));
    }

    /// <summary>
    /// Hides the selection controls and starts play for the mode chosen on the menu; Practice also
    /// shows the exit button and a hint that fades in over 0.5 s, stays 2 s and fades out over 0.25
    /// s.
    /// </summary>
    private void OKButtonActions()
    {
        OKButton.gameObject.SetActive(false);
        HidePlayer1SelectCharacterControls();
        HidePlayer2SelectCharacterControls();

        switch (currentGameState)
        {
            case GameState.Level_1Player:
                // Scores were already cleared by Play1PlayerButtonActions before character
                // selection.
                InitialiseNew1PlayerGame();
                break;
            case GameState.Level_2Player:
                InitialiseNew2PlayerGame();
                break;
            case GameState.Practice:
                ExitGameButton.gameObject.SetActive(true);
                InitialiseNewPoint();
                StartCoroutine(FadeInOutText(SubInstructionText, "Click the top-right X button when done.", 0.5f, 2f, 0.25f));                
                break;
        }
    }

    public void SettingsButton_Click()
    {
        buttonClickAction = SettingsButtonActions;
        StartCoroutine(ButtonClick(SettingsButton));
    }

    private void SettingsButtonActions()
    {
        SettingsPanel.SetActive(true);
    }

    public void SettingsCloseButton_Click()
    {
        buttonClickAction = SettingsCloseButtonActions;
        StartCoroutine(ButtonClick(SettingsCloseButton));
    }

    private void SettingsCloseButtonActions()
    {
        SettingsPanel.SetActive(false);
    }

    public void SettingsPanel_MusicToggleButton_Click()
    {
        buttonClickAction = SettingsPanel_MusicToggleButtonActions;
        StartCoroutine(ButtonClick(SettingsPanel_MusicToggleButton));        
    }

    /// <summary>
    /// The property setter on SavedSettingsManager both stores and saves the flipped value.
    /// </summary>
    private void SettingsPanel_MusicToggleButtonActions()
    {
        // Update "music on" setting and save it
        savedSettingsManager.Music = !savedSettingsManager.Music;

        // Play or stop the menu music
        PlayStopMusic();

        // Update settings panel button labels
        PopulateSettingsPanel();
    }

    /// <summary>
    /// Also called on every return to the menu, so the menu music follows the saved setting there
    /// too.
    /// </summary>
    private void PlayStopMusic()
    {
        if (savedSettingsManager.Music)
        {
            MenuMusicAudioSource.Play();
        }
        else
        {
            MenuMusicAudioSource.Stop();
        }
    }

    public void SettingsPanel_SoundEffectsToggleButton_Click()
    {
        buttonClickAction = SettingsPanel_SoundEffectsToggleButtonActions;
        StartCoroutine(ButtonClick(SettingsPanel_SoundEffectsToggleButton));
    }

    private void SettingsPanel_SoundEffectsToggleButtonActions()
    {
        // Update "sound effects on" setting
        savedSettingsManager.SoundEffects = !savedSettingsManager.SoundEffects;

        // Update settings panel button labels
        PopulateSettingsPanel();
    }

    public void SettingsPanel_VibrateToggleButton_Click()
    {
        buttonClickAction = SettingsPanel_VibrateToggleButtonActions;
        StartCoroutine(ButtonClick(SettingsPanel_VibrateToggleButton));
    }

    private void SettingsPanel_VibrateToggleButtonActions()
    {
        // Update the "vibrate on" setting
        savedSettingsManager.Vibrate = !savedSettingsManager.Vibrate;

        // Update settings panel button labels
        PopulateSettingsPanel();
    }

    /// <summary>
    /// Picks a random line for the character: Random.Range with int bounds excludes the upper one,
    /// so three phrases give index 0, 1 or 2. An index with no phrase list yields an empty string.
    /// </summary>
    private string GetRandomCharacterPhrase(int characterIndex)
    {
        List<string> winPhrases = null;
        string randomPhrase = String.Empty;
            
        switch (characterIndex)
        {
            case 0:
                winPhrases = firemanWinPhrases;
                break;
            case 1:
                winPhrases = cowgirlWinPhrases;
                break;
        }

        if (winPhrases != null)
        {
            int phraseIndex = UnityEngine.Random.Range(0, winPhrases.Count);
            randomPhrase = winPhrases[phraseIndex];
        }

        return randomPhrase;
    }

    /// <summary>
    /// currentGameState was already set to Tutorial in TutorialButton_Click, before HideMenuUI
    /// reads it.
    /// </summary>
    private void TutorialButtonActions()
    {
        HideMenuUI();
        InitialiseTutorial();
    }

    private void InitialiseTutorial()
    {
        currentTutorialState = TutorialState.Intro1;
        ManageTutorialState();
    }

    /// <summary>
    /// currentGameState was already set to Practice in PracticeButton_Click, so HideMenuUI and
    /// SelectPlayers pick the practice layout.
    /// </summary>
    private void PracticeButtonActions()
    {
        HideMenuUI();
        SelectPlayers();
    }

    /// <summary>
    /// Enters AwaitingCharacterSelection, so HandleInput ignores duel clicks until OK starts a
    /// point. One-player mode shows both selectors so the computer's character can be chosen too;
    /// Practice shows only player 1's.
    /// </summary>
    private void SelectPlayers()
    {
        currentLevelState = LevelState.AwaitingCharacterSelection;

        string selectPlayersText = string.Empty;
        switch (currentGameState)
        {
            case GameState.Level_1Player:
                selectPlayersText = "Select player";
                ShowPlayer1SelectCharacterControls();
                ShowPlayer2SelectCharacterControls();
                break;
            case GameState.Level_2Player:
                selectPlayersText = "Select players";
                ShowPlayer1SelectCharacterControls();
                ShowPlayer2SelectCharacterControls();
                break;
            case GameState.Practice:
                selectPlayersText = "Select player";
                ShowPlayer1SelectCharacterControls();
                HidePlayer2SelectCharacterControls();
                break;
        }

        StartCoroutine(FadeInText(InstructionText, selectPlayersText, 0.1f));
        OKButton.gameObject.SetActive(true);        
    }

    /// <summary>
    /// ElementAtOrDefault returns null for any out-of-range index, including -1, so index 0 has no
    /// previous character.
    /// </summary>
    private bool PreviousCharacterExists(int currentCharacterIndex)
    {
        bool previousExists = false;
        var previousCharacter = characters.ElementAtOrDefault(currentCharacterIndex - 1);
        if (previousCharacter != null)
        {
            previousExists = true;
        }
        return previousExists;
    }

    /// <summary>
    /// With two characters, index 1 asks for index 2, which is out of range, so there is no next
    /// one.
    /// </summary>
    private bool NextCharacterExists(int currentCharacterIndex)
    {
        bool nextExists = false;
        var nextCharacter = characters.ElementAtOrDefault(currentCharacterIndex + 1);
        if (nextCharacter != null)
        {
            nextExists = true;
        }
        return nextExists;
    }

    private void ShowPlayer1SelectCharacterControls()
    {
        Player1SelectPreviousCharacterButton.gameObject.SetActive(true);
        Player1SelectPreviousCharacterButton.interactable = PreviousCharacterExists(savedSettingsManager.Player1Character);
        Player1SelectNextCharacterButton.gameObject.SetActive(true);
        Player1SelectNextCharacterButton.interactable = NextCharacterExists(savedSettingsManager.Player1Character);
        SetPlayer1Character();
        Player1LabelText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Also clears InstructionText, removing the selection prompt.
    /// </summary>
    private void HidePlayer1SelectCharacterControls()
    {
        Player1SelectPreviousCharacterButton.gameObject.SetActive(false);
        Player1SelectNextCharacterButton.gameObject.SetActive(false);
        Player1LabelText.gameObject.SetActive(false);
        InstructionText.text = String.Empty;
    }

    private void ShowPlayer2SelectCharacterControls()
    {
        Player2SelectPreviousCharacterButton.gameObject.SetActive(true);
        Player2SelectPreviousCharacterButton.interactable = PreviousCharacterExists(savedSettingsManager.Player2Character);
        Player2SelectNextCharacterButton.gameObject.SetActive(true);
        Player2SelectNextCharacterButton.interactable = NextCharacterExists(savedSettingsManager.Player2Character);
        SetPlayer2Character();
        Player2LabelText.gameObject.SetActive(true);
    }

    private void HidePlayer2SelectCharacterControls()
    {
        Player2SelectPreviousCharacterButton.gameObject.SetActive(false);
        Player2SelectNextCharacterButton.gameObject.SetActive(false);
        Player2LabelText.gameObject.SetActive(false);
        InstructionText.text = String.Empty;
    }

    /// <summary>
    /// Cancels the running point and camera zoom, then returns to the menu.
    /// </summary>
    private void ExitGameButtonActions()
    {
        StopPlay();
        InitialiseLevel();
    }

    /// <summary>
    /// Clears scores and starts a practice point with the exit hint.
    /// </summary>
    private void InitialisePractice()
    {
        ResetScores();
        InitialiseNewPoint();
        StartCoroutine(FadeInOutText(SubInstructionText, "Click the top-right X button when done.", 0.5f, 2f, 0.25f));
    }

    /// <summary>
    /// Shows the players and props for the mode already stored in currentGameState; badges appear
    /// only in modes that keep score. The menu music fades out over 1.5 s instead of stopping at
    /// once.
    /// </summary>
    private void HideMenuUI()
    {
        LogoImage.gameObject.SetActive(false);
        Play1PlayerButton.gameObject.SetActive(false);
        Play2PlayerButton.gameObject.SetActive(false);
        TutorialButton.gameObject.SetActive(false);
        PracticeButton.gameObject.SetActive(false);
        SendFeedbackButton.gameObject.SetActive(false);
        SettingsButton.gameObject.SetActive(false);
        CreditsText.gameObject.SetActive(false);

        ShowPlayers(true);
        Props.SetActive(true);

        if (currentGameState == GameState.Level_1Player ||
            currentGameState == GameState.Level_2Player ||
            currentGameState == GameState.Tutorial)
        {
            Badges.SetActive(true);
        }

        StartCoroutine(FadeOutAudioSourceVolume(MenuMusicAudioSource, MenuMusicFadeOutIntervalSeconds));
    }

    /// <summary>
    /// Practice keeps Player1 and shows the practice target in place of Player2.
    /// </summary>
    private void ShowPlayers(bool show)
    {
        Players.SetActive(show);
        if (show)
        {
            if (currentGameState == GameState.Level_1Player ||
                currentGameState == GameState.Level_2Player ||
                currentGameState == GameState.Tutorial)
            {
                Player1.SetActive(true);
                Player2.SetActive(true);
                PlayerPractice.SetActive(false);
            }
            else if (currentGameState == GameState.Practice)
            {
                Player1.SetActive(true);
                Player2.SetActive(false);
                PlayerPractice.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Restores the menu, re-enables buttons the click handlers disabled, hides every level control
    /// and restarts music per the saved setting.
    /// </summary>
    private void ShowMenuUI()
    {
        LogoImage.gameObject.SetActive(true);
        Play1PlayerButton.gameObject.SetActive(true);
        Play1PlayerButton.interactable = true;
        Play2PlayerButton.gameObject.SetActive(true);
        Play2PlayerButton.interactable = true;
        TutorialButton.gameObject.SetActive(true);
        TutorialButton.interactable = true;
        PracticeButton.gameObject.SetActive(true);
        PracticeButton.interactable = true;
        SendFeedbackButton.gameObject.SetActive(true);
        SendFeedbackButton.interactable = true;
        SettingsButton.gameObject.SetActive(true);
        SendFeedbackButton.interactable = true;
        CreditsText.gameObject.SetActive(true);
        ExitGameButton.gameObject.SetActive(false);
        ExitGameButton.interactable = true;
        Player1SelectPreviousCharacterButton.gameObject.SetActive(false);
        Player1SelectNextCharacterButton.gameObject.SetActive(false);
        Player2SelectPreviousCharacterButton.gameObject.SetActive(false);
        Player2SelectNextCharacterButton.gameObject.SetActive(false);
        Player1LabelText.gameObject.SetActive(false);
        Player2LabelText.gameObject.SetActive(false);
        OKButton.gameObject.SetActive(false);
        OKButton.interactable = true;

        // Players are only shown when menu is not shown
        ShowPlayers(false);

        Props.SetActive(false);
        Badges.SetActive(false);

        PlayStopMusic();
    }

    /// <summary>
    /// In the level modes the first check drops every click outside Ready, Draw and
    /// GameOverClickToContinue. In Ready a click is an early shot that spends the player's one shot
    /// and misses; in Draw the first valid click on a side shoots. In the tutorial clicks advance
    /// the steps, except while the player waits for or watches their shot.
    /// </summary>
    private void HandleInput()
    {
        if ((currentGameState == GameState.Level_1Player || currentGameState == GameState.Level_2Player || currentGameState == GameState.Practice) &&
            (currentLevelState != LevelState.Ready && currentLevelState != LevelState.Draw && currentLevelState != LevelState.GameOverClickToContinue))
        {
            return;
        }

        if (currentGameState == GameState.Level_1Player || currentGameState == GameState.Level_2Player || currentGameState == GameState.Practice)
        {
            if (Input.GetMouseButtonDown(0))
            {
                Vector3 touchPosition = Input.mousePosition;
                if (currentLevelState == LevelState.Ready)
                {
                    // Firing during Ready counts as a miss: the gun only dribbles, and Player1Miss
                    // later lowers it in the scoring modes.
                    if (player1ClickRect.Contains(touchPosition) && !player1Fired)
                    {
                        player1Fired = true;
                        Player1Animator.SetTrigger("Shoot");
                        Player1_Gun.SetActive(true);
                        Player1Gun_WaterDribble.Play();
                        if (currentGameState == GameState.Level_1Player || currentGameState == GameState.Level_2Player || currentGameState == GameState.Tutorial)
                        {
                            player1MissCoroutine = Player1Miss();
                            StartCoroutine(player1MissCoroutine);
                        }
                        if (currentGameState == GameState.Level_1Player || currentGameState == GameState.Practice)
                        {
                            InstructionText.text = "YOU MISSED!";
                        }
                        else if (currentGameState == GameState.Level_2Player)
                        {
                            InstructionText.text = "PLAYER 1 MISSED!";
                        }
                        // Cancels the READY fades and makes InstructionText opaque so the miss
                        // message stays fully visible.
                        StopTextFadeInOutCoroutines(InstructionText);                        
                        PlaySoundEffect(WaterDribbleAudioSource);
                    }
                    else if (player2ClickRect.Contains(touchPosition) && !player2Fired && currentGameState == GameState.Level_2Player)
                    {
                        player2Fired = true;
                        Player2Animator.SetTrigger("Shoot");
                        Player2_Gun.SetActive(true);
                        Player2Gun_WaterDribble.Play();
                        player2MissCoroutine = Player2Miss();
                        StartCoroutine(player2MissCoroutine);
                        if (currentGameState == GameState.Level_1Player)
                        {
                            InstructionText.text = "COMPUTER MISSED!";
                        }
                        else if (currentGameState == GameState.Level_2Player)
                        {
                            InstructionText.text = "PLAYER 2 MISSED!";
                        }
                        StopTextFadeInOutCoroutines(InstructionText);
                        PlaySoundEffect(WaterDribbleAudioSource);
                    }

                    // The point restarts only once both players have fired early; in Practice a
                    // single early shot is enough because there is no second player.
                    if ((currentGameState == GameState.Level_1Player || currentGameState == GameState.Level_2Player) && (player1Fired && player2Fired))
                    {
                        InstructionText.text = "BOTH PLAYERS MISSED!";
                        bothPlayersFiredEarlyCoroutine = BothPlayersFiredEarly();
                        StartCoroutine(bothPlayersFiredEarlyCoroutine);
                    }
                    else if (currentGameState == GameState.Practice && player1Fired)
                    {
                        bothPlayersFiredEarlyCoroutine = BothPlayersFiredEarly();
                        StartCoroutine(bothPlayersFiredEarlyCoroutine);
                    }
                }
                else if (currentLevelState == LevelState.Draw)
                {
                    // Player1Shoot and Player2Shoot set PointOver, so only the first shot of a
                    // point reaches here; later clicks are dropped by the first check.
                    if (player1ClickRect.Contains(touchPosition) && !player1Fired)
                    {
                        Player1Shoot();
                    }
                    else if (player2ClickRect.Contains(touchPosition) && !player2Fired && currentGameState == GameState.Level_2Player)
                    {
                        Player2Shoot();
                    }
                }
                else if (currentLevelState == LevelState.GameOverClickToContinue)
                {
                    // Any click once the continue prompt is up returns to the menu.
                    InitialiseLevel();
                }
            }
        }
        else if (currentGameState == GameState.Tutorial)
        {
            // PlayerPlayPrompt waits for Draw to bark and PlayerShot waits for
            // IncrementPlayer1Score, so clicks are ignored in both.
            if (currentTutorialState == TutorialState.PlayerPlayPrompt || currentTutorialState == TutorialState.PlayerShot)
            {
                return;
            }
            else
            {
                if (Input.GetMouseButtonDown(0))
                {
                    Vector3 touchPosition = Input.mousePosition;
                    // screenRect covers the whole screen, so in every other step a click anywhere
                    // advances; in PlayerDrawPrompt only the left half counts as the player's
                    // draw.
                    if (screenRect.Contains(touchPosition) && currentTutorialState != TutorialState.PlayerDrawPrompt)
                    {
                        PlaySoundEffect(ButtonClickAudioSource);
                        IncrementTutorialState();
                    }
                    else if (player1ClickRect.Contains(touchPosition) && currentTutorialState == TutorialState.PlayerDrawPrompt)
                    {
                        IncrementTutorialState();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles a valid draw by player 1: cancels the pending computer shot in one-player mode, ends
    /// the point, stamps the fire time for ShowDrawSpeed, and hits player 2 or the practice target.
    /// The score is added two seconds later by IncrementPlayer1Score.
    /// </summary>
    private void Player1Shoot()
    {
        if (currentGameState == GameState.Level_1Player)
        {
            StopCoroutineManaged(botDrawCoroutine);
            // Records the outcome in the saved settings object that drawManager was built with.
            savedSettingsManager.PlayerWonLastDraw = true;
        }

        currentLevelState = LevelState.PointOver;
        playerFireTime = DateTime.Now;
        player1Fired = true;
        Player1Animator.SetTrigger("Shoot");
        Player1_Gun.SetActive(true);
        Player1GunAnimator.SetTrigger("Shoot");
        Player1Gun_WaterShoot.Play();
        if (currentGameState == GameState.Level_1Player || currentGameState == GameState.Level_2Player || currentGameState == GameState.Tutorial)
        {
            Player2_WaterSplash.Play();
            Player2_WaterDrip.Play();
        }
        else if (currentGameState == GameState.Practice)
        {
            PlayerPractice_WaterSplash.Play();
            PlayerPractice_WaterDrip.Play();
            PlayerPracticeAnimator.SetTrigger("Shot");
        }
        LastShotActions(1);
        PlayerShootActions();
        StartCoroutine(IncrementPlayer1Score());
    }

    /// <summary>
    /// Handles a shot by player 2, from a click in two-player mode or from BotDraw in one-player
    /// mode; it always hits player 1.
    /// </summary>
    private void Player2Shoot()
    {
        if (currentGameState == GameState.Level_1Player)
        {
            savedSettingsManager.PlayerWonLastDraw = false;
        }

        currentLevelState = LevelState.PointOver;
        playerFireTime = DateTime.Now;
        player2Fired = true;
        Player2Animator.SetTrigger("Shoot");
        Player2_Gun.SetActive(true);
        Player2GunAnimator.SetTrigger("Shoot");
        Player2Gun_WaterShoot.Play();
        Player1_WaterSplash.Play();
        Player1_WaterDrip.Play();
        LastShotActions(2);
        PlayerShootActions();
        StartCoroutine(IncrementPlayer2Score());
    }

    /// <summary>
    /// Advances one step; PlayerPlayPrompt has no case because Draw moves it on, and Exit has no
    /// successor. ManageTutorialState then runs for the new step, or again for the same step if
    /// nothing changed.
    /// </summary>
    private void IncrementTutorialState()
    {
        switch (currentTutorialState)
        {
            case TutorialState.Intro1:
                currentTutorialState = TutorialState.Intro2;
                break;
            case TutorialState.Intro2:
                currentTutorialState = TutorialState.Intro3;
                break;
            case TutorialState.Intro3:
                currentTutorialState = TutorialState.Intro4;
                break;
            case TutorialState.Intro4:
                currentTutorialState = TutorialState.Intro5;
                break;
            case TutorialState.Intro5:
                currentTutorialState = TutorialState.PlayerPlayPrompt;
                break;                                
            case TutorialState.PlayerDrawPrompt:
                currentTutorialState = TutorialState.PlayerShot;
                break;
            case TutorialState.PlayerShot:
                currentTutorialState = TutorialState.PlayerScoreIncremented;
                break;
            case TutorialState.PlayerScoreIncremented:
                currentTutorialState = TutorialState.Exit;
                break;
        }        
        ManageTutorialState();
    }

    /// <summary>
    /// Cancels pending text fades before the next step writes its text, so an older fade cannot
    /// overwrite it. Intro steps show a line plus a continue hint; PlayerPlayPrompt starts the draw
    /// timer; PlayerShot plays the hit and schedules the score, which advances the step again.
    /// </summary>
    private void ManageTutorialState()
    {
        StopCoroutineManaged(instructionTextFadeInCoroutine);
        StopCoroutineManaged(subInstructionTextFadeInCoroutine);

        switch (currentTutorialState)
        {
            case TutorialState.Intro1:
                ResetScores();
                instructionTextFadeInCoroutine =  FadeInText(InstructionText, "You have been challenged to a water pistol duel", TutorialFadeInIntervalSeconds);
                StartCoroutine(instructionTextFadeInCoroutine);
                SubInstructionText.gameObject.SetActive(true);
                subInstructionTextFadeInCoroutine = FadeInText(SubInstructionText, "Click anywhere to continue", TutorialFadeInIntervalSeconds);                
                StartCoroutine(subInstructionTextFadeInCoroutine);
                break;
            case TutorialState.Intro2:
                instructionTextFadeInCoroutine = FadeInText(InstructionText, "The fastest draw wins", TutorialFadeInIntervalSeconds);
                StartCoroutine(instructionTextFadeInCoroutine);
                subInstructionTextFadeInCoroutine = FadeInText(SubInstructionText, "Click anywhere to continue", TutorialFadeInIntervalSeconds);
                StartCoroutine(subInstructionTextFadeInCoroutine);
                break;
            case TutorialState.Intro3:
                instructionTextFadeInCoroutine = FadeInText(InstructionText, "The loser gets drenched!", TutorialFadeInIntervalSeconds);
                StartCoroutine(instructionTextFadeInCoroutine);
                subInstructionTextFadeInCoroutine = FadeInText(SubInstructionText, "Click anywhere to continue", TutorialFadeInIntervalSeconds);
                StartCoroutine(subInstructionTextFadeInCoroutine);
                break;
            case TutorialState.Intro4:
                instructionTextFadeInCoroutine = FadeInText(InstructionText, "When the dog barks, click ANYWHERE on your side of the screen", TutorialFadeInIntervalSeconds);
                StartCoroutine(instructionTextFadeInCoroutine);
                subInstructionTextFadeInCoroutine = FadeInText(SubInstructionText, "Click anywhere to continue", TutorialFadeInIntervalSeconds);
                StartCoroutine(subInstructionTextFadeInCoroutine);
                Player1HighlightImage.gameObject.SetActive(true);
                StartCoroutine(AnimatePlayer1HighlightImage());
                break;
            case TutorialState.Intro5:
                instructionTextFadeInCoroutine = FadeInText(InstructionText, "Warning: Draw before the dog barks and you will miss. You only get one shot!", TutorialFadeInIntervalSeconds);
                StartCoroutine(instructionTextFadeInCoroutine);
                subInstructionTextFadeInCoroutine = FadeInText(SubInstructionText, "Click anywhere to continue", TutorialFadeInIntervalSeconds);
                StartCoroutine(subInstructionTextFadeInCoroutine);
                Player1HighlightImage.gameObject.SetActive(false);
                break;
            case TutorialState.PlayerPlayPrompt:
                instructionTextFadeInOutCoroutine = FadeInOutText(InstructionText, "READY...", 0.2f, 1f, 0.5f);
                StartCoroutine(instructionTextFadeInOutCoroutine);
                SubInstructionText.gameObject.SetActive(false);
                // No random extra here, so the tutorial bark always comes 3 s after READY.
                drawIntervalSeconds = Draw_InitialDelayIntervalSeconds;
                DogAnimator.SetTrigger("TailWag");
                drawCoroutine = Draw();
                StartCoroutine(drawCoroutine);
                break;
            case TutorialState.PlayerShot:
                Player1Animator.SetTrigger("Shoot");
                Player1_Gun.SetActive(true);
                Player1GunAnimator.SetTrigger("Shoot");
                Player1Gun_WaterShoot.Play();
                Player2_WaterSplash.Play();
                Player2_WaterDrip.Play();
                Player2Animator.SetTrigger("Shot");
                PlaySoundEffect(WaterSplashAudioSource);
                NonWinShotCameraShake();
                InstructionText.text = string.Empty;
                StartCoroutine(IncrementPlayer1Score());
                break;
            case TutorialState.PlayerScoreIncremented:
                instructionTextFadeInCoroutine = FadeInText(InstructionText, "Excellent!", TutorialFadeInIntervalSeconds);
                StartCoroutine(instructionTextFadeInCoroutine);
                SubInstructionText.gameObject.SetActive(true);
                subInstructionTextFadeInCoroutine = FadeInText(SubInstructionText, "Click anywhere to continue", TutorialFadeInIntervalSeconds);
                StartCoroutine(subInstructionTextFadeInCoroutine);
                break;
            case TutorialState.Exit:
                InitialiseLevel();
                break;
        }        
    }

    /// <summary>
    /// Pulses the highlight alpha between 0 and 0.4: PingPong of time times 0.5 climbs for 0.8 s
    /// and falls for 0.8 s. The loop ends on the first frame after the tutorial leaves Intro4.
    /// </summary>
    private IEnumerator AnimatePlayer1HighlightImage()
    {
        while (currentTutorialState == TutorialState.Intro4)
        {
            Color imageColor = Player1HighlightImage.color;
            imageColor.a = Mathf.PingPong(Time.time * HighlightImage_PingPongRate, HighlightImage_AlphaMax);
            Player1HighlightImage.color = imageColor;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Stops the three instruction-text fade coroutines and makes InstructionText opaque, so text
    /// assigned directly afterwards is not faded out.
    /// </summary>
    private void StopTextFadeInOutCoroutines(Text text)
    {
        StopCoroutineManaged(instructionTextFadeInOutCoroutine);
        StopCoroutineManaged(instructionTextFadeInCoroutine);
        StopCoroutineManaged(instructionTextFadeOutCoroutine);
        SetTextOpaque(InstructionText);
    }

    /// <summary>
    /// StopCoroutine wrapper that skips handles never assigned.
    /// </summary>
    private void StopCoroutineManaged(IEnumerator routine)
    {
        if (routine != null)
        {
            StopCoroutine(routine);
        }
    }

    /// <summary>
    /// One second after an early miss, hides the gun and picks the pose: RetractArm if player 2 has
    /// also fired, Scared otherwise.
    /// </summary>
    private IEnumerator Player1Miss()
    {
        yield return new WaitForSeconds(PlayerMissDelayIntervalSeconds);
        Player1_Gun.SetActive(false);
        if (player2Fired)
        {
            Player1Animator.SetTrigger("RetractArm");            
        } else
        {
            Player1Animator.SetTrigger("Scared");
        }
    }

    /// <summary>
    /// Same as Player1Miss for player 2, checking whether player 1 has fired.
    /// </summary>
    private IEnumerator Player2Miss()
    {
        yield return new WaitForSeconds(PlayerMissDelayIntervalSeconds);
        Player2_Gun.SetActive(false);
        if (player1Fired)
        {
            Player2Animator.SetTrigger("RetractArm");
        } else
        {
            Player2Animator.SetTrigger("Scared");
        }
    }

    /// <summary>
    /// Plays hit reactions in the scoring modes. Because the score rises later, a score of 2 at the
    /// time of the shot means this shot wins: the target falls, its pending miss animation is
    /// cancelled, time slows to 0.3 and CameraShakeOnPlayerFall follows.
    /// </summary>
    private void LastShotActions(int playerWhoFired)
    {
        if (currentGameState != GameState.Level_1Player && currentGameState != GameState.Level_2Player && currentGameState != GameState.Tutorial)
        {
            return;
        }
        if (playerWhoFired == 1)
        {
            if (player1Score == 2)
            {
                StopCoroutineManaged(player2MissCoroutine);
                Player2Animator.SetTrigger("FallingRight");
                Player2_Gun.SetActive(false);
                Time.timeScale = SlowMotionFactor;
                StartCoroutine(CameraShakeOnPlayerFall(2));
            }
            else
            {
                Player2Animator.SetTrigger("Shot");
            }
        }
        else if (playerWhoFired == 2)
        {
            if (player2Score == 2)
            {
                StopCoroutineManaged(player1MissCoroutine);
                Player1Animator.SetTrigger("FallingLeft");
                Player1_Gun.SetActive(false);
                Time.timeScale = SlowMotionFactor;
                StartCoroutine(CameraShakeOnPlayerFall(1));
            }
            else
            {
                Player1Animator.SetTrigger("Shot");
            }
        }
    }

    /// <summary>
    /// After 0.67 s of scaled time, about 2.2 s at 0.3 speed, shakes the camera hard, plays the
    /// landing animation and the two-stage thud.
    /// </summary>
    private IEnumerator CameraShakeOnPlayerFall(int playerShot)
    {
        yield return new WaitForSeconds(PauseBeforePlayerFallIntervalSeconds);
        WinShotCameraShake();
        if (playerShot == 1)
        {
            Player1Animator.SetTrigger("Fallen");
        } else if (playerShot == 2)
        {
            Player2Animator.SetTrigger("Fallen");
        }        
        StartCoroutine(PlayCharacterThudAudio());

    }

    /// <summary>
    /// Two thuds 0.33 s apart in scaled time, the second at half volume, each with a vibration if
    /// enabled. The volume stays at 0.5 afterwards and is set again on the next fall.
    /// </summary>
    private IEnumerator PlayCharacterThudAudio()
    {
        // Play first sound effect at full volume
        CharacterThudAudioSource.volume = CharacterThudAudioSourceVolume_FirstFall;
        PlaySoundEffect(CharacterThudAudioSource);
        Vibrate();

        yield return new WaitForSeconds(PauseBeforeSecondFallIntervalSeconds);

        // Play second sound effect at half volume
        CharacterThudAudioSource.volume = CharacterThudAudioSourceVolume_SecondFall;
        PlaySoundEffect(CharacterThudAudioSource);
        Vibrate();
    }

    private void Vibrate()
    {
        // Check if vibrate is enabled in the settings
        if (savedSettingsManager.Vibrate)
        {
            Handheld.Vibrate();
        }
    }

    /// <summary>
    /// Every sound but the menu music goes through here, so turning sound effects off also silences
    /// the tension loop.
    /// </summary>
    private void PlaySoundEffect(AudioSource soundEffectAudioSource)
    {
        // Check if sound effects are enabled in the settings or if the sound
        // effect is already playing (to prevent multiple syncronous playing
        // of the same sound effect)
        if (savedSettingsManager.SoundEffects && !soundEffectAudioSource.isPlaying)
        {
            soundEffectAudioSource.Play();
        }
    }

    /// <summary>
    /// Shared aftermath of a real shot: splash sound, light shake, then StopPlay ends the point's
    /// timers.
    /// </summary>
    private void PlayerShootActions()
    {
        PlaySoundEffect(WaterSplashAudioSource);
        NonWinShotCameraShake();
        StopPlay();
    }

    /// <summary>
    /// Cancels the coroutines that could advance or restart the point, clears the zoom flag so the
    /// next Ready zooms in again, zooms the camera back out and stops the tension sound.
    /// </summary>
    private void StopPlay()
    {
        InstructionText.text = string.Empty;
        cameraZoomingIn = false;
        StopCoroutineManaged(bothPlayersFiredEarlyCoroutine);
        StopCoroutineManaged(standbyCoroutine);
        StopCoroutineManaged(drawCoroutine);
        StopCoroutineManaged(showPointWinCoroutine);
        StopCoroutineManaged(cameraZoomInCoroutine);
        StartCoroutine(ZoomOutCamera());
        TensionAudioSource.Stop();
    }

    /// <summary>
    /// Waits 2 s of scaled time, about 6.7 real seconds when a winning shot slowed time to 0.3.
    /// Practice skips the score but still shows the draw speed; the tutorial skips the draw speed
    /// and moves to the next step.
    /// </summary>
    private IEnumerator IncrementPlayer1Score()
    {
        yield return new WaitForSeconds(PauseBeforeIncrementingScoreIntervalSeconds);
        if (currentGameState == GameState.Level_1Player || currentGameState == GameState.Level_2Player || currentGameState == GameState.Tutorial)
        {
            PlaySoundEffect(PointAudioSource);
            player1Score++;
            // Lights the badge matching the new score; a score above 3 lights none.
            switch (player1Score)
            {
                case 1:
                    Player1_Badge1.GetComponent<SpriteRenderer>().color = BadgeActiveColor;
                    Player1_Badge1_BadgeEffect.Play();
                    break;
                case 2:
                    Player1_Badge2.GetComponent<SpriteRenderer>().color = BadgeActiveColor;
                    Player1_Badge2_BadgeEffect.Play();
                    break;
                case 3:
                    Player1_Badge3.GetComponent<SpriteRenderer>().color = BadgeActiveColor;
                    Player1_Badge3_BadgeEffect.Play();
                    break;
            }
        }
        if (currentGameState == GameState.Level_1Player || currentGameState == GameState.Level_2Player || currentGameState == GameState.Practice)
        {
            ShowDrawSpeed(1);
            CheckIfGameOver();
        } else if (currentGameState == GameState.Tutorial)
        {
            IncrementTutorialState();
        }
    }
    
    /// <summary>
    /// Draw speed is the wall-clock gap between bark and shot, unaffected by time scale, rounded to
    /// hundredths: 234.7 ms gives 0.2347, shown as "0.23". Only player 1's speed in one-player mode
    /// is saved through drawManager.
    /// </summary>
    private void ShowDrawSpeed(int playerNumber)
    {
        // Calculate player draw speed
        double drawSpeedMsecs = playerFireTime.Subtract(drawTime).TotalMilliseconds;
        float drawSpeedSeconds = (float)drawSpeedMsecs / 1000;
        drawSpeedSeconds = (float)System.Math.Round(drawSpeedSeconds, 2);

        // Save player draw speed
        if (currentGameState == GameState.Level_1Player && playerNumber == 1)
        {
            drawManager.SavePlayerLastDraw(drawSpeedSeconds);
        }

        // Show player draw speed
        string message = String.Format("Draw speed: {0} seconds", drawSpeedSeconds.ToString("F2"));
        subInstructionTextFadeInCoroutine = FadeInOutText(SubInstructionText, message, 0.2f, 1.5f, 0.3f);
        StartCoroutine(subInstructionTextFadeInCoroutine);        
    }

    /// <summary>
    /// Same as IncrementPlayer1Score for player 2, without mode checks, since player 2 only shoots
    /// in the scoring modes.
    /// </summary>
    private IEnumerator IncrementPlayer2Score()
    {
        yield return new WaitForSeconds(PauseBeforeIncrementingScoreIntervalSeconds);
        PlaySoundEffect(PointAudioSource);
        player2Score++;
        switch (player2Score)
        {
            case 1:
                Player2_Badge1.GetComponent<SpriteRenderer>().color = BadgeActiveColor;
                Player2_Badge1_BadgeEffect.Play();
                break;
            case 2:
                Player2_Badge2.GetComponent<SpriteRenderer>().color = BadgeActiveColor;
                Player2_Badge2_BadgeEffect.Play();
                break;
            case 3:
                Player2_Badge3.GetComponent<SpriteRenderer>().color = BadgeActiveColor;
                Player2_Badge3_BadgeEffect.Play();
                break;
        }
        ShowDrawSpeed(2);
        CheckIfGameOver();
    }

    /// <summary>
    /// Restores normal speed first, since the winning shot left time slowed. In the match modes a
    /// win leads to ShowGameOver; otherwise, including Practice, ShowPointWin starts the next
    /// point.
    /// </summary>
    private void CheckIfGameOver()
    {
        Time.timeScale = 1f;
        if ((currentGameState == GameState.Level_1Player || currentGameState == GameState.Level_2Player) && HasAnyPlayerWon())
        {
            StartCoroutine(ShowGameOver());
        }
        else
        {
            showPointWinCoroutine = ShowPointWin();
            StartCoroutine(showPointWinCoroutine);
        }
    }

    /// <summary>
    /// Marks the point as restarting and cancels the pending bark so DRAW cannot arrive mid-reset,
    /// then starts a fresh point after 2 s.
    /// </summary>
    private IEnumerator BothPlayersFiredEarly()
    {
        currentLevelState = LevelState.BothPlayersFiredEarly;
        StopCoroutineManaged(drawCoroutine);
        yield return new WaitForSeconds(PauseAfterBothPlayersFiredEarlyIntervalSeconds);
        InitialiseNewPoint();
    }

    /// <summary>
    /// Light shake for every hit; the fall uses the stronger WinShotCameraShake. The 0 is the
    /// fade-in time.
    /// </summary>
    private void NonWinShotCameraShake()
    {
        CameraShaker.Instance.ShakeOnce(
            NonWinShotCameraShake_Magnitude,
            NonWinShotCameraShake_Roughness,
            0f,
            NonWinShotCameraShake_FadeOutTime);
    }

    private void WinShotCameraShake()
    {
        CameraShaker.Instance.ShakeOnce(
            WinShotCameraShake_Magnitude,
            WinShotCameraShake_Roughness,
            0f,
            WinShotCameraShake_FadeOutTime);
    }

    /// <summary>
    /// Order matters: settings load before the panel and the draw manager that shares them, and
    /// positions and camera size are captured before InitialiseLevel resets the scene.
    /// </summary>
    private void InitialiseScene()
    {
        // Initialise settings
        savedSettingsManager = new SavedSettingsManager();
        PopulateSettingsPanel();

        // Initialise draw manager
        drawManager = new DrawManager(savedSettingsManager);

        // Rect.Contains excludes the right edge, so on a 1080-pixel-wide screen player 1 owns x
        // from 0 to 539 and player 2 starts at 540.
        player1ClickRect = new Rect(0, 0, Screen.width / 2, Screen.height);
        player2ClickRect = new Rect(Screen.width / 2, 0, Screen.width, Screen.height);
        screenRect = new Rect(0, 0, Screen.width, Screen.height);
        player1_StartingPos = Player1.transform.position;
        player2_StartingPos = Player2.transform.position;
        cameraInitialOrthographicSize = MainCamera.orthographicSize;
        UpdateVersionNumber();
        InitialiseLevel();
    }

    /// <summary>
    /// Shows an X on each toggle button whose setting is on and blank text when it is off.
    /// </summary>
    private void PopulateSettingsPanel()
    {
        // Update settings panel buttons
        string strMusic = savedSettingsManager.Music ? "X" : String.Empty;
        SettingsPanel_MusicToggleButton.GetComponentInChildren<Text>().text = strMusic;

        string strSoundEffects = savedSettingsManager.SoundEffects ? "X" : String.Empty;
        SettingsPanel_SoundEffectsToggleButton.GetComponentInChildren<Text>().text = strSoundEffects;

        string strVibrate = savedSettingsManager.Vibrate ? "X" : String.Empty;
        SettingsPanel_VibrateToggleButton.GetComponentInChildren<Text>().text = strVibrate;
    }

    /// <summary>
    /// Replaces a &lt;Version&gt; placeholder in the credits text once at start; later calls would
    /// find nothing left to replace.
    /// </summary>
    private void UpdateVersionNumber()
    {
        CreditsText.text = CreditsText.text.Replace("<Version>", Version);
    }

    /// <summary>
    /// Returns to the menu: state, texts, player positions and idle poses. Scores are not touched
    /// here; the play buttons clear them.
    /// </summary>
    private void InitialiseLevel()
    {
        currentGameState = GameState.Menu;
        ShowMenuUI();
        InstructionText.text = string.Empty;
        Player1SpeechText.text = string.Empty;
        Player2SpeechText.text = string.Empty;
        SubInstructionText.gameObject.SetActive(false);
        Player1.transform.position = player1_StartingPos;
        Player2.transform.position = player2_StartingPos;

        Player1Animator.SetTrigger("Idle");
        Player1_WaterDrip.Stop();
        Player1_Gun.SetActive(false);
        Player2Animator.SetTrigger("Idle");
        Player2_WaterDrip.Stop();
        Player2_Gun.SetActive(false);
        PlayerPracticeAnimator.SetTrigger("Idle");
        PlayerPractice_WaterDrip.Stop();
        DogAnimator.SetTrigger("Idle");
    }

    /// <summary>
    /// Clears the scores and starts the first point.
    /// </summary>
    private void InitialiseNew2PlayerGame()
    {
        ResetScores();
        InitialiseNewPoint();
    }

    /// <summary>
    /// Scores are cleared by Play1PlayerButtonActions before character selection, so this only
    /// starts the point.
    /// </summary>
    private void InitialiseNew1PlayerGame()
    {
        InitialiseNewPoint();
    }

    /// <summary>
    /// Zeroes both scores, dims all six badges and clears any winner speech.
    /// </summary>
    private void ResetScores()
    {
        player1Score = 0;
        player2Score = 0;
        Player1_Badge1.GetComponent<SpriteRenderer>().color = BadgeInactiveColor;
        Player1_Badge2.GetComponent<SpriteRenderer>().color = BadgeInactiveColor;
        Player1_Badge3.GetComponent<SpriteRenderer>().color = BadgeInactiveColor;
        Player2_Badge1.GetComponent<SpriteRenderer>().color = BadgeInactiveColor;
        Player2_Badge2.GetComponent<SpriteRenderer>().color = BadgeInactiveColor;
        Player2_Badge3.GetComponent<SpriteRenderer>().color = BadgeInactiveColor;
        Player1SpeechText.text = string.Empty;
        Player2SpeechText.text = string.Empty;
    }

    /// <summary>
    /// Waiting phase of a point: clears text and drips, idles the dog, waits 2 s, and at 2–2 in a
    /// match adds MATCH POINT and NO PRESSURE for 3 s each before SetReady. Clicks are ignored
    /// throughout because Standby is not an accepting state.
    /// </summary>
    private IEnumerator Standby()
    {
        currentLevelState = LevelState.Standby;
        InstructionText.text = string.Empty;
        Player1_WaterDrip.Stop();
        Player2_WaterDrip.Stop();
        PlayerPractice_WaterDrip.Stop();
        DogAnimator.SetTrigger("Idle");

        yield return new WaitForSeconds(StandbyIntervalSeconds);
        if (currentGameState == GameState.Level_1Player || currentGameState == GameState.Level_2Player)
        {
            if (player1Score == 2 && player2Score == 2)
            {
                instructionTextFadeInOutCoroutine = FadeInOutText(InstructionText, "MATCH POINT!", 0.5f, 1f, 0.5f);
                StartCoroutine(instructionTextFadeInOutCoroutine);
                yield return new WaitForSeconds(StandbyMatchPointMessageIntervalSeconds);
                instructionTextFadeInOutCoroutine = FadeInOutText(InstructionText, "NO PRESSURE...", 0f, 1f, 0.5f);
                StartCoroutine(instructionTextFadeInOutCoroutine);
                yield return new WaitForSeconds(StandbyMatchPointMessageIntervalSeconds);
            }
        }
        SetReady();
    }

    /// <summary>
    /// Opens the window in which a click is an early miss, shows READY, and schedules the bark 3 to
    /// 6 s later, e.g. a random 1.4 gives 4.4 s. A zoom-in starts only if none is under way, and
    /// the tension sound plays.
    /// </summary>
    private void SetReady()
    {
        currentLevelState = LevelState.Ready;
        instructionTextFadeInOutCoroutine = FadeInOutText(InstructionText, "READY...", 0.2f, 1f, 0.5f);
        StartCoroutine(instructionTextFadeInOutCoroutine);
        if (currentGameState == GameState.Level_1Player)
        {
            StartCoroutine(FadeInOutText(Player1LabelText, "You", 0.2f, 1f, 0.5f));
            StartCoroutine(FadeInOutText(Player2LabelText, "Computer", 0.2f, 1f, 0.5f));
        }
        drawIntervalSeconds = Draw_InitialDelayIntervalSeconds + UnityEngine.Random.Range(Draw_RandomDelayMinIntervalSeconds, Draw_RandomDelayMaxIntervalSeconds);
        DogAnimator.SetTrigger("TailWag");
        drawCoroutine = Draw();
        StartCoroutine(drawCoroutine);
        if (!cameraZoomingIn)
        {
            cameraZoomingIn = true;
            cameraZoomInCoroutine = ZoomInCamera();
            StartCoroutine(cameraZoomInCoroutine);
        }
        PlaySoundEffect(TensionAudioSource);
    }

    /// <summary>
    /// Computer reaction: waits the delay drawManager supplies, then shoots; Player1Shoot cancels
    /// it if player 1 is faster.
    /// </summary>
    private IEnumerator BotDraw()
    {
        // Compute when the bot should draw
        float botDrawSeconds = drawManager.GetBotDrawSeconds();

        // Wait until the bot should draw
        yield return new WaitForSeconds(botDrawSeconds);

        // Bot shoots
        Player2Shoot();
    }

    /// <summary>
    /// Waits drawIntervalSeconds, then opens the shooting window: Draw in the level modes or
    /// PlayerDrawPrompt in the tutorial. drawTime is stamped at the bark so ShowDrawSpeed measures
    /// from it, and in one-player mode the computer's reaction timer starts here.
    /// </summary>
    private IEnumerator Draw()
    {
        yield return new WaitForSeconds(drawIntervalSeconds);
        if (currentGameState == GameState.Level_1Player || currentGameState == GameState.Level_2Player || currentGameState == GameState.Practice)
        {
            currentLevelState = LevelState.Draw;
        } else if (currentGameState == GameState.Tutorial)
        {
            currentTutorialState = TutorialState.PlayerDrawPrompt;
        }
        DogAnimator.SetTrigger("Bark");
        PlaySoundEffect(DogBarkAudioSource);
        InstructionText.text = "DRAW!";
        drawTime = DateTime.Now;

        // Start bot drawing process if in 1-player mode
        if (currentGameState == GameState.Level_1Player)
        {
            botDrawCoroutine = BotDraw();
            StartCoroutine(botDrawCoroutine);
        }            
    }

    /// <summary>
    /// Pauses 1 s before starting the next point.
    /// </summary>
    private IEnumerator ShowPointWin()
    {
        yield return new WaitForSeconds(ShowPointWinIntervalSeconds);
        if (HasAnyPlayerWon())
        {
            InitialiseNew2PlayerGame();
        }
        else
        {            
            InitialiseNewPoint();
        }
    }

    /// <summary>
    /// Lowers any raised gun with a retract animation, idles the other poses, frees both shots and
    /// begins Standby.
    /// </summary>
    private void InitialiseNewPoint()
    {
        if (Player1_Gun.activeSelf)
        {
            Player1_Gun.SetActive(false);
            Player1Animator.SetTrigger("RetractArm");
        }
        else
        {
            Player1Animator.SetTrigger("Idle");
        }

        if (Player2_Gun.activeSelf)
        {
            Player2_Gun.SetActive(false);
            Player2Animator.SetTrigger("RetractArm");
        }
        else
        {
            Player2Animator.SetTrigger("Idle");
        }
        PlayerPracticeAnimator.SetTrigger("Idle");
        player1Fired = false;
        player2Fired = false;
        standbyCoroutine = Standby();
        StartCoroutine(standbyCoroutine);
    }

    /// <summary>
    /// True once either score reaches WinningScore.
    /// </summary>
    private bool HasAnyPlayerWon()
    {
        bool playerHasWon = false;
        if (player1Score >= WinningScore || player2Score >= WinningScore)
        {
            playerHasWon = true;
        }
        return playerHasWon;
    }

    /// <summary>
    /// Game-over sequence in scaled time: after 1 s the winner text, win sound and lowered guns; 2
    /// s later the winner speaks and celebrates; 4 s after that the continue prompt appears. Only
    /// then does the state become GameOverClickToContinue, so earlier clicks are ignored.
    /// </summary>
    private IEnumerator ShowGameOver()
    {
        yield return new WaitForSeconds(GameOverDelayIntervalSeconds);

        // Set game over message
        int playerWon = GetPlayerWon();
        string gameOverMessage = string.Empty;
        if (currentGameState == GameState.Level_1Player)
        {
            gameOverMessage = playerWon == 1 ? "YOU WIN!" : "COMPUTER WINS!";
        }
        else if (currentGameState == GameState.Level_2Player)
        {
            gameOverMessage = playerWon == 1 ? "PLAYER 1 WINS!" : "PLAYER 2 WINS!";
        }

        // Print game over message
        StartCoroutine(FadeInText(InstructionText, gameOverMessage, GameOverTextFadeInIntervalSeconds));
        PlaySoundEffect(WinAudioSource);
        
        if (Player1_Gun.activeSelf)
        {
            Player1_Gun.SetActive(false);
            Player1Animator.SetTrigger("RetractArm");
        }
        if (Player2_Gun.activeSelf)
        {
            Player2_Gun.SetActive(false);
            Player2Animator.SetTrigger("RetractArm");
        }

        yield return new WaitForSeconds(PlayerSpeechDelayIntervalSeconds);

        ShowPlayerSpeech();
        if (playerWon == 1)
        {
            Player1Animator.SetTrigger("Celebrating");
        }
        else
        {
            Player2Animator.SetTrigger("Celebrating");
        }

        // Display "Game Over" message for some time, then
        // display a "Click to continue" message
        yield return new WaitForSeconds(ShowGameOverIntervalSeconds);
        subInstructionTextFadeInCoroutine = FadeInText(SubInstructionText, "Click anywhere to continue", GameOverClickToContinueFadeInIntervalSeconds);
        StartCoroutine(subInstructionTextFadeInCoroutine);
        currentLevelState = LevelState.GameOverClickToContinue;
    }

    /// <summary>
    /// Types a random win line for the winner's chosen character into that player's speech text.
    /// </summary>
    private void ShowPlayerSpeech()
    {
        int playerWon = GetPlayerWon();
        string playerSpeech;
        if (playerWon == 1)
        {
            // Show player 1 wins speech
            playerSpeech = GetRandomCharacterPhrase(savedSettingsManager.Player1Character);
            StartCoroutine(WriteTextCharacterByCharacter(Player1SpeechText, playerSpeech));
        }
        else if (playerWon == 2)
        {
            // Show player 2 wins speech
            playerSpeech = GetRandomCharacterPhrase(savedSettingsManager.Player2Character);
            StartCoroutine(WriteTextCharacterByCharacter(Player2SpeechText, playerSpeech));
        }
    }

    /// <summary>
    /// Assumes someone has won: any state where player 1 has not reached the winning score is
    /// credited to player 2.
    /// </summary>
    private int GetPlayerWon()
    {
        return player1Score >= WinningScore ? 1 : 2;
    }

    /// <summary>
    /// Types one character every 0.03 s, so 11 characters take about 0.33 s, with a random pitch
    /// from 0.5 to 1.5 each time; PlaySoundEffect skips characters while the previous blip still
    /// plays.
    /// </summary>
    private IEnumerator WriteTextCharacterByCharacter(Text text, string stringContent)
    {
        text.text = string.Empty;
        foreach (char contentChar in stringContent.ToCharArray())
        {
            yield return new WaitForSeconds(PlayerSpeechWriteCharacterIntervalSeconds);
            text.text += contentChar;

            // Change pitch of sound to simulate a different voice
            SpeechAudioSource.pitch = UnityEngine.Random.Range(CharacterSpeech_PitchRangeMin, CharacterSpeech_PitchRangeMax);
            PlaySoundEffect(SpeechAudioSource);
        }
    }

    /// <summary>
    /// The fade-out starts after fade-in plus display seconds, e.g. 0.2 + 1 = 1.2 s for READY. Both
    /// inner coroutines are stored in the instruction-text handles whichever Text is passed, which
    /// is what StopTextFadeInOutCoroutines cancels.
    /// </summary>
    private IEnumerator FadeInOutText(Text text, string stringContent, float fadeInIntervalSeconds, float displayIntervalSeconds, float fadeOutIntervalSeconds)
    {
        instructionTextFadeInCoroutine = FadeInText(text, stringContent, fadeInIntervalSeconds);
        StartCoroutine(instructionTextFadeInCoroutine);
        yield return new WaitForSeconds(fadeInIntervalSeconds + displayIntervalSeconds);
        instructionTextFadeOutCoroutine = FadeOutText(text, fadeOutIntervalSeconds);
        StartCoroutine(instructionTextFadeOutCoroutine);
    }

    /// <summary>
    /// Makes the text visible but transparent, writes the content, then raises alpha by 0.1 every
    /// interval/10 seconds, e.g. 0.05 s steps for a 0.5 s fade. The final assignment snaps alpha to
    /// exactly 1 whatever float rounding left.
    /// </summary>
    private IEnumerator FadeInText(Text text, string stringContent, float fadeInIntervalSeconds)
    {
        // Set text label active and transparent
        text.gameObject.SetActive(true);
        Color textColor = text.color;
        textColor.a = 0;
        text.color = textColor;

        // Set content
        text.text = stringContent;

        // Fade in text
        float numSteps = 10f;
        float stepIntervalSeconds = fadeInIntervalSeconds / numSteps;
        while (textColor.a < 1)
        {
            yield return new WaitForSeconds(stepIntervalSeconds);
            textColor.a += TextFadeInAlphaIncrement;
            text.color = textColor;
        }
        textColor.a = 1;
        text.color = textColor;
    }

    private void SetTextOpaque(Text text)
    {
        Color textColor = text.color;
        textColor.a = 1;
        text.color = textColor;
    }

    /// <summary>
    /// Mirror of FadeInText from full opacity down to 0, then clears the text and restores alpha to
    /// 1 so the next direct assignment is visible.
    /// </summary>
    private IEnumerator FadeOutText(Text text, float fadeOutIntervalSeconds)
    {
        // Set text opaque
        Color textColor = text.color;
        textColor.a = 1;
        text.color = textColor;

        // Fade out text
        float numSteps = 10f;
        float stepIntervalSeconds = fadeOutIntervalSeconds / numSteps;
        while (textColor.a > 0)
        {
            yield return new WaitForSeconds(stepIntervalSeconds);
            textColor.a -= TextFadeOutAlphaIncrement;
            text.color = textColor;
        }
        textColor.a = 0;
        text.color = textColor;

        // Set label text empty
        text.text = string.Empty;

        // Reset label transparency
        textColor.a = 1f;
        text.color = textColor;
    }

    /// <summary>
    /// Plays the click sound, waits for the 0.2 s scale animation, then runs buttonClickAction as
    /// it stands at that moment, so the caller must assign it before starting this.
    /// </summary>
    private IEnumerator ButtonClick(Button button)
    {
        PlaySoundEffect(ButtonClickAudioSource);
        yield return StartCoroutine(ScaleButton(button));
        buttonClickAction();
    }

    /// <summary>
    /// Same sequence with the action passed in, so it does not depend on the shared
    /// buttonClickAction.
    /// </summary>
    private IEnumerator ButtonClickWithDelegate(Button button, ButtonClickActionDelegate method)
    {
        PlaySoundEffect(ButtonClickAudioSource);
        yield return StartCoroutine(ScaleButton(button));
        method();
    }
    /// <summary>
    /// Scales the button by 1.05 for 0.1 s, restores the captured scale, then waits another 0.1 s
    /// so the action runs after the button has settled.
    /// </summary>
    private IEnumerator ScaleButton(Button btn)
    {
        RectTransform buttonRectTransform = btn.GetComponent<RectTransform>();
        Vector3 initialButtonScale = buttonRectTransform.localScale;
        buttonRectTransform.localScale = initialButtonScale * Button_ScaleUpFactor;
        yield return new WaitForSeconds(Button_ScaleUpDuration);
        buttonRectTransform.localScale = initialButtonScale;
        yield return new WaitForSeconds(Button_ScaleDownDuration);
    }

    /// <summary>
    /// Lowers volume by startVolume times deltaTime over fadeTime each frame, e.g. from 1 over 1.5
    /// s at 60 fps about 0.011 per frame, then stops the source and restores the starting volume so
    /// its next Play is at full level.
    /// </summary>
    private IEnumerator FadeOutAudioSourceVolume(AudioSource audioSource, float fadeTime)
    {
        float startVolume = audioSource.volume;
        while (audioSource.volume > 0)
        {
            audioSource.volume -= startVolume * Time.deltaTime / fadeTime;
            yield return new WaitForEndOfFrame();
        }
        audioSource.Stop();
        audioSource.volume = startVolume;
    }

    /// <summary>
    /// Shrinks the orthographic size by 0.1 per second of scaled time until it falls below 4;
    /// StopPlay cancels it when a shot lands.
    /// </summary>
    private IEnumerator ZoomInCamera()
    {
        while (MainCamera.orthographicSize >= CameraMinOrthographicSize)
        {
            MainCamera.orthographicSize -= Time.deltaTime * CameraZoomInSpeed;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Grows the size by 1 per second until it reaches the size captured at start.
    /// </summary>
    private IEnumerator ZoomOutCamera()
    {
        while (MainCamera.orthographicSize < cameraInitialOrthographicSize)
        {
            MainCamera.orthographicSize += Time.deltaTime * CameraZoomOutSpeed;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Sets the mode before the animation so HideMenuUI, called later from TutorialButtonActions,
    /// shows the badges and both players.
    /// </summary>
    public void TutorialButton_Click()
    {
        currentGameState = GameState.Tutorial;
        buttonClickAction = TutorialButtonActions;
        TutorialButton.interactable = false;
        StartCoroutine(ButtonClick(TutorialButton));
    }

    /// <summary>
    /// Sets Practice first so HideMenuUI and SelectPlayers show the practice target and only player
    /// 1's selector.
    /// </summary>
    public void PracticeButton_Click()
    {
        currentGameState = GameState.Practice;
        buttonClickAction = PracticeButtonActions;
        PracticeButton.interactable = false;
        StartCoroutine(ButtonClick(PracticeButton));
    }

    /// <summary>
    /// Stays disabled until ShowMenuUI re-enables it, so the exit action runs once per click
    /// sequence.
    /// </summary>
    public void ExitGameButton_Click()
    {
        buttonClickAction = ExitGameButtonActions;
        ExitGameButton.interactable = false;
        StartCoroutine(ButtonClick(ExitGameButton));
    }
  
}
