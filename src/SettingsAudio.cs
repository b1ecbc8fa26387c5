/*
 * Keeps working copies of the audio values from Configure and edits them from the panel's buttons.
 * It writes them back only on Save, when the listener and music volumes are applied too.
 */
using IceEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Audio settings: options sound on, music in game; sound and music volumes.
/// </summary>
public class SettingsAudio : SettingsBase
{
    [SerializeField]
    private Text volumeLabel;
    [SerializeField]
    private Text musicVolumeLabel;
    private float volume;
    private float musicVolume;

    public override void Load()
    {
        Configure c = Configure.Instance;
        // This order must match the indexes Apply writes and the order of the option labels on the
        // panel.
        options = new bool[] { c.AudioEnabled, c.MusicIngame };
        volume = c.AudioVolume;
        musicVolume = c.MusicVolume;
        Loaded();
    }

    public override void Reset()
    {
        options = new bool[] { true, false };
        volume = 0.5f;
        musicVolume = 0.25f;
        Changed();
    }

    protected override void Apply()
    {
        Configure c = Configure.Instance;
        c.AudioEnabled = options[0];
        c.MusicIngame = options[1];
        c.AudioVolume = volume;
        c.MusicVolume = musicVolume;
        ApplyVolumes();
    }

    /// <summary>
    /// Hands the saved volumes to the listener and the music player.
    /// </summary>
    public static void ApplyVolumes()
    {
        // With sound off the listener goes to 0 but the saved volume stays, so turning sound back
        // on restores the old level. Music volume is passed on either way.
        AudioListener.volume = Configure.Instance.AudioEnabled ? Configure.Instance.AudioVolume : 0f;
        SoundManager.MusicVolume = Configure.Instance.MusicVolume;
    }

    protected override void Show()
    {
        base.Show();
        SetText(volumeLabel, Percent(volume));
        SetText(musicVolumeLabel, Percent(musicVolume));
    }

    public void ChangeVolume(float step)
    {
        // Clamped to 0..1, so 0.95 plus a step of 0.1 gives 1, shown as 100 %.
        volume = Mathf.Clamp01(volume + step);
        Changed();
    }

    public void ChangeMusicVolume(float step)
    {
        musicVolume = Mathf.Clamp01(musicVolume + step);
        Changed();
    }
}
