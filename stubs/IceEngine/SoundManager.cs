// Replacement for the maker's engine library (IceEngine), which cannot be had: music and sound effects through AudioSources.
using UnityEngine;

namespace IceEngine
{
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance { get; private set; }
        static float musicVolume = 1f;
        AudioSource music;
        AudioSource effects;

        public static float MusicVolume
        {
            get { return musicVolume; }
            set
            {
                musicVolume = value;
                if (Instance != null)
                {
                    Instance.music.volume = value;
                }
            }
        }

        void Awake()
        {
            Instance = this;
            music = gameObject.AddComponent<AudioSource>();
            music.loop = true;
            music.volume = musicVolume;
            effects = gameObject.AddComponent<AudioSource>();
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void PlayMusic(AudioClip clip)
        {
            if (music.clip == clip && music.isPlaying)
            {
                return;
            }
            music.clip = clip;
            music.Play();
        }

        public void StopMusic()
        {
            music.Stop();
        }

        public void PlaySound(AudioClip clip)
        {
            effects.PlayOneShot(clip);
        }
    }
}
