/*
 * Draws an aim line from this object along the sniper's aim direction. A UniRx subscription to
 * IsAiming shows or hides the line. Update then sets the line's endpoints, colour and width from
 * AimProgress each frame while aiming, and OnDestroy disposes the subscription.
 */
using System;
using UniRx;
using UnityEngine;

// Прицел — визуальная линия-наводка (UniRx версия)
public class SniperLaserView : MonoBehaviour
{
    private SniperBehaviour _sniper;
    private SniperConfig _config;
    private LineRenderer _lineRenderer;

    private const float LASER_LENGTH = 100f;
    private readonly CompositeDisposable _disposables = new CompositeDisposable();

    // Инициализация с подписками
    public void Initialize(SniperBehaviour sniper, SniperConfig config,
        GameObject prefab)
    {
        _sniper = sniper;
        _config = config;

        // Создание из префаба
        var laserInstance = Instantiate(prefab, transform);
        // The prefab copy is parented here and reset so the line's source stays on this object.
        laserInstance.transform.localPosition = Vector3.zero;
        laserInstance.transform.localRotation = Quaternion.identity;

        // Получаем LineRenderer из префаба
        _lineRenderer = laserInstance.GetComponentInChildren<LineRenderer>();

        if (_lineRenderer == null)
        {
            Debug.LogError($"[SniperLaserView] Префаб лазера не имеет LineRenderer!");
            // Returning here skips the subscription, so the line never shows, and Update also
            // returns early.
            return;
        }

        _lineRenderer.positionCount = 2;
        // World space is needed because the endpoints below are computed in world coordinates.
        _lineRenderer.useWorldSpace = true;
        _lineRenderer.enabled = false;

        // === Подписка на IsAiming через UniRx ===
        _sniper.IsAiming
            .Subscribe(isAiming =>
            {
                _lineRenderer.enabled = isAiming;
            })
            .AddTo(_disposables);
    }

    private void Update()
    {
        // The null check comes first, so _sniper is never read when Initialize has not set up a
        // line.
        if (_lineRenderer == null || !_sniper.IsAiming.Value)
            return;

        // Читаем ReactiveProperty напрямую
        Vector2 aimDirection = _sniper.AimDirection.Value;
        float aimProgress = _sniper.AimProgress.Value;

        Vector3 startPos = transform.position;
        // The end point is 100 times aimDirection, so the line is 100 units long when the
        // direction has unit length.
        Vector3 endPos = startPos + (Vector3)aimDirection * LASER_LENGTH;

        _lineRenderer.SetPosition(0, startPos);
        _lineRenderer.SetPosition(1, endPos);

        // Цвет
        Color laserColor = Color.Lerp(_config.AimColor, _config.FireColor, aimProgress);
        _lineRenderer.startColor = laserColor;
        // Scaling the colour by 0.7 also lowers alpha, so the far end is dimmer and more
        // transparent.
        _lineRenderer.endColor = laserColor * 0.7f;

        // Ширина
        float width = _config.LaserWidth * (1f + aimProgress * 0.8f);
        // Width grows with progress; for example, LaserWidth 0.1 at full progress gives 0.18 at
        // the start, tapering to 0.09 at the end.
        _lineRenderer.startWidth = width;
        _lineRenderer.endWidth = width * 0.5f;
    }

    private void OnDestroy()
    {
        _disposables?.Dispose();
    }
}
