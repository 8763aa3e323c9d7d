using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// One of AudioManager's sources, over a UnityEngine.AudioSource. What plays is volume (the
/// game's own level, which fades move) times overallVolume (the player's option level).
/// </summary>
public class AudioSourceAgent
{
    public AudioSource source;

    private Func<string, AudioClip> findClip;
    private float _volume = 1;
    private float _overallVolume = 1;
    private Tweener fadeTween;

    public AudioSourceAgent(AudioSource source, Func<string, AudioClip> findClip)
    {
        this.source = source;
        this.findClip = findClip;
        ApplyVolume();
    }

    public float volume
    {
        get { return _volume; }
        set
        {
            _volume = value;
            ApplyVolume();
        }
    }

    public float overallVolume
    {
        get { return _overallVolume; }
        set
        {
            _overallVolume = value;
            ApplyVolume();
        }
    }

    void ApplyVolume()
    {
        source.volume = _volume * _overallVolume;
    }

    public bool isPlaying
    {
        get { return source.isPlaying; }
    }

    public bool loop
    {
        get { return source.loop; }
        set { source.loop = value; }
    }

    public void Play()
    {
        source.Play();
    }

    /// <summary>
    /// Plays the AudioManager's clip of that name from the start, replacing the source's clip.
    /// </summary>
    public void Play(string clipName)
    {
        AudioClip clip = findClip != null ? findClip(clipName) : null;
        if (clip == null)
        {
            Debug.Log("AudioSourceAgent: no clip named " + clipName);
            return;
        }
        PlayClip(clip);
    }

    /// <summary>
    /// Makes the clip the source's clip and plays it from the start. A null clip stops the source.
    /// </summary>
    internal void PlayClip(AudioClip clip)
    {
        if (clip == null)
        {
            source.Stop();
            return;
        }
        source.clip = clip;
        source.Play();
    }

    public void Stop()
    {
        source.Stop();
    }

    public void Pause()
    {
        source.Pause();
    }

    public void UnPause()
    {
        source.UnPause();
    }

    /// <summary>
    /// Plays the clip over whatever the source plays.
    /// </summary>
    public void PlayOneShot(AudioClip clip)
    {
        if (clip == null)
            return;
        source.PlayOneShot(clip);
    }

    /// <summary>
    /// Tweens volume to end over the seconds. A new fade on this source replaces the one before.
    /// </summary>
    public Tweener DOFade(float end, float seconds)
    {
        if (fadeTween != null)
            fadeTween.Kill();
        fadeTween = DOTween.To(() => volume, v => volume = v, end, seconds);
        return fadeTween;
    }

    /// <summary>
    /// Fades to silence over the seconds, then calls back.
    /// </summary>
    public void Fade(float seconds, Action onFaded)
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(DOFade(0, seconds));
        seq.AppendCallback(() =>
        {
            if (onFaded != null)
                onFaded();
        });
    }
}
