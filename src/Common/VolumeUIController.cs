/*
 * Keeps three UI sliders in step with the AudioManager singleton's master, SFX and music volumes.
 * On enable, the sliders are first set from the manager's current values, then listeners are
 * attached, so later slider moves push their values back to the manager. On disable, the same
 * listeners are removed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Common
{
    /// <summary>
    /// Управляет UI элементами громкости (слайдеры для обхода Unity Events).
    /// </summary>
    public class VolumeUIController : MonoBehaviour
    {
        [SerializeField]
        private Slider volumeMasterSlider;

        [SerializeField]
        private Slider volumeSoundSlider;

        [SerializeField]
        private Slider volumeMusicSlider;

        /// <summary>
        /// True only while SyncSlidersWithAudioManager writes slider values; the change handlers
        /// check it and skip calling the manager's setters.
        /// </summary>
        private bool _isInitializing = false;

        private void OnEnable()
        {
            SyncSlidersWithAudioManager();
            // Listeners are added after the sync, so the initial values written there do not reach
            // the setters.
            volumeMasterSlider.onValueChanged.AddListener(OnMasterChanged);
            volumeSoundSlider.onValueChanged.AddListener(OnSoundChanged);
            volumeMusicSlider.onValueChanged.AddListener(OnMusicChanged);
        }

        private void OnDisable()
        {
            volumeMasterSlider.onValueChanged.RemoveListener(OnMasterChanged);
            volumeSoundSlider.onValueChanged.RemoveListener(OnSoundChanged);
            volumeMusicSlider.onValueChanged.RemoveListener(OnMusicChanged);
        }

        private void SyncSlidersWithAudioManager()
        {
            var manager = AudioManager.Instance;
            // If the manager is missing, an error is logged and the sliders keep their current
            // values; OnEnable still attaches the listeners afterwards.
            if (manager == null)
            {
                Debug.LogError("[VolumeUI] AudioManager.Instance не найден!");
                return;
            }

            _isInitializing = true;

            var masterVolume = AudioManager.Instance.GetMasterVolume();
            var soundVolume = AudioManager.Instance.GetSFXVolume();
            var musicVolume = AudioManager.Instance.GetMusicVolume();

            volumeMasterSlider.value = masterVolume;
            volumeSoundSlider.value = soundVolume;
            volumeMusicSlider.value = musicVolume;

            _isInitializing = false;
            Debug.Log($"[VolumeUI] 🎚 Синхронизация: Master={volumeMasterSlider.value:F2}, " +
                      $"SFX={volumeSoundSlider.value:F2}, Music={volumeMusicSlider.value:F2}");
        }

        private void OnMasterChanged(float value)
        {
            if (_isInitializing) return;
            AudioManager.Instance.SetMasterVolume(value);
        }

        private void OnSoundChanged(float value)
        {
            if (_isInitializing) return;
            AudioManager.Instance.SetSFXVolume(value);
        }

        private void OnMusicChanged(float value)
        {
            if (_isInitializing) return;
            AudioManager.Instance.SetMusicVolume(value);
        }
    }
}
