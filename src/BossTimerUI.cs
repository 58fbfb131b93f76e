/*
 * Shows a boss countdown from BossTimer events, without boss HP. The display covers the countdown
 * text and fill, the warning-phase enlarge, flash and slide-out, a boss label on spawn, and
 * victory text on death. Start captures the original positions and scale and ties every
 * subscription to this object with AddTo. On spawn it kills every running tween, including the bar
 * scale and fill. On death it resets only the text, so the bar size, fill color and side images
 * stay as the spawn left them.
 */
using DG.Tweening;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class BossTimerUI : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private TMP_Text timerText;
    [SerializeField] private Image progressFill;
    [SerializeField] private RectTransform progressBarParent;
    [SerializeField] private RectTransform leftImage;
    [SerializeField] private RectTransform rightImage;
    
    [Header("Settings")]
    [SerializeField] private Color normalColor = Color.white;
    [SerializeField] private Color warningColor = Color.red;
    [SerializeField] private Color bossColor = new Color(1f, 0.3f, 0.3f);
    
    [Header("Animation Settings")]
    [SerializeField] private float progressBarScaleMultiplier = 1.5f;
    [SerializeField] private float progressBarScaleDuration = 0.5f;
    [SerializeField] private float imageSlideDistance = 100f;
    [SerializeField] private float imageSlideDuration = 0.4f;
    
    private BossTimer _timer;
    
    private Vector3 originalLeftPos;
    private Vector3 originalRightPos;
    /// <summary>
    /// The bar's scale before the warning phase, used as the base for the multiplier.
    /// </summary>
    private Vector3 originalScale;
    
    private void Start()
    {
        // The side images stay hidden until the warning phase slides them out.
        leftImage.gameObject.SetActive(false);
        rightImage.gameObject.SetActive(false);
        
        _timer = BossTimer.Instance;
        
        // Сохраняем исходную позицию
        originalLeftPos = leftImage.localPosition;
        originalRightPos = rightImage.localPosition;
        originalScale = progressBarParent.localScale;
        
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
        
        // Fills text and bar immediately instead of waiting for the first emission.
        UpdateTime(_timer.TimeRemaining);
    }
    
    /// <summary>
    /// The time argument is ignored; text and progress come from the timer.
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

        // Repeats forever until a DOKill call.
        timerText.DOColor(warningColor, 0.3f)
            .SetLoops(-1, LoopType.Yoyo)
            .SetEase(Ease.Linear);
        
        progressBarParent.DOScale(originalScale * progressBarScaleMultiplier, progressBarScaleDuration)
            .SetEase(Ease.OutBack);
        
        if (progressFill != null)
        {
            progressFill.DOColor(warningColor, 0.3f)
                .SetEase(Ease.OutQuad);
        }
        
        leftImage.gameObject.SetActive(true);
        // The slides mirror each other: by default the left image moves 100 units left and the
        // right image 100 units right of their saved positions.
        leftImage.DOLocalMoveX(originalLeftPos.x - imageSlideDistance, imageSlideDuration)
            .SetEase(Ease.OutBack);
        
        rightImage.gameObject.SetActive(true);
        rightImage.DOLocalMoveX(originalRightPos.x + imageSlideDistance, imageSlideDuration)
            .SetEase(Ease.OutBack);
    }
    
    /// <summary>
    /// Kills every running tween, so the bar freezes at whatever scale it had reached. progressFill
    /// is optional, hence the null check.
    /// </summary>
    private void OnBossSpawn()
    {
        timerText.DOKill();
        progressBarParent.DOKill();
        if (progressFill != null)
            progressFill.DOKill();
        leftImage.DOKill();
        rightImage.DOKill();
        
        timerText.color = bossColor;
        timerText.text = "БОСС!";
        timerText.transform.DOPunchScale(Vector3.one * 0.5f, 0.5f, 2, 1);
    }
    
    /// <summary>
    /// Only the text tween is killed and reset.
    /// </summary>
    private void OnBossDeath()
    {
        timerText.DOKill();

        timerText.color = normalColor;
        timerText.text = "ПОБЕДА!";
        timerText.transform.DOScale(Vector3.one * 1.5f, 0.3f).OnComplete(() =>
        {
            timerText.transform.DOScale(Vector3.one, 0.3f);
        });
    }
}
