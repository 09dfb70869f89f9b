/*
 * Plays sound effects either as one-shots on its own AudioSource or at a world position. It uses
 * the "sound" pref volume, 1 by default, and registers the static Instance.
 */
using UnityEngine;

public class SFXController : MonoBehaviour
{
    public static SFXController Instance;
    public AudioClip DefMenuSound;
    AudioSource source;

    void Awake()
    {
        Instance = this;
        source = GetComponent<AudioSource>();
        ChangeVolumeSound(PlayerPrefs.GetFloat("sound", 1));
    }

    public void PlaySFX(AudioClip clip)
    {
        source.PlayOneShot(clip);
    }

    public void PlaySFX(AudioClip clip, Vector3 position)
    {
        // PlayClipAtPoint makes its own temporary source, so only this source's volume carries
        // over.
        AudioSource.PlayClipAtPoint(clip, position, source.volume);
    }

    public void ChangeVolumeSound(float volume)
    {
        source.volume = volume;
    }
}
