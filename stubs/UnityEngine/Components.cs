// Stand-in for the Unity engine: the built-in components the scripts use. As the stand-in for
// the renderer and speakers, it prints a line when an animator trigger is set, a particle effect
// plays or a sound plays or stops.
namespace UnityEngine
{
    public class Camera : Component
    {
        public float orthographicSize { get; set; } = 5;
    }

    public class Animator : Component
    {
        public float speed { get; set; } = 1;

        public void SetTrigger(string name)
        {
            Host.Print("anim", gameObject.Path + ": " + name);
        }
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
            Host.Print("effect", gameObject.Path);
        }

        public void Stop()
        {
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>
        /// A silent clip of lengthSamples samples at frequency samples a second.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>
    /// Plays in unscaled time: from Play until Stop, or until the clip's length has passed (at the
    /// source's pitch) when it does not loop.
    /// </summary>
    public class AudioSource : Component
    {
        private bool playing;
        private float startTime;

        public AudioClip clip;
        public bool loop;

        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;

        public bool isPlaying
        {
            get
            {
                return playing && clip != null &&
                    (loop || Time.unscaledTime - startTime < clip.length / System.Math.Abs(pitch));
            }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.unscaledTime;
            Host.Print("sound", name);
        }

        public void Stop()
        {
            if (isPlaying)
            {
                Host.Print("sound", name + " stopped");
            }
            playing = false;
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color { get; set; } = new Color(1, 1, 1);
        public bool flipX { get; set; }
    }

    public class Collider : Component
    {
    }
}
