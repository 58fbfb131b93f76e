using DG.Tweening;
using UnityEngine;

/// <summary>
/// Music and sound effects for every scene: one instance survives scene loads, later copies
/// destroy themselves. Volumes are kept in PlayerPrefs.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private const string MasterVolumeKey = "MasterVolume";
    private const string SFXVolumeKey = "SFXVolume";
    private const string MusicVolumeKey = "MusicVolume";

    public static AudioManager Instance { get; private set; }

    [SerializeField] private AudioSource musicSource;
    [SerializeField] private AudioSource sfxSource;
    [SerializeField] private SoundList[] soundList;

    private float _masterVolume;
    private float _sfxVolume;
    private float _musicVolume;
    /// <summary>Music fade-in factor, 0..1, on top of the master and music volumes.</summary>
    private float _musicFade = 1f;
    private Tween _fadeTween;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        _masterVolume = PlayerPrefs.GetFloat(MasterVolumeKey, 1f);
        _sfxVolume = PlayerPrefs.GetFloat(SFXVolumeKey, 1f);
        _musicVolume = PlayerPrefs.GetFloat(MusicVolumeKey, 1f);
        ApplyVolumes();
    }

    /// <summary>
    /// Plays the clip from its start; bpm is accepted for callers that know it, nothing here uses
    /// it. A null clip plays nothing.
    /// </summary>
    public void PlayMusic(AudioClip clip, bool loop, float bpm = -1f)
    {
        if (clip == null)
            return;

        StartMusic(clip, loop, 0f, 1f);
    }

    /// <summary>
    /// Switches to the clip at the given time (wrapped to its length) and fades it in over fade
    /// seconds of real time. A null clip plays nothing.
    /// </summary>
    public void ChangeMusicWithTime(AudioClip clip, float time, bool loop = true, float fade = 1f)
    {
        if (clip == null)
            return;

        StartMusic(clip, loop, clip.length > 0f ? time % clip.length : 0f, 0f);
        _fadeTween = DOTween.To(() => _musicFade, x =>
            {
                _musicFade = x;
                ApplyVolumes();
            }, 1f, fade)
            .SetUpdate(true);
    }

    /// <summary>
    /// Stops any fade, sets the fade factor and plays the clip from the given time.
    /// </summary>
    private void StartMusic(AudioClip clip, bool loop, float time, float fade)
    {
        _fadeTween?.Kill();
        _musicFade = fade;
        ApplyVolumes();

        musicSource.clip = clip;
        musicSource.loop = loop;
        musicSource.time = time;
        musicSource.Play();
    }

    public float GetCurrentMusicTime()
    {
        return musicSource.time;
    }

    public void StopMusic()
    {
        _fadeTween?.Kill();
        musicSource.Stop();
    }

    /// <summary>
    /// Plays one clip of the SoundList entry with this name, picked at random when it has several.
    /// </summary>
    public void PlaySFX(string name, float volume = 1f)
    {
        foreach (SoundList entry in soundList)
        {
            if (entry.name != name)
                continue;

            if (entry.Sounds == null || entry.Sounds.Length == 0)
                return;

            AudioClip clip = entry.Sounds[Random.Range(0, entry.Sounds.Length)];
            if (clip != null)
                sfxSource.PlayOneShot(clip, volume);
            return;
        }

        Debug.LogWarning($"[AudioManager] Звук не найден: {name}");
    }

    public float GetMasterVolume() => _masterVolume;

    public float GetSFXVolume() => _sfxVolume;

    public float GetMusicVolume() => _musicVolume;

    public void SetMasterVolume(float value)
    {
        _masterVolume = value;
        SaveVolume(MasterVolumeKey, value);
    }

    public void SetSFXVolume(float value)
    {
        _sfxVolume = value;
        SaveVolume(SFXVolumeKey, value);
    }

    public void SetMusicVolume(float value)
    {
        _musicVolume = value;
        SaveVolume(MusicVolumeKey, value);
    }

    private void SaveVolume(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
        PlayerPrefs.Save();
        ApplyVolumes();
        Debug.Log($"[AudioManager] 🔊 {key} = {value:F2}");
    }

    private void ApplyVolumes()
    {
        musicSource.volume = _masterVolume * _musicVolume * _musicFade;
        sfxSource.volume = _masterVolume * _sfxVolume;
    }
}
