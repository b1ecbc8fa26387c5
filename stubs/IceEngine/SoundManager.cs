// Replacement for the maker's engine library (IceEngine), which cannot be had: the sound manager object and the music volume.
using UnityEngine;

namespace IceEngine
{
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance { get; private set; }
        public static float MusicVolume { get; set; } = 1f;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
