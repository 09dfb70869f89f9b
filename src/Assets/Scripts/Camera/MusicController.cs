/*
 * Plays background music by state through one AudioSource on an object whose whole root survives
 * scene loads. Awake registers the static Instance and applies the saved "music" volume, 1 by
 * default. ChangeState picks the clip at the state's index, so the clips array must follow the
 * enum's order.
 */
using UnityEngine;

public class MusicController : MonoBehaviour
{
    public enum MUSIC_STATE
    {
        MAIN_MENU, CAMP, DUNGEON, DUNGEON_EVENT, BOSS
    }

    public static MusicController Instance;
    public MUSIC_STATE MusicState;
    public AudioClip[] clips;            // one clip for each MUSIC_STATE
    AudioSource source;

    void Awake()
    {
        Instance = this;
        source = GetComponent<AudioSource>();
        DontDestroyOnLoad(transform.root.gameObject);
        Init();
    }

    public void Init()
    {
        ChangeVolumeMusic(PlayerPrefs.GetFloat("music", 1));
    }

    public void ChangeState(MUSIC_STATE state)
    {
        MusicState = state;
        // Returning early keeps the track from restarting when the same clip is asked for again.
        if (source.clip == clips[(int)state])
            return;
        source.clip = clips[(int)state];
        source.Play();
    }

    public void ChangeVolumeMusic(float volume)
    {
        source.volume = volume;
    }
}
