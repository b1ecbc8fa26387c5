// Stand-in for Unity's audio (UnityEngine): sources log the clip they play; nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object { public float length; }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        float started = -1f;
        public bool isPlaying => started >= 0f && clip != null && (loop || Time.time == started || Time.time - started < clip.length);
        public void Play() { if (clip == null) return; started = Time.time; Log(clip); }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) Log(c); }
        static void Log(AudioClip c) { Debug.Log("[audio] " + c.name); }
    }
    public class AudioListener : Behaviour { public static float volume = 1f; }
}
