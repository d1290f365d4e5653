// The game's one scene, built in code the way the scripts look it up: an object for each public
// field of MainManager, named after the field and holding the component of the field's type.
// Art and sound are blank placeholders. It also plays the part of the scene's buttons and of the
// tumbleweed's animation event.
using System.Linq;
using System.Reflection;
using System.Text;
using EZCameraShake;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build must run before Click or Show, since both read Manager and Show also reads
/// TumbleweedAnimator; Build is the only code here that sets them.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Every AudioSource gets a clip this long, so 0.25 s at 44100 samples a second gives 11025
    /// samples, and a non-looping sound at pitch 1 reports isPlaying for 0.25 s after Play.
    /// </summary>
    public const float SoundSeconds = 0.25f;
    /// <summary>
    /// Show prints the camera's position minus this value, so a camera at rest reads as offset
    /// (0.00, 0.00, 0.00) and any shake shows as a nonzero offset.
    /// </summary>
    public static readonly Vector3 CameraPosition = new Vector3(0, 0, -10);

    public MainManager Manager;
    public Animator TumbleweedAnimator;

    public static GameScene Build()
    {
        MainManager m = new GameObject("MainManager").AddComponent<MainManager>();
        GameObject prefabs = Make("Prefabs", null);
        // The prefab characters themselves stay active and only this parent is hidden, so they are
        // not activeInHierarchy, while Instantiate copies them to the root with their own active
        // flag and the copies are active.
        prefabs.SetActive(false);
        m.FiremanPrefab = Character("FiremanPrefab", prefabs, new Vector3());
        m.CowgirlPrefab = Character("CowgirlPrefab", prefabs, new Vector3());

        m.Players = Make("Players", null);
        m.Player1 = Character("Player1", m.Players, new Vector3(-3.5f, -2, 0));
        m.Player2 = Character("Player2", m.Players, new Vector3(3.5f, -2, 0));
        m.Player2.GetComponent<SpriteRenderer>().flipX = true;
        // PlayerPractice stands where Player2 stands.
        m.PlayerPractice = Character("PlayerPractice", m.Players, new Vector3(3.5f, -2, 0));
        m.Player1Animator = m.Player1.GetComponent<Animator>();
        m.Player2Animator = m.Player2.GetComponent<Animator>();
        m.PlayerPracticeAnimator = m.PlayerPractice.GetComponent<Animator>();
        // Characters carry no ParticleSystem of their own, and each gets WaterSplash then
        // WaterDrip children, which GetComponentsInChildren returns in that order; concatenating
        // Player1, Player2 and PlayerPractice therefore puts splash and drip at indexes 0 and 1, 2
        // and 3, and 4 and 5.
        ParticleSystem[] effects = m.Player1.GetComponentsInChildren<ParticleSystem>()
            .Concat(m.Player2.GetComponentsInChildren<ParticleSystem>())
            .Concat(m.PlayerPractice.GetComponentsInChildren<ParticleSystem>()).ToArray();
        m.Player1_WaterSplash = effects[0];
        m.Player1_WaterDrip = effects[1];
        m.Player2_WaterSplash = effects[2];
        m.Player2_WaterDrip = effects[3];
        m.PlayerPractice_WaterSplash = effects[4];
        m.PlayerPractice_WaterDrip = effects[5];

        m.Player1_Gun = Make("Player1_Gun", m.Players);
        m.Player1GunAnimator = m.Player1_Gun.AddComponent<Animator>();
        m.Player1Gun_WaterShoot = Make("Player1Gun_WaterShoot", m.Player1_Gun).AddComponent<ParticleSystem>();
        m.Player1Gun_WaterDribble = Make("Player1Gun_WaterDribble", m.Player1_Gun).AddComponent<ParticleSystem>();
        m.Player2_Gun = Make("Player2_Gun", m.Players);
        m.Player2GunAnimator = m.Player2_Gun.AddComponent<Animator>();
        m.Player2Gun_WaterShoot = Make("Player2Gun_WaterShoot", m.Player2_Gun).AddComponent<ParticleSystem>();
        m.Player2Gun_WaterDribble = Make("Player2Gun_WaterDribble", m.Player2_Gun).AddComponent<ParticleSystem>();

        m.Badges = Make("Badges", null);
        m.Props = Make("Props", null);
        m.DogAnimator = Make("DogAnimator", m.Props).AddComponent<Animator>();
        // TumbleweedRollAnimation looks up TumbleweedAnimationManager on its own object every
        // Update, so the manager, its animator and the roll script must share this one object.
        GameObject tumbleweed = Make("Tumbleweed", m.Props);
        TumbleweedAnimationManager tumbleweedManager = tumbleweed.AddComponent<TumbleweedAnimationManager>();
        tumbleweedManager.TumbleweedAnimator = tumbleweed.AddComponent<Animator>();
        tumbleweed.AddComponent<TumbleweedRollAnimation>();
        // Both panels start hidden, so the objects the loop below puts under them are not
        // activeInHierarchy, and Click answers "is not shown" for their buttons until a panel is
        // opened.
        m.SettingsPanel = Make("SettingsPanel", null);
        m.SettingsPanel.SetActive(false);
        m.ExitPanel = Make("ExitPanel", null);
        m.ExitPanel.SetActive(false);
        // CameraShaker takes its rest pose from the transform in Start, so the camera is placed
        // here before any frame runs.
        m.MainCamera = Make("MainCamera", null).AddComponent<Camera>();
        m.MainCamera.transform.position = CameraPosition;
        m.MainCamera.gameObject.AddComponent<CameraShaker>();

        // What is left: the badges and their effects, the texts, buttons, images and sounds.
        foreach (FieldInfo field in typeof(MainManager).GetFields().Where(field => field.GetValue(m) == null))
        {
            string name = field.Name;
            // The _BadgeEffect test comes first because those names also contain "_Badge"; for a
            // field X_BadgeEffect the parent is the object already stored in field X, so that
            // field must be filled earlier in the loop, otherwise the cast of null leaves the
            // effect at the root.
            GameObject parent = name.EndsWith("_BadgeEffect") ? (GameObject)typeof(MainManager).GetField(name.Replace("_BadgeEffect", "")).GetValue(m)
                : name.Contains("_Badge") ? m.Badges
                : name.StartsWith("SettingsPanel_") || name == "SettingsCloseButton" ? m.SettingsPanel
                : name.StartsWith("ExitPanel") ? m.ExitPanel : null;
            // GameObject fields get a bare object with a SpriteRenderer, UnityEngine.UI types get
            // a RectTransform as their transform plus the component, and any other type gets just
            // that component.
            GameObject gameObject = field.FieldType == typeof(GameObject) ? new GameObject(name, typeof(SpriteRenderer))
                : field.FieldType.Namespace == "UnityEngine.UI" ? new GameObject(name, typeof(RectTransform), field.FieldType)
                : new GameObject(name, field.FieldType);
            // A null parent leaves the object at the root, and since SetParent keeps the world
            // position, every one of these objects stays at the origin.
            gameObject.transform.SetParent(parent?.transform);
            // The component type is only known at run time, so GetComponent<T> is made generic
            // through reflection; it returns the component the constructor just added.
            field.SetValue(m, field.FieldType == typeof(GameObject) ? gameObject
                : typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(field.FieldType).Invoke(gameObject, null));
        }
        // Show prints a button's label from the first Text among its children, so these three
        // toggles get one, and their text appears in brackets.
        foreach (Button toggle in new[] { m.SettingsPanel_MusicToggleButton, m.SettingsPanel_SoundEffectsToggleButton, m.SettingsPanel_VibrateToggleButton })
        {
            new GameObject("Label", typeof(RectTransform), typeof(Text)).transform.SetParent(toggle.transform);
        }
        // This also covers sources filled in the loop above; only the menu music and tension
        // sources loop, and the rest stop reporting isPlaying after SoundSeconds.
        foreach (FieldInfo field in typeof(MainManager).GetFields().Where(field => field.FieldType == typeof(AudioSource)))
        {
            AudioSource source = (AudioSource)field.GetValue(m);
            source.clip = AudioClip.Create(field.Name, (int)(SoundSeconds * 44100), 1, 44100, false);
            source.loop = source == m.MenuMusicAudioSource || source == m.TensionAudioSource;
        }
        m.CreditsText.text = "Made with water pistols. Version <Version>";
        m.Player1HighlightImage.gameObject.SetActive(false);
        return new GameScene { Manager = m, TumbleweedAnimator = tumbleweedManager.TumbleweedAnimator };
    }

    /// <summary>
    /// What the scene's button of that field does: only while it is shown and interactable, it
    /// calls MainManager's NAME_Click. Returns why not, or null when it was clicked.
    /// </summary>
    public string Click(string buttonName)
    {
        // An unknown name makes GetField return null and the ?. gives null, and a field of another
        // type fails the as cast, so both cases report "is not a button".
        Button button = typeof(MainManager).GetField(buttonName)?.GetValue(Manager) as Button;
        if (button == null)
        {
            return buttonName + " is not a button";
        }
        // activeInHierarchy is false when any ancestor is inactive, and a button that is both
        // hidden and non-interactable is reported as "is not shown".
        if (!button.gameObject.activeInHierarchy || !button.interactable)
        {
            return buttonName + (button.gameObject.activeInHierarchy ? " is not interactable" : " is not shown");
        }
        // The method name is the field name with _Click appended, so SettingsCloseButton calls
        // SettingsCloseButton_Click with no arguments.
        typeof(MainManager).GetMethod(buttonName + "_Click").Invoke(Manager, null);
        return null;
    }

    /// <summary>
    /// The screen as text: the time, the shown texts and buttons, the open panels, the camera and
    /// the tumbleweed.
    /// </summary>
    public string Show()
    {
        StringBuilder screen = new StringBuilder();
        screen.AppendLine(string.Format("time {0:F2} s", Time.time));
        // Fields are read in GetFields order, and each value matches at most one branch.
        foreach (FieldInfo field in typeof(MainManager).GetFields())
        {
            object value = field.GetValue(Manager);
            if (value is Text text && text.gameObject.activeInHierarchy && text.text.Length > 0)
            {
                screen.AppendLine(string.Format("text {0}: {1}", field.Name, text.text));
            }
            else if (value is Button button && button.gameObject.activeInHierarchy)
            {
                Text label = button.GetComponentInChildren<Text>();
                screen.AppendLine(string.Format("button {0}{1}{2}", field.Name, button.interactable ? string.Empty : " (not interactable)",
                    label == null ? string.Empty : " [" + label.text + "]"));
            }
            else if (value is GameObject panel && field.Name.EndsWith("Panel") && panel.activeSelf)
            {
                screen.AppendLine("open " + field.Name);
            }
        }
        // While a shake runs the offset is nonzero, for example (0.03, -0.05, 0.01).
        screen.AppendLine(string.Format("camera size {0:F2}, offset {1}", Manager.MainCamera.orthographicSize,
            Manager.MainCamera.transform.position - CameraPosition));
        screen.AppendLine(string.Format("tumbleweed speed {0:F2}", TumbleweedAnimator.speed));
        return screen.ToString();
    }

    private static GameObject Make(string name, GameObject parent)
    {
        GameObject gameObject = new GameObject(name);
        // The new object is at the origin, so SetParent, which keeps the world position, gives it
        // a local position of minus the parent's position.
        gameObject.transform.SetParent(parent?.transform);
        return gameObject;
    }

    private static GameObject Character(string name, GameObject parent, Vector3 position)
    {
        GameObject character = Make(name, parent);
        // Setting the position after parenting makes it a world position.
        character.transform.position = position;
        character.AddComponent<Animator>();
        character.AddComponent<SpriteRenderer>();
        // The order WaterSplash then WaterDrip fixes the particle indexes Build reads.
        Make("WaterSplash", character).AddComponent<ParticleSystem>();
        Make("WaterDrip", character).AddComponent<ParticleSystem>();
        return character;
    }
}

/// <summary>
/// The tumbleweed's placeholder roll loop: it plays at the animator's speed and, each time the loop
/// ends, fires the animation event SetTumbleweedAnimationSpeedRandom.
/// </summary>
public class TumbleweedRollAnimation : MonoBehaviour
{
    public const float LoopSeconds = 2f;

    /// <summary>
    /// The time into the current loop, measured in animation time rather than real time.
    /// </summary>
    private float played;

    void Update()
    {
        TumbleweedAnimationManager tumbleweed = GetComponent<TumbleweedAnimationManager>();
        // At speed 0.5 a loop lasts 4 real seconds, and at speed 0 played stops growing and the
        // event never fires.
        played += Time.deltaTime * tumbleweed.TumbleweedAnimator.speed;
        if (played >= LoopSeconds)
        {
            // Subtracting keeps the overshoot, so played at 2.1 becomes 0.1, and the next loop is
            // not lengthened by frame timing.
            played -= LoopSeconds;
            tumbleweed.SetTumbleweedAnimationSpeedRandom();
        }
    }
}
