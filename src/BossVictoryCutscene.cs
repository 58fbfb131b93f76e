/*
 * Plays the victory scene after a boss. Input is disabled, the player ship flies and turns to the
 * arena center, and an object drops onto that point. The ship's children are then hidden behind a
 * victory sprite, and a button appears that calls the supplied callback. Every tween runs with
 * SetUpdate(true), which ignores Time.timeScale.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BossVictoryCutscene : MonoBehaviour
{
    [Header("Точка сборки")]
    [Tooltip("Если не задано — берётся центр ArenaBounds")]
    [SerializeField]
    private Transform centerPointOverride;

    [Header("Падающий объект")]
    [SerializeField]
    private GameObject fallingObjectPrefab;
    [SerializeField]
    private float fallStartHeight = 8f;
    [SerializeField]
    private float fallDuration = 0.5f;
    [SerializeField]
    private Ease fallEase = Ease.InQuad;
    [SerializeField]
    private Vector2 fallOffset = new Vector2(0f, 0.5f);

    [Header("Смена спрайта игрока")]
    [SerializeField]
    private GameObject victorySprite;

    [Header("Тайминги")]
    [SerializeField]
    private float flyToCenterDuration = 1.2f;
    [SerializeField]
    private float impactPauseDuration = 0.15f;
    [SerializeField]
    private float delayBeforeButton = 0.4f;
    [SerializeField]
    private float buttonAppearDuration = 0.4f;

    [Header("Кнопка следующего забега")]
    [SerializeField]
    private Button nextRunButton;
    [SerializeField]
    private CanvasGroup nextRunButtonGroup;

    private Sequence _sequence;

    /// <summary>
    /// Hides the button at load, so it only appears when ShowNextRunButton runs.
    /// </summary>
    private void Awake()
    {
        if (nextRunButton != null)
            nextRunButton.gameObject.SetActive(false);

        if (nextRunButtonGroup != null)
            nextRunButtonGroup.alpha = 0f;
    }

    public async void Play(
        PlayerController playerController,
        ShipView playerView,
        System.Action onNextRunClicked)
    {
        // Without a player, the cutscene is skipped and the callback runs at once.
        if (playerController == null || playerView == null)
        {
            Debug.LogError("[BossVictoryCutscene] playerController или playerView не заданы!");
            onNextRunClicked?.Invoke();
            return;
        }

        // Kills any earlier sequence, so calling Play again does not run two timelines on the same
        // ship.
        _sequence?.Kill();
        playerController.SetInputEnabled(false);

        Vector2 center = centerPointOverride != null
            ? (Vector2)centerPointOverride.position
            : (ArenaBounds.Min + ArenaBounds.Max) * 0.5f;

        _sequence = DOTween.Sequence().SetUpdate(true);

        Quaternion targetRotation = Quaternion.identity;
        Vector2 dirToCenter = (center - (Vector2)playerView.transform.position).normalized;
        if (dirToCenter.sqrMagnitude > 0.001f)
        {
            // Subtracting 90 degrees makes the sprite's up axis face the center. Heading right,
            // with direction (1, 0), gives -90 degrees. A near-zero direction keeps the identity
            // rotation.
            float angle = Mathf.Atan2(dirToCenter.y, dirToCenter.x) * Mathf.Rad2Deg - 90f;
            targetRotation = Quaternion.Euler(0f, 0f, angle);
        }

        _sequence.Append(
            playerView.transform.DOMove(center, flyToCenterDuration).SetEase(Ease.InOutSine));

        _sequence.Join(
            playerView.transform.DORotate(targetRotation.eulerAngles, flyToCenterDuration).SetEase(Ease.InOutSine));

        // The interval after this matches the fall duration, so the sound and sprite swap happen
        // as the object lands. With the defaults that is at 1.7 seconds, and the button appears at
        // 2.25 seconds.
        _sequence.AppendCallback(() => SpawnFallingObject(center));

        _sequence.AppendInterval(fallDuration);

        _sequence.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySFX("Win");
        });

        _sequence.AppendCallback(() => SwapPlayerSprite(playerView));

        _sequence.AppendInterval(impactPauseDuration);

        _sequence.AppendInterval(delayBeforeButton);
        _sequence.AppendCallback(() => ShowNextRunButton(onNextRunClicked));
    }



    private void SpawnFallingObject(Vector2 targetPos)
    {
        if (fallingObjectPrefab == null)
        {
            return;
        }

        // The object lands at fallOffset above the center, starting fallStartHeight higher. With
        // the defaults it falls from 8.5 to 0.5 above the center, then gets a squash punch.
        Vector2 finalPos = targetPos + fallOffset;
        Vector2 startPos = finalPos + Vector2.up * fallStartHeight;

        GameObject go = Instantiate(fallingObjectPrefab, startPos, Quaternion.identity);

        go.transform.DOMove(finalPos, fallDuration)
            .SetEase(fallEase)
            .SetUpdate(true)
            .OnComplete(() =>
            {
                go.transform.DOPunchScale(
                    new Vector3(0.3f, -0.2f, 0f),
                    0.25f,
                    6,
                    1f
                ).SetUpdate(true);
            });
    }

    private void SwapPlayerSprite(ShipView playerView)
    {
        if (victorySprite == null)
        {
            return;
        }

        // Every child of the ship is deactivated. The victory sprite is spawned at the ship's
        // position, not parented to it.
        DisableAllChildren(playerView.transform);

        GameObject victory = Instantiate(victorySprite, playerView.transform.position, Quaternion.identity);

        victory.transform.DOPunchScale(
            Vector3.one * 0.25f,
            0.35f,
            6,
            0.8f
        ).SetUpdate(true);
    }

    public void DisableAllChildren(Transform parent)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            parent.GetChild(i).gameObject.SetActive(false);
        }
    }

    private void ShowNextRunButton(System.Action onClick)
    {
        if (nextRunButton == null)
        {
            // With no button assigned, the callback runs immediately, so the run can still
            // continue.
            onClick?.Invoke();
            return;
        }

        nextRunButton.gameObject.SetActive(true);
        // Clears old listeners so that repeated plays do not stack callbacks on the button.
        nextRunButton.onClick.RemoveAllListeners();
        nextRunButton.onClick.AddListener(() => onClick?.Invoke());

        nextRunButton.transform.localScale = Vector3.zero;
        nextRunButton.transform.DOScale(1f, buttonAppearDuration)
            .SetEase(Ease.OutBack)
            .SetUpdate(true);

        if (nextRunButtonGroup != null)
        {
            nextRunButtonGroup.alpha = 0f;
            nextRunButtonGroup.DOFade(1f, buttonAppearDuration)
                .SetUpdate(true);
        }
    }

    private void OnDestroy()
    {
        _sequence?.Kill();
    }
}
