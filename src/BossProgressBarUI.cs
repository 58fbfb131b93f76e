/*
 * Drives a boss bar from BossTimer events. Before the boss arrives it shows countdown text and a
 * progress fill. At the warning phase it enlarges the bar, flashes colors and slides two side
 * images outward, and on spawn it shows a boss label. BindToBossHp switches the same fill to the
 * boss's HP, with an optional delayed fill trailing behind it. On boss death it drops the HP
 * subscription, kills running tweens and restores the captured scale, positions and colors. Timer
 * subscriptions end with this object through AddTo; the HP subscription is managed by hand.
 */
using System;
using DG.Tweening;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class BossProgressBarUI : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private RectTransform barParent;
    [SerializeField] private Image progressFill;
    [SerializeField] private Image hpFillDelayed;
    [SerializeField] private TMP_Text timerText;
    [SerializeField] private RectTransform leftImage;
    [SerializeField] private RectTransform rightImage;
    
    [Header("Settings")]
    [SerializeField] private Color normalColor = Color.white;
    [SerializeField] private Color warningColor = Color.red;
    [SerializeField] private Color bossColor = new(1f, 0.3f, 0.3f);
    [SerializeField] private Color hpColor = Color.red;
    [SerializeField] private Color hpDelayedColor = new(1f, 0.5f, 0f);
    
    [Header("Animation Settings")]
    [SerializeField] private float progressBarScaleMultiplier = 1.5f;
    [SerializeField] private float progressBarScaleDuration = 0.5f;
    [SerializeField] private float imageSlideDistance = 100f;
    [SerializeField] private float imageSlideDuration = 0.4f;
    [SerializeField] private float delayedFillSpeed = 0.3f;
    [SerializeField] private float showDuration = 0.5f;
    
    /// <summary>
    /// Read from BossTimer.Instance in Start, so the timer singleton must exist by then.
    /// </summary>
    private BossTimer _timer;
    private IDisposable _hpSubscription;
    /// <summary>
    /// Divisor for HP fill; replaced on each bind.
    /// </summary>
    private float _maxHp;
    
    /// <summary>
    /// These three values are captured in Start before any tween runs, so OnBossDeath can return to
    /// the pre-warning layout.
    /// </summary>
    private Vector3 originalScale;
    private Vector3 originalLeftPos;
    private Vector3 originalRightPos;
    
    
    private void Start()
    {
        _timer = BossTimer.Instance;
        
        originalScale = barParent.localScale;
        originalLeftPos = leftImage.localPosition;
        originalRightPos = rightImage.localPosition;
        
        // The side images stay hidden until the warning phase slides them out.
        leftImage.gameObject.SetActive(false);
        rightImage.gameObject.SetActive(false);
        
        _timer.TimeRemainingProp
            .Subscribe(UpdateTime)
            .AddTo(this);
        
        _timer.OnWarningPhase
            .Subscribe(OnWarning)
            .AddTo(this);
            
        _timer.OnBossSpawn
            .Subscribe(_ => OnBossSpawn())
            .AddTo(this);
            
        _timer.OnBossDeath
            .Subscribe(_ => OnBossDeath())
            .AddTo(this);
        
        // Fills the text and bar from the current time straight away, without waiting for the
        // subscription to emit.
        UpdateTime(_timer.TimeRemaining);
    }
    
    /// <summary>
    /// Ignores its argument and reads both the formatted text and the progress from the timer
    /// itself.
    /// </summary>
    private void UpdateTime(float time)
    {
        timerText.text = _timer.GetFormattedTime();
        
        if (progressFill != null)
        {
            progressFill.fillAmount = _timer.GetProgress();
        }
    }
    
    private void OnWarning(float timeToBoss)
    {

        // A loop count of -1 repeats forever, swinging between the current color and the warning
        // color. It stops only on DOKill in OnBossSpawn or OnBossDeath.
        timerText.DOColor(warningColor, 0.3f)
            .SetLoops(-1, LoopType.Yoyo)
            .SetEase(Ease.Linear);
        
        // Example: with original scale 1 and multiplier 1.5, the bar grows to 1.5 over 0.5 s and
        // overshoots slightly with OutBack.
        barParent.DOScale(originalScale * progressBarScaleMultiplier, progressBarScaleDuration)
            .SetEase(Ease.OutBack);
        
        if (progressFill != null)
        {
            progressFill.DOColor(warningColor, 0.3f)
                .SetEase(Ease.OutQuad);
        }
        
        leftImage.gameObject.SetActive(true);
        // The two slides mirror each other. With the default distance of 100, the left image ends
        // 100 units left of its start and the right image 100 units right.
        leftImage.DOLocalMoveX(originalLeftPos.x - imageSlideDistance, imageSlideDuration)
            .SetEase(Ease.OutBack);
        
        rightImage.gameObject.SetActive(true);
        rightImage.DOLocalMoveX(originalRightPos.x + imageSlideDistance, imageSlideDuration)
            .SetEase(Ease.OutBack);
    }
    
    private void OnBossSpawn()
    {
        // Stops the endless color loop and any slides in progress. The bar's scale tween is not
        // killed, so the bar stays enlarged during the fight.
        timerText.DOKill();
        leftImage.DOKill();
        rightImage.DOKill();
        
        timerText.color = bossColor;
        timerText.text = "БОСС!";
        timerText.transform.DOPunchScale(Vector3.one * 0.5f, 0.5f, 2, 1);
    }
    
    /// <summary>
    /// Resets both fills to full and uses the HP color. Disposing any earlier subscription means a
    /// rebind leaves a single HP source.
    /// </summary>
    public void BindToBossHp(IReadOnlyReactiveProperty<float> hpProperty, float maxHp)
    {
        _maxHp = maxHp;
        progressFill.DOColor(hpColor, 0.3f).SetEase(Ease.OutQuad);
        progressFill.fillAmount = 1f;
        
        if (hpFillDelayed != null)
        {
            hpFillDelayed.color = hpDelayedColor;
            hpFillDelayed.fillAmount = 1f;
        }

        _hpSubscription?.Dispose();
        _hpSubscription = hpProperty.Subscribe(UpdateBossHp);
    }
    
    private void UpdateBossHp(float currentHp)
    {
        // Example: 250 of 1000 HP gives 0.25. Overheal or negative HP is clamped to the 0 to 1
        // range.
        var targetFill = Mathf.Clamp01(currentHp / _maxHp);
        
        // The main fill arrives in 0.1 s while the delayed fill takes delayedFillSpeed (0.3 s by
        // default). The gap between them shows recent damage.
        progressFill.DOFillAmount(targetFill, 0.1f).SetEase(Ease.OutQuad);
        
        if (hpFillDelayed != null)
        {
            hpFillDelayed.DOFillAmount(targetFill, delayedFillSpeed).SetEase(Ease.Linear);
        }
    }
    
    private void OnBossDeath()
    {
        // Disposed first so late HP changes cannot start fill tweens during the victory animation.
        _hpSubscription?.Dispose();
        _hpSubscription = null;
        
        timerText.DOKill();
        barParent.DOKill();
        progressFill.DOKill();
        leftImage.DOKill();
        rightImage.DOKill();
        
        timerText.color = normalColor;
        timerText.text = "ПОБЕДА!";
        
        // The text pops to 1.5 scale, then returns to 1 in a chained 0.3 s tween.
        timerText.transform.DOScale(Vector3.one * 1.5f, 0.3f).OnComplete(() =>
        {
            timerText.transform.DOScale(Vector3.one, 0.3f);
        });
        
        barParent.DOScale(originalScale, 0.3f).SetEase(Ease.OutQuad);
        
        // Each image is hidden only after it has slid back to its captured position.
        leftImage.DOLocalMoveX(originalLeftPos.x, imageSlideDuration)
            .OnComplete(() => leftImage.gameObject.SetActive(false));
        
        rightImage.DOLocalMoveX(originalRightPos.x, imageSlideDuration)
            .OnComplete(() => rightImage.gameObject.SetActive(false));
        
        progressFill.DOColor(normalColor, 0.3f).SetEase(Ease.OutQuad);
    }
    
    /// <summary>
    /// Needed because the HP subscription is not registered with AddTo.
    /// </summary>
    private void OnDestroy()
    {
        _hpSubscription?.Dispose();
    }
}
