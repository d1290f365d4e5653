// Stand-in for the Unity engine: scripts, coroutines and the frame loop, with time and input.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>
        /// Runs the routine at once up to its first yield.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartRoutine(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Host.StopRoutine(routine);
        }

        internal void Call(string methodName, object value = null)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            }
        }

        internal override Component Clone()
        {
            MonoBehaviour copy = (MonoBehaviour)base.Clone();
            copy.started = false;
            return copy;
        }
    }

    public class YieldInstruction
    {
    }

    public class Coroutine : YieldInstruction
    {
        internal bool done;
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// What a host program calls to drive the stand-in: it steps frames and sets each frame's input.
    /// </summary>
    public static class Host
    {
        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public Coroutine handle = new Coroutine();
            public float resumeAt;
            public int waitFrame;
        }

        private static List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        private static List<Routine> routines = new List<Routine>();
        private static HashSet<System.Action> endOfFrame = new HashSet<System.Action>();
        private static bool pendingMouseDown;
        private static Vector3 pendingMousePosition;
        private static KeyCode pendingKey;
        private static int frame;

        /// <summary>
        /// Set by Application.Quit: the host ends its loop.
        /// </summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// Starts an empty scene at time 0, with saved preferences read anew from their file.
        /// </summary>
        public static void Reset()
        {
            scripts = new List<MonoBehaviour>();
            routines = new List<Routine>();
            endOfFrame = new HashSet<System.Action>();
            pendingMouseDown = false;
            pendingKey = KeyCode.None;
            QuitRequested = false;
            frame = 0;
            Time.Reset();
            Input.Set(false, new Vector3(), KeyCode.None);
            PlayerPrefs.Reload();
        }

        /// <summary>
        /// A mouse press at a pixel position, origin bottom left, seen in the next frame only.
        /// </summary>
        public static void Press(Vector3 position)
        {
            pendingMouseDown = true;
            pendingMousePosition = position;
        }

        /// <summary>
        /// A key press seen in the next frame only.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            pendingKey = key;
        }

        /// <summary>
        /// One frame: Start for new scripts, Update for the active ones, then the coroutines whose
        /// wait is over, then those waiting for the end of the frame, then the screen.
        /// </summary>
        public static void Step(float deltaSeconds)
        {
            frame++;
            Time.Advance(deltaSeconds);
            Input.Set(pendingMouseDown, pendingMouseDown ? pendingMousePosition : Input.mousePosition, pendingKey);
            pendingMouseDown = false;
            pendingKey = KeyCode.None;

            scripts.RemoveAll(script => script.gameObject.destroyed || !script.gameObject.components.Contains(script));
            List<MonoBehaviour> active = scripts.Where(script => script.gameObject.activeInHierarchy).ToList();
            foreach (MonoBehaviour script in active.Where(script => !script.started))
            {
                script.started = true;
                script.Call("Start");
            }
            foreach (MonoBehaviour script in active.Where(script => script.gameObject.activeInHierarchy))
            {
                script.Call("Update");
            }

            routines.RemoveAll(routine => !routine.owner.gameObject.activeInHierarchy);
            foreach (Routine routine in routines.ToList())
            {
                object wait = routine.body.Current;
                // A wait begun in this frame ends in a later one, as in Unity.
                bool ready = routine.waitFrame < frame && (wait is WaitForSeconds ? Time.time >= routine.resumeAt
                    : wait is Coroutine inner ? inner.done
                    : !(wait is WaitForEndOfFrame));
                if (ready)
                {
                    Resume(routine);
                }
            }
            foreach (Routine routine in routines.Where(routine => routine.body.Current is WaitForEndOfFrame).ToList())
            {
                Resume(routine);
            }
            foreach (System.Action action in endOfFrame.ToList())
            {
                action();
            }
            endOfFrame.Clear();
            Input.Set(false, Input.mousePosition, KeyCode.None);
        }

        internal static void AtEndOfFrame(System.Action action)
        {
            endOfFrame.Add(action);
        }

        internal static void Print(string kind, string text)
        {
            System.Console.WriteLine(("[" + kind + "] " + text).TrimEnd());
        }

        internal static void Register(MonoBehaviour script)
        {
            scripts.Add(script);
            script.Call("Awake");
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Resume(routine);
            return routine.handle;
        }

        internal static void StopRoutine(IEnumerator body)
        {
            routines.RemoveAll(routine => routine.body == body);
        }

        private static void Resume(Routine routine)
        {
            if (!routines.Contains(routine))
            {
                return;
            }
            if (!routine.body.MoveNext())
            {
                routines.Remove(routine);
                routine.handle.done = true;
                // One waiting for this routine goes on at once.
                foreach (Routine waiting in routines.Where(waiting => waiting.body.Current == routine.handle).ToList())
                {
                    Resume(waiting);
                }
                return;
            }
            routine.waitFrame = frame;
            if (routine.body.Current is WaitForSeconds wait)
            {
                routine.resumeAt = Time.time + wait.seconds;
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        internal static float unscaledTime { get; private set; }

        internal static void Reset()
        {
            time = 0;
            deltaTime = 0;
            timeScale = 1;
            unscaledTime = 0;
        }

        internal static void Advance(float unscaledDeltaTime)
        {
            unscaledTime += unscaledDeltaTime;
            // deltaTime is the whole step times timeScale with no upper limit here, unlike Unity,
            // which caps it at Time.maximumDeltaTime after a long frame.
            deltaTime = unscaledDeltaTime * timeScale;
            time += deltaTime;
        }
    }

    /// <summary>
    /// Only two keys exist in this stub, unlike Unity's KeyCode, which lists every key; Escape
    /// keeps Unity's value.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        private static bool mouseButtonDown;
        private static KeyCode keyDown;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int button)
        {
            // Only the left button, 0, is ever reported as pressed in this stub, unlike Unity,
            // which also reports the right and middle buttons.
            return button == 0 && mouseButtonDown;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return key != KeyCode.None && key == keyDown;
        }

        internal static void Set(bool mouseDown, Vector3 position, KeyCode key)
        {
            mouseButtonDown = mouseDown;
            mousePosition = position;
            keyDown = key;
        }
    }

    /// <summary>
    /// A fixed landscape screen of 1920 by 1080 pixels.
    /// </summary>
    public static class Screen
    {
        public static int width
        {
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }
    }
}
