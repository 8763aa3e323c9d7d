using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The game's sound, kept across scenes (the first copy wins; a later copy destroys itself).
/// Wiring: the scene may assign four AudioSources to musicAudio, musicAudio2, efxAudio and
/// subtitleAudio; any left empty gets its own AudioSource added to this object. Awake wraps them
/// as musicSource (music), musicSource2 (the second music track, e.g. the wind), efxSource
/// (effects) and subtitleSource (narration). Named clips come from clips, looked up by clip name.
/// The player's option volumes are read from the PREF_F_* prefs (default 1).
/// </summary>
public class AudioManager : MonoBehaviour {

	public static AudioManager instance;

	public AudioSource musicAudio;
	public AudioSource musicAudio2;
	public AudioSource efxAudio;
	public AudioSource subtitleAudio;

	public AudioClip[] clips;

	public AudioSourceAgent musicSource;
	public AudioSourceAgent musicSource2;
	public AudioSourceAgent efxSource;
	public AudioSourceAgent subtitleSource;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		musicSource = new AudioSourceAgent(SourceOrNew(musicAudio), GetClip);
		musicSource2 = new AudioSourceAgent(SourceOrNew(musicAudio2), GetClip);
		efxSource = new AudioSourceAgent(SourceOrNew(efxAudio), GetClip);
		subtitleSource = new AudioSourceAgent(SourceOrNew(subtitleAudio), GetClip);

		float efxVolume = PlayerPrefs.GetFloat(PrefDef.PREF_F_EFX_VOLUME, 1);
		float musicVolume = PlayerPrefs.GetFloat(PrefDef.PREF_F_MUSIC_VOLUME, 1);
		float narVolume = PlayerPrefs.GetFloat(PrefDef.PREF_F_NAR_VOLUME, 1);
		efxSource.overallVolume = efxVolume;
		musicSource.overallVolume = musicVolume;
		musicSource2.overallVolume = musicVolume;
		subtitleSource.overallVolume = narVolume;
	}

	AudioSource SourceOrNew(AudioSource s)
	{
		if (s != null)
			return s;
		return gameObject.AddComponent<AudioSource>();
	}

	/// <summary>
	/// The clip of that name in clips, or null.
	/// </summary>
	public AudioClip GetClip(string clipName)
	{
		if (clips == null)
			return null;
		foreach (AudioClip clip in clips)
		{
			if (clip != null && clip.name == clipName)
				return clip;
		}
		return null;
	}

	/// <summary>
	/// oneShot true plays the clip over whatever the effect source plays; false makes it the
	/// source's clip and plays it from the start (so a repeated ring restarts, and StopEFX stops
	/// it).
	/// </summary>
	public void PlayEFX(AudioClip clip, bool oneShot = true)
	{
		if (clip == null)
			return;
		if (oneShot)
			efxSource.PlayOneShot(clip);
		else
			efxSource.PlayClip(clip);
	}

	public void PlayEFX(string clipName, bool oneShot = true)
	{
		AudioClip clip = GetClip(clipName);
		if (clip == null)
		{
			Debug.Log("AudioManager: no clip named " + clipName);
			return;
		}
		PlayEFX(clip, oneShot);
	}

	public void StopEFX()
	{
		efxSource.Stop();
	}

	public void PlayBGM(AudioClip clip)
	{
		musicSource.PlayClip(clip);
	}

	public void PlayBGM(string clipName)
	{
		musicSource.Play(clipName);
	}

	public void PlaySubtitle(AudioClip clip)
	{
		subtitleSource.PlayClip(clip);
	}

	/// <summary>
	/// Fades the effects to silence over the seconds, then calls back. With restoreVolume the
	/// effect volume goes back to its level before the fade afterwards, so later effects are heard.
	/// </summary>
	public void FadeEFX(float seconds, Action onFaded, bool restoreVolume)
	{
		FadeSource(efxSource, 0, seconds, onFaded, restoreVolume);
	}

	/// <summary>
	/// Fades the music to endVolume over the seconds, then calls back. With restoreVolume the music
	/// volume goes back to its level before the fade afterwards, so the next music is heard.
	/// </summary>
	public void FadeBGM(float seconds, Action onFaded, bool restoreVolume, float endVolume)
	{
		FadeSource(musicSource, endVolume, seconds, onFaded, restoreVolume);
	}

	void FadeSource(AudioSourceAgent agent, float endVolume, float seconds, Action onFaded, bool restoreVolume)
	{
		float before = agent.volume;
		Sequence seq = DOTween.Sequence();
		seq.Append(agent.DOFade(endVolume, seconds));
		seq.AppendCallback(() =>
		{
			if (onFaded != null)
				onFaded();
			if (restoreVolume)
				agent.volume = before;
		});
	}

	/// <summary>
	/// Fades every source to silence over the seconds, stops them, puts their volumes back for what
	/// plays next, then calls back once.
	/// </summary>
	public void FadeAll(float seconds, Action onFaded)
	{
		AudioSourceAgent[] agents = new AudioSourceAgent[] { musicSource, musicSource2, efxSource, subtitleSource };
		float[] before = new float[agents.Length];
		Sequence seq = DOTween.Sequence();
		for (int i = 0; i < agents.Length; i++)
		{
			before[i] = agents[i].volume;
			if (i == 0)
				seq.Append(agents[i].DOFade(0, seconds));
			else
				seq.Join(agents[i].DOFade(0, seconds));
		}
		seq.AppendCallback(() =>
		{
			for (int i = 0; i < agents.Length; i++)
			{
				agents[i].Stop();
				agents[i].volume = before[i];
			}
			if (onFaded != null)
				onFaded();
		});
	}
}
