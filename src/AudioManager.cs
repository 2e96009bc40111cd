/*
 * Blends the audio mixer to one of the families snapshots by index over one second, starting with
 * index 0.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : Singleton<AudioManager>
{
    public AudioMixerSnapshot[] families;

    public void Start ()
    {
        TransitionTo(0);
    }

    public void TransitionTo(int family_count)
    {
                families[family_count].TransitionTo(1f);
    }
}
