/*
 * Drives an XP bar's fill from PlayerXp progress, easing toward the new value whenever XP or level
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

public class XpUI : MonoBehaviour
{
    [SerializeField] private Image xpImage;
    [SerializeField] private PlayerXp playerXp;
    
    [Header("Animation")]
    [SerializeField] private float fillAnimDuration = 0.3f;
    [SerializeField] private Ease fillEase = Ease.OutCubic;

    private Tween _xpTween;

    private void Start()
    {
        // Слушаем изменения XP
        playerXp.XPProp.Subscribe(_ => AnimateFill()).AddTo(this);
        playerXp.LevelProp.Subscribe(_ => AnimateFill()).AddTo(this);
        
        // Инициализируем без анимации
        UpdateInstant();
    }

    private void AnimateFill()
    {
        float targetFill = playerXp.GetProgress();
        // Killing the running tween lets the new one start from the fill shown now, so rapid gains
        // never fight each other.
        _xpTween?.Kill();
        // SetLink also ends the tween when this object is destroyed.
        _xpTween = DOTween.To(
            () => xpImage.fillAmount,
            x => xpImage.fillAmount = x,
            targetFill,
            fillAnimDuration
        ).SetEase(fillEase).SetLink(gameObject);
    }

    private void UpdateInstant()
    {
        xpImage.fillAmount = playerXp.GetProgress();
    }

    private void OnDestroy()
    {
        _xpTween?.Kill();
    }
}
