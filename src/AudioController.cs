using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Music and sounds by clip name (Resources), through AudioSources on an object of its own: two
/// for music (intro and loop), one per sound name.
/// </summary>
public class AudioController : Singleton_Normal<AudioController>
{
    private GameObject _go;
    private AudioSource _intro, _loop;
    private Dictionary<string, AudioSource> _sounds = new Dictionary<string, AudioSource>();
    private Tween _fade;

    public AudioController()
    {
        _go = new GameObject("AudioController");
        _intro = _go.AddComponent<AudioSource>();
        _loop = _go.AddComponent<AudioSource>();
    }

    public void BGMPlay(string name, float volume, float fadeIn)
    {
        BGMPlay(new string[] { name }, volume, fadeIn, 0, 0, 0);
    }

    /// <summary>
    /// Plays names[0] after delay; with more names the last one loops once the intro has ended
    /// (plus loopDelay), otherwise names[0] loops. loopFadeIn is not used (callers pass 0).
    /// </summary>
    public void BGMPlay(string[] names, float volume, float fadeIn, float delay, float loopDelay, float loopFadeIn)
    {
        StopMusic();
        SetVolume(fadeIn > 0 ? 0 : volume);
        _intro.clip = Resources.Load<AudioClip>(names[0]);
        _intro.loop = names.Length == 1;
        _intro.PlayDelayed(delay);
        if (names.Length > 1)
        {
            _loop.clip = Resources.Load<AudioClip>(names[names.Length - 1]);
            _loop.loop = true;
            _loop.PlayDelayed(delay + _intro.clip.length + loopDelay);
        }
        if (fadeIn > 0)
        {
            _fade = DOTween.To(() => _intro.volume, SetVolume, volume, fadeIn);
        }
    }

    public void BGMStop(float fade)
    {
        if (fade > 0)
        {
            _fade?.Kill();
            _fade = DOTween.To(() => _intro.volume, SetVolume, 0f, fade).OnComplete(StopMusic);
        }
        else
        {
            StopMusic();
        }
    }

    public void SoundPlay(string name, float volume, float pitch, float delay)
    {
        AudioSource source;
        if (!_sounds.TryGetValue(name, out source))
        {
            source = _go.AddComponent<AudioSource>();
            source.clip = Resources.Load<AudioClip>(name);
            _sounds[name] = source;
        }
        source.volume = volume;
        source.pitch = pitch;
        source.PlayDelayed(delay);
    }

    private void SetVolume(float volume)
    {
        _intro.volume = _loop.volume = volume;
    }

    private void StopMusic()
    {
        _fade?.Kill();
        _intro.Stop();
        _loop.Stop();
    }
}
