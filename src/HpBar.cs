/*
 * Shows a ship's HP as an image fill that tweens toward each new HP value. Init sets the fill
 * directly, then subscribes. Each change kills the running tween and starts a new one from the
 * current fill, so rapid hits retarget smoothly. A repeat Init disposes the old subscription, so
 * the bar follows only the latest ship.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;


public class HpBar : MonoBehaviour
{
    [Header("Animation")]
    [SerializeField] private float animationDuration = 0.25f;
    [SerializeField] private Ease animationEase = Ease.OutCubic;

    [SerializeField] private Image hpImage;

    private System.IDisposable _hpSub;
    private Tween _hpTween;

    public void Init(ShipState shipState)
    {
        _hpSub?.Dispose();
        hpImage.fillAmount = shipState.Hp.Value / shipState.MaxHp;
        _hpSub = shipState.Hp.Subscribe((currentHp) =>
        {
            // Example: 30 of 120 HP tweens the fill to 0.25 over 0.25 s.
            var normalized = Mathf.Clamp01(currentHp / shipState.MaxHp);

            _hpTween?.Kill();
            _hpTween = DOTween
                .To(
                    getter: () => hpImage.fillAmount,
                    setter: x => hpImage.fillAmount = x,
                    endValue: normalized,
                    duration: animationDuration
                )
                .SetEase(animationEase);
        });
    }

    private void OnDestroy()
    {
        _hpSub?.Dispose();
        _hpTween?.Kill();
    }
}
