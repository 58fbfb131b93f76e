/*
 * Shows a directional arrow around a charging enemy while it winds up. Initialize spawns the arrow
 * as a hidden child and subscribes to the charger's wind-up flag and charge direction. Each time
 * wind-up turns true, a per-frame blink, pulse and colour loop starts. OnDestroy disposes every
 * subscription.
 */
using UnityEngine;
using UniRx;

public class ChargerIndicatorView : MonoBehaviour
{
    [Header("⚙️ Настройки")]
    [SerializeField] private float offsetDistance = 1.5f;
    [SerializeField] private float pulseSpeed = 8f;
    [SerializeField] private float pulseScale = 0.3f;
    [SerializeField] private float blinkSpeed = 10f;
    [SerializeField] private Color warningColor = Color.red;
    [SerializeField] private Color readyColor = new Color(1f, 0.5f, 0f); // Оранжевый
    
    [SerializeField] private SpriteRenderer _spriteRenderer;

    private ChargerBehaviour _charger;
    private GameObject _indicator;
    private Transform _parentTransform;
    private Vector3 _baseScale;
    private CompositeDisposable _disposables = new CompositeDisposable();

    public void Initialize(ChargerBehaviour charger, GameObject prefab)
    {
        _charger = charger;
        _parentTransform = transform;

        _indicator = Instantiate(prefab, transform);
        _indicator.SetActive(false);

        // ✅ Гарантируем наличие SpriteRenderer
        if (_spriteRenderer == null)
        {
            _spriteRenderer = _indicator.GetComponentInChildren<SpriteRenderer>();
            if (_spriteRenderer == null)
            {
                Debug.LogError("[ChargerIndicatorView] Префаб стрелки не имеет SpriteRenderer!");
                // Returning here skips both subscriptions, so the arrow stays hidden for this
                // charger.
                return;
            }
        }
        // Captured once so the pulse scales from a fixed size instead of compounding frame to
        // frame.
        _baseScale = _indicator.transform.localScale;

        _charger.IsWindingUp.Subscribe(isWindingUp =>
        {
            _indicator.SetActive(isWindingUp);
            if (isWindingUp) StartTelegraphAnimation();
        }).AddTo(_disposables);

        // A zero direction is dropped because it would collapse the arrow onto the charger's
        // centre.
        _charger.ChargeDirection
            .Where(dir => dir != Vector2.zero) // Фильтр через UniRx
            .Subscribe(direction =>
            {
                UpdateIndicatorPosition(direction);
                UpdateIndicatorRotation(direction);
            }).AddTo(_disposables);
    }

    private void UpdateIndicatorPosition(Vector2 direction)
    {
        // Direction (1,0) with the default 1.5 places the arrow 1.5 units to the right in local
        // space.
        Vector3 offset = (Vector3)direction * offsetDistance;
        _indicator.transform.localPosition = offset;
    }

    private void UpdateIndicatorRotation(Vector2 direction)
    {
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        // Subtracting 90 degrees turns the sprite's up axis onto the direction: (0,1) gives 90-90
        // = 0, and (1,0) gives -90. Unlike the position, this sets world rotation.
        _indicator.transform.rotation = Quaternion.Euler(0, 0, angle - 90f);
    }

    private void StartTelegraphAnimation()
    {
        // The loop stops on the first false from IsWindingUp, and the next true starts a fresh
        // one.
        Observable.EveryUpdate()
            .TakeUntil(_charger.IsWindingUp.Where(x => !x))
            .Subscribe(_ =>
            {
                float t = Time.time;

                // Blink
                float blink = (Mathf.Sin(t * blinkSpeed) + 1f) * 0.5f;

                // Pulse
                float pulse = 1f + Mathf.Sin(t * pulseSpeed) * pulseScale;
                _indicator.transform.localScale = _baseScale * pulse;

                // Цвет
                float progress = Mathf.Clamp01(_charger.GetWindupProgress());
                Color color = Color.Lerp(warningColor, readyColor, progress);
                // Alpha swings between 0.5 and 1, and scale stays within 1 ± pulseScale (0.7 to
                // 1.3 by default). Colour moves from warningColor to readyColor as the clamped
                // progress rises.
                color.a = 0.5f + blink * 0.5f;
                _spriteRenderer.color = color;
            })
            .AddTo(_disposables);
    }

    private void OnDestroy() => _disposables?.Dispose();
}
