/*
 * Plays camera feedback from one scene-wide component: a position shake and a zoom that narrows
 * the view and then eases back to its resting size or field of view. Awake registers the instance
 * and records the camera's projection mode and resting zoom values once, and every zoom and reset
 * returns to those values. HitEffect runs both effects, scaled by one multiplier. Running tweens
 * are kept in fields so a new call can stop the old one first, and all tweens ignore
 * Time.timeScale, so they still play while the game is paused.
 */
using DG.Tweening;
using UnityEngine;

public class CameraShakeController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Camera mainCamera;

    [Header("Shake Settings")]
    [SerializeField] private float shakeDuration = 0.3f;
    [SerializeField] private float shakeStrength = 0.5f;
    [SerializeField] private int shakeVibrato = 10;
    [SerializeField] private float shakeRandomness = 90f;

    [Header("Zoom Settings")]
    [SerializeField] private float zoomDuration = 0.2f;
    [SerializeField] private float zoomOutDuration = 0.4f;
    [SerializeField] private float zoomAmount = 2f;
    [SerializeField] private Ease zoomInEase = Ease.OutQuad;
    [SerializeField] private Ease zoomOutEase = Ease.InOutQuad;

    private float _defaultOrthoSize;
    private float _defaultFOV;
    private bool _isOrthographic;

    private Tween _zoomTween;
    private Tween _shakeTween;

    public static CameraShakeController Instance { get; private set; }

    private void Awake()
    {
        // A second copy destroys its whole GameObject and returns, so the instance registered
        // first is kept.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }

        // Resting values are read only here, so later changes to the camera's size, field of view
        // or projection mode made elsewhere are not picked up.
        if (mainCamera != null)
        {
            _isOrthographic = mainCamera.orthographic;
            _defaultOrthoSize = mainCamera.orthographicSize;
            _defaultFOV = mainCamera.fieldOfView;
        }
    }

    public void Shake(float strengthMultiplier = 1f, float durationMultiplier = 1f)
    {
        if (mainCamera == null) return;

        // Example: a strength of 0.5 with a multiplier of 2 gives 1.0, applied over the 0.3-second
        // duration.
        float strength = shakeStrength * strengthMultiplier;
        float duration = shakeDuration * durationMultiplier;

        // Completes the running shake, which puts the camera back at rest, so two shakes never
        // drive the transform at once and the new one settles where the old one started.
        _shakeTween?.Kill(true);
        _shakeTween = mainCamera.transform.DOShakePosition(duration, strength, shakeVibrato, shakeRandomness)
            .SetUpdate(UpdateType.Normal, true)
            .SetEase(Ease.OutQuad)
            .SetTarget(mainCamera.transform);
    }

    public void ZoomInAndOut(Transform target = null, float zoomMultiplier = 1f)
    {
        if (mainCamera == null) return;

        // Stops any running zoom and snaps back to the resting value first, so repeated calls
        // never stack their offsets.
        ResetZoom();

        float zoomOffset = zoomAmount * zoomMultiplier;

        if (_isOrthographic)
        {
            // Example: a resting size of 5 with zoomAmount 2 gives 3, and the smaller size zooms
            // in. Nothing limits the result.
            float targetZoom = _defaultOrthoSize - zoomOffset;

            _zoomTween = DOTween.To(() => mainCamera.orthographicSize, x => mainCamera.orthographicSize = x, targetZoom, zoomDuration)
                .SetEase(zoomInEase)
                .SetUpdate(UpdateType.Normal, true)
                .SetTarget(mainCamera)
                .OnComplete(() =>
                {
                    // The return leg is stored in _zoomTween from the completion callback, so
                    // ResetZoom can also stop it partway.
                    _zoomTween = DOTween.To(() => mainCamera.orthographicSize, x => mainCamera.orthographicSize = x, _defaultOrthoSize, zoomOutDuration)
                        .SetEase(zoomOutEase)
                        .SetUpdate(UpdateType.Normal, true)
                        .SetTarget(mainCamera);
                });
        }
        else
        {
            // A lower field of view zooms in. Example: 60 minus 2 gives 58 degrees.
            float targetFOV = _defaultFOV - zoomOffset;

            _zoomTween = DOTween.To(() => mainCamera.fieldOfView, x => mainCamera.fieldOfView = x, targetFOV, zoomDuration)
                .SetEase(zoomInEase)
                .SetUpdate(UpdateType.Normal, true)
                .SetTarget(mainCamera)
                .OnComplete(() =>
                {
                    _zoomTween = DOTween.To(() => mainCamera.fieldOfView, x => mainCamera.fieldOfView = x, _defaultFOV, zoomOutDuration)
                        .SetEase(zoomOutEase)
                        .SetUpdate(UpdateType.Normal, true)
                        .SetTarget(mainCamera);
                });
        }
    }

    public void HitEffect(Transform target = null, float intensityMultiplier = 1f)
    {
        // One multiplier scales strength, duration and zoom depth together, so a value of 2
        // doubles all three.
        Shake(intensityMultiplier, intensityMultiplier);
        ZoomInAndOut(target, intensityMultiplier);
    }

    public void ResetCamera()
    {
        ResetZoom();
        // The shake is completed rather than just stopped, which returns the camera to rest. The
        // zoom needs no completion because ResetZoom writes the resting value back itself.
        _shakeTween?.Kill(true);
        _shakeTween = null;
    }

    private void ResetZoom()
    {
        _zoomTween?.Kill();
        _zoomTween = null;

        if (mainCamera == null) return;

        if (_isOrthographic)
        {
            mainCamera.orthographicSize = _defaultOrthoSize;
        }
        else
        {
            mainCamera.fieldOfView = _defaultFOV;
        }
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the static, so a duplicate destroyed in Awake leaves
        // the real instance in place.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
