using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sounds, music and voices on three channels of its own. Channel volumes are kept in
/// PlayerPrefs; a volume of 0 means the channel is off.
/// </summary>
public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
	public enum E_AudioChanel
	{
		Sound,
		Music,
		Voice
	}

	private const float DEFAULT_VOLUME = 0.5f;

	private AudioSource soundSource;
	private AudioSource musicSource;
	private AudioSource voiceSource;
	private Coroutine musicFadeCoroutine;
	private Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();

	protected override void Awake()
	{
		base.Awake();
		// Music goes on across scene loads.
		DontDestroyOnLoad(gameObject);

		soundSource = gameObject.AddComponent<AudioSource>();
		musicSource = gameObject.AddComponent<AudioSource>();
		voiceSource = gameObject.AddComponent<AudioSource>();
		soundSource.volume = GetVolume(E_AudioChanel.Sound);
		musicSource.volume = GetVolume(E_AudioChanel.Music);
		voiceSource.volume = GetVolume(E_AudioChanel.Voice);
	}

	public float GetVolume(E_AudioChanel chanel)
	{
		return PlayerPrefs.GetFloat("audio_volume_" + chanel, DEFAULT_VOLUME);
	}

	public void SetVolume(E_AudioChanel chanel, float volume)
	{
		PlayerPrefs.SetFloat("audio_volume_" + chanel, volume);
		PlayerPrefs.Save();

		GetSource(chanel).volume = volume;
	}

	/// <summary>
	/// path is a Resources path; the clip is loaded once and kept.
	/// </summary>
	public void PlaySound(string path)
	{
		AudioClip clip;
		if (!sounds.TryGetValue(path, out clip))
		{
			clip = Resources.Load<AudioClip>(path);
			sounds.Add(path, clip);
		}
		PlaySound(clip);
	}

	public void PlaySound(AudioClip clip)
	{
		if (clip == null)
		{
			return;
		}
		soundSource.PlayOneShot(clip);
	}

	/// <summary>
	/// fadeTime: seconds over which the music rises from silence to the channel volume; 0 starts it
	/// at full volume.
	/// </summary>
	public void PlayMusic(AudioClip clip, bool loop, float fadeTime)
	{
		StopMusic();
		if (clip == null)
		{
			return;
		}

		musicSource.clip = clip;
		musicSource.loop = loop;
		musicSource.volume = fadeTime > 0f ? 0f : GetVolume(E_AudioChanel.Music);
		musicSource.Play();

		if (fadeTime > 0f)
		{
			musicFadeCoroutine = StartCoroutine(FadeInMusic(fadeTime));
		}
	}

	public void StopMusic()
	{
		if (musicFadeCoroutine != null)
		{
			StopCoroutine(musicFadeCoroutine);
		}
		musicFadeCoroutine = null;

		musicSource.Stop();
		musicSource.volume = GetVolume(E_AudioChanel.Music);
	}

	public bool IsPlayMusic()
	{
		return musicSource.isPlaying;
	}

	/// <summary>
	/// A new voice cuts the one playing. A null clip is ignored.
	/// </summary>
	public void PlayVoice(AudioClip clip)
	{
		if (clip == null)
		{
			return;
		}
		voiceSource.Stop();
		voiceSource.clip = clip;
		voiceSource.Play();
	}

	public void StopVoice()
	{
		voiceSource.Stop();
	}

	public bool IsPlayVoice()
	{
		return voiceSource.isPlaying;
	}

	private AudioSource GetSource(E_AudioChanel chanel)
	{
		switch (chanel)
		{
			case E_AudioChanel.Music:
				return musicSource;
			case E_AudioChanel.Voice:
				return voiceSource;
			default:
				return soundSource;
		}
	}

	private IEnumerator FadeInMusic(float fadeTime)
	{
		float factor = 0f;
		while (factor < 1f)
		{
			factor += Time.deltaTime / fadeTime;
			if (factor > 1f)
			{
				factor = 1f;
			}
			// Reads the channel volume every frame, so a settings change during the fade holds.
			musicSource.volume = GetVolume(E_AudioChanel.Music) * factor;

			yield return null;
		}
		musicFadeCoroutine = null;
	}
}
