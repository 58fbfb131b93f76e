/*
 * Counts down to a boss fight and announces a warning, the spawn and the boss's death through
 * UniRx subjects. The countdown length is chosen from a per-cycle table and doubled in the
 * tutorial. Update only counts while no boss is active. OnBossKilled, called from outside, clears
 * that state and also saves the mutators.
 */
using UniRx;
using UnityEngine;

public class BossTimer : MonoBehaviour
{
    [Header("Settings")]
    [Tooltip("Время до босса (сек) по циклам. Индекс 0 — первая встреча, 1 — вторая и т.д. " +
             "Если циклов больше, чем элементов массива — используется последнее значение.")]
    [SerializeField]
    private float[] bossSpawnTimes = new[] { 40f, 80f };
    [SerializeField]
    private float warningTime = 10f;
    [SerializeField]
    private bool pauseOnBossDeath = true;

    [SerializeField]
    private float tutorialTimeMultiplier = 2f;

    public static BossTimer Instance { get; private set; }

    public readonly ReactiveProperty<float> TimeRemainingProp = new ReactiveProperty<float>();
    public readonly Subject<float> OnWarningPhase = new Subject<float>();
    public readonly Subject<Unit> OnBossSpawn = new Subject<Unit>();
    public readonly Subject<Unit> OnBossDeath = new Subject<Unit>();

    public float TimeRemaining { get; private set; }
    public float TotalTime { get; private set; }
    public bool IsBossActive { get; private set; }
    /// <summary>
    /// Becomes false once the timer reaches zero, even though the warning window has passed.
    /// </summary>
    public bool IsWarningPhase => TimeRemaining <= warningTime && TimeRemaining > 0;

    private bool _warningSent;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    /// <summary>
    /// Resets the one-shot warning flag. If TotalTime is already at or below warningTime, the
    /// warning fires on the first Update.
    /// </summary>
    public void StartTimer(bool isTutorial = false)
    {
        // Выбираем время появления босса по текущему циклу
        TotalTime = GetSpawnTimeForCurrentCycle();

        if (isTutorial)
        {
            TotalTime *= tutorialTimeMultiplier;
            Debug.Log($"[BossTimer] ⏰ Туториал: время увеличено до {TotalTime} сек");
        }

        TimeRemaining = TotalTime;
        _warningSent = false;
        IsBossActive = false;
        TimeRemainingProp.Value = TimeRemaining;
    }

    private float GetSpawnTimeForCurrentCycle()
    {
        if (bossSpawnTimes == null || bossSpawnTimes.Length == 0)
        {
            return 180f; // дефолт, если массив не настроен
        }

        int cycle = BossRunProgress.CycleIndex;
        int clampedIndex = Mathf.Clamp(cycle, 0, bossSpawnTimes.Length - 1);
        return bossSpawnTimes[clampedIndex];
    }

    public void PauseTimer() => enabled = false;
    public void ResumeTimer() => enabled = true;

    private void Update()
    {
        // While the boss is active the countdown stays frozen at zero. PauseTimer stops it as
        // well, by disabling Update.
        if (IsBossActive) return;

        TimeRemaining -= Time.deltaTime;
        TimeRemainingProp.Value = TimeRemaining;

        if (!_warningSent && TimeRemaining <= warningTime)
        {
            _warningSent = true;
            // Sent at most once per StartTimer, carrying the seconds left when the threshold was
            // crossed.
            OnWarningPhase.OnNext(TimeRemaining);
        }

        if (TimeRemaining <= 0f)
        {
            TimeRemaining = 0;
            TimeRemainingProp.Value = 0;
            SpawnBoss();
        }
    }

    private void SpawnBoss()
    {
        if (IsBossActive) return;

        IsBossActive = true;
        OnBossSpawn.OnNext(Unit.Default);
    }

    public void OnBossKilled()
    {
        IsBossActive = false;
        // After a kill the countdown restarts from float.MaxValue, so it cannot reach zero again
        // before StartTimer runs.
        TimeRemaining = float.MaxValue;
        TimeRemainingProp.Value = TimeRemaining;
        OnBossDeath.OnNext(Unit.Default);
        MutatorPicker.Instance.SaveMutators();
    }

    public string GetFormattedTime()
    {
        // For 125.7 seconds this gives 2 minutes and 5 seconds, shown as "02:05".
        int minutes = Mathf.FloorToInt(TimeRemaining / 60f);
        int seconds = Mathf.FloorToInt(TimeRemaining % 60f);
        return $"{minutes:00}:{seconds:00}";
    }

    public float GetProgress()
    {
        return TotalTime > 0 ? 1f - (TimeRemaining / TotalTime) : 0f;
    }
}
