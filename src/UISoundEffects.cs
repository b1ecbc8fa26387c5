using System;
using UnityEngine;

/// <summary>
/// Menu and shop sound effects, played by clip name.
/// </summary>
public class UISoundEffects : MonoBehaviour
{
    public static UISoundEffects Instance;

    [SerializeField]
    private AudioSource source;
    [SerializeField]
    private AudioClip[] clips;
    /// <summary>Volume of hover sounds, relative to clicks.</summary>
    [SerializeField]
    private float hoverVolume = 0.5f;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Plays the clip; a click (the default) at full volume, a hover quieter.
    /// </summary>
    public void PlayOneShot(string clip, bool click = true)
    {
        AudioClip c = Array.Find(clips, a => a != null && a.name == clip);
        if (c == null)
        {
            Debug.LogWarning("No sound effect " + clip);
            return;
        }
        source.PlayOneShot(c, click ? 1f : hoverVolume);
    }
}
