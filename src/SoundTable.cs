using UnityEngine;

/// <summary>
/// The game's music, played by type.
/// </summary>
public class SoundTable : MonoBehaviour
{
    public enum TYPE
    {
        MAIN_MENU_THEME_MUSIC
    }

    public static SoundTable Instance;

    [SerializeField]
    private AudioSource source;
    /// <summary>Clips indexed by TYPE.</summary>
    [SerializeField]
    private AudioClip[] music;

    private void Awake()
    {
        Instance = this;
    }

    public void PlayMusic(TYPE type)
    {
        source.clip = music[(int)type];
        source.loop = true;
        source.volume = Configure.Instance.MusicVolume;
        source.Play();
    }
}
