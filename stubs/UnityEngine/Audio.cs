// Stand-in for the engine's AudioClip, AudioSource and AudioListener: no sound, the state is kept.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_clip;
        bool m_playing;

        public AudioClip clip
        {
            get { return m_clip; }
            set { m_clip = value; }
        }

        public bool isPlaying
        {
            get { return m_playing; }
        }

        public void Play()
        {
            if (!enabled || !gameObject.active)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            m_playing = m_clip != null;
        }

        public void Stop()
        {
            m_playing = false;
        }

        // The engine plays the clip on a temporary object; no sound is made here.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }
    }

    public class AudioListener : Behaviour
    {
        static float s_volume = 1f;
        static bool s_pause;

        public static float volume
        {
            get { return s_volume; }
            set { s_volume = value; }
        }

        public static bool pause
        {
            get { return s_pause; }
            set { s_pause = value; }
        }
    }
}
