/*
 * Exposes audio and notification toggles as booleans. The three audio toggles map onto
 * AudioManager channel volumes, and the notification toggle is kept in plain PlayerPrefs. Reading
 * or setting an audio toggle creates the AudioManager object if none exists yet.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class SettingsGame
{
    /// <summary>
    /// This is the volume a channel gets when switched on. A toggle reads as on for any nonzero
    /// volume, including volumes set elsewhere.
    /// </summary>
    private const float SOUND_VOLUME = 0.5f;
    private const float MUSIC_VOLUME = 0.5f;
    private const float VOICE_VOLUME = 0.5f;

    public static bool Sound
    {
        get { return SingletonMonoBehaviour<AudioManager>.Instance.GetVolume(AudioManager.E_AudioChanel.Sound) != 0f; }
        set { SingletonMonoBehaviour<AudioManager>.Instance.SetVolume(AudioManager.E_AudioChanel.Sound, value ? SOUND_VOLUME : 0f); }
    }

    public static bool Music
    {
        get { return SingletonMonoBehaviour<AudioManager>.Instance.GetVolume(AudioManager.E_AudioChanel.Music) != 0f; }
        set { SingletonMonoBehaviour<AudioManager>.Instance.SetVolume(AudioManager.E_AudioChanel.Music, value ? MUSIC_VOLUME : 0f); }
    }

    public static bool Voice
    {
        get { return SingletonMonoBehaviour<AudioManager>.Instance.GetVolume(AudioManager.E_AudioChanel.Voice) != 0f; }
        set { SingletonMonoBehaviour<AudioManager>.Instance.SetVolume(AudioManager.E_AudioChanel.Voice, value ? VOICE_VOLUME : 0f); }
    }

    public static bool Notification
    {
        // Defaults to on when never saved.
        get { return PlayerPrefs.GetInt("settings_notification", 1) != 0; }
        set { PlayerPrefs.SetInt("settings_notification", value ? 1 : 0); }
    }
}
