/*
 * Drops a UI card from far below onto its slot, pops its scale, and can later fly it off upward.
 * One unscaled-time sequence drives the fall. While that sequence is alive, the optional rope line
 * is redrawn each frame from a canvas anchor to the card. PlayExitAnimation kills that sequence
 * before starting the upward move.
 */
using UnityEngine;
using DG.Tweening;

public class MutatorCardAnimation : MonoBehaviour
{
    [Header("Animation Settings")]
    [SerializeField] private float fallDuration = 0.8f;
    [SerializeField] private float bounceStrength = 0.3f;
    [SerializeField] private Ease fallEase = Ease.OutBounce;
    
    [Header("Rope Settings")]
    [SerializeField] private LineRenderer ropeRenderer;
    [SerializeField] private float ropeWidth = 0.05f;
    [SerializeField] private Color ropeColor = new Color(0.8f, 0.7f, 0.5f);
    [SerializeField] private int ropeSegments = 20;
    
    [Header("References")]
    [SerializeField] private RectTransform cardTransform;
    [SerializeField] private Canvas canvas;
    
    private Vector3 _targetPosition;
    private Sequence _animationSequence;
    
    /// <summary>
    /// Total run time is the delay plus the fall plus 0.35 s of scale pop, so a zero delay gives
    /// 0.8 + 0.15 + 0.2 = 1.15 s. The pop peaks at 1 + bounceStrength, which is 1.3 by default.
    /// </summary>
    public void InitializeWithFall(Vector3 targetPosition, float delay = 0f)
    {
        _targetPosition = targetPosition;
        // Added at run time, the component has no serialized card: it moves its own RectTransform.
        if (cardTransform == null) cardTransform = GetComponent<RectTransform>();
        
        // Начальная позиция - далеко под целевой точкой
        Vector3 startPosition = targetPosition + Vector3.down * 1500f;
        // Assigning to anchoredPosition drops z, so only the x and y of the target matter.
        cardTransform.anchoredPosition = startPosition;
        
        // Настраиваем веревку
        SetupRope();
        
        // Создаем анимацию; cards show while a level-up pauses game time, so they run on unscaled time
        _animationSequence = DOTween.Sequence().SetUpdate(true)
            .AppendInterval(delay)
            .Append(
                cardTransform.DOAnchorPos(targetPosition, fallDuration)
                    .SetEase(fallEase)
                    .OnUpdate(() => UpdateRope())
            )
            .Append(transform.DOScale(Vector3.one * (1f + bounceStrength), 0.15f)
                .SetEase(Ease.OutQuad))
            .Append(transform.DOScale(Vector3.one, 0.2f)
                .SetEase(Ease.InOutQuad));
    }
    
    private void SetupRope()
    {
        // Without a renderer the card animates with no rope, and UpdateRope repeats the same
        // check.
        if (ropeRenderer == null) return;
        
        ropeRenderer.positionCount = ropeSegments;
        ropeRenderer.startWidth = ropeWidth;
        ropeRenderer.endWidth = ropeWidth;
        ropeRenderer.startColor = ropeColor;
        ropeRenderer.endColor = ropeColor;
        ropeRenderer.enabled = true;
        
        UpdateRope();
    }
    
    private void UpdateRope()
    {
        if (ropeRenderer == null || canvas == null) return;
        
        // The anchor is a fixed point 1000 units below the canvas origin in canvas space. Like the
        // point half the rect height above the card's origin, it is converted to world space.
        Vector3 topPos = canvas.transform.TransformPoint(
            new Vector3(0f, -1000f, 0f)); // Точка крепления веревки
        Vector3 bottomPos = cardTransform.TransformPoint(
            new Vector3(0f, cardTransform.rect.height * 0.5f, 0f));
        
        for (int i = 0; i < ropeSegments; i++)
        {
            float t = (float)i / (ropeSegments - 1);
            Vector3 point = Vector3.Lerp(topPos, bottomPos, t);
            
            // Добавляем волнистость веревки
            float wave = Mathf.Sin(t * Mathf.PI) * 50f;
            // The sag follows a half sine: zero at both ends, about 50 world units near the
            // middle, pulled downward.
            point.y -= wave;
            
            ropeRenderer.SetPosition(i, point);
        }
    }
    
    private void LateUpdate()
    {
        // Обновляем веревку при движении
        if (_animationSequence != null && _animationSequence.IsActive())
        {
            // This also covers the delay and scale-pop steps, which have no OnUpdate hook. Once
            // the sequence completes or is killed, the rope stops moving.
            UpdateRope();
        }
    }
    
    public void PlayExitAnimation(System.Action onComplete = null)
    {
        // Анимация улетания вверх
        _animationSequence?.Kill();
        
        // The exit target sits 1500 units above the slot, mirroring the start offset. InBack dips
        // the card slightly before it accelerates away.
        Vector3 exitPosition = _targetPosition + Vector3.up * 1500f;
        DOTween.Sequence().SetUpdate(true)
            .Append(cardTransform.DOAnchorPos(exitPosition, 0.5f)
                .SetEase(Ease.InBack))
            .AppendCallback(() => onComplete?.Invoke());
    }
    
    private void OnDestroy()
    {
        _animationSequence?.Kill();
    }
}
