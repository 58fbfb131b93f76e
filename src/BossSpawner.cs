/*
 * Runs the boss fight around a countdown timer: when the timer signals, it swaps the music, stops
 * regular enemy spawning, creates a boss at a random point around the player and links its death
 * back to the timer. The timer's boss-death signal then starts the victory flow. That flow ends
 * either in a final victory screen or in a cutscene whose button advances the run cycle and
 * reloads the scene. Init has to run before the timer fires, because it wires both timer signals
 * and sets the player transform that the spawn math reads.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System.Collections;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BossSpawner : MonoBehaviour
{
    [Header("Music")]
    [SerializeField]
    private AudioClip bossBattleMusic;
    /// <summary>
    /// Static, so a clip loaded by one instance stays available to later instances. SpawnBoss
    /// leaves the music unchanged while this is null.
    /// </summary>
    private static AudioClip _cachedBossMusic;

    [Header("References")]
    private EnemyFactory enemyFactory = new();
    private WeaponFactory weaponFactory = new();
    [Header("Death Effect")]
    [SerializeField]
    private GameObject bossDeathExplosionPrefab;
    [SerializeField]
    private float explosionLifetime = 3f;
    private Transform player;
    [SerializeField]
    private BossTimer bossTimer;
    [SerializeField]
    private EnemySpawner enemySpawner;

    [Header("Settings")]
    [SerializeField]
    private string[] bossIds = new string[] { "CMS/Entities/Enemy/BossShrimpKing" };
    [SerializeField]
    private float spawnDistance = 12f;

    [Header("Restart")]
    [SerializeField]
    private float restartDelay = 2f;
    [SerializeField]
    private GameObject victoryScreen;

    [Header("UI")]
    [SerializeField]
    private BossProgressBarUI progressBarUI;

    [Header("Victory Cutscene")]
    [SerializeField]
    private BossVictoryCutscene victoryCutscene;

    private PlayerController _playerController;
    private ShipView _playerView;

    private EnemyController _currentBoss;
    private UniRx.CompositeDisposable _bossSubscriptions;
    private UniRx.CompositeDisposable _playerSubscriptions;
    private bool _isTutorial;
    private bool _isPlayerDead;

    /// <summary>
    /// An assigned clip is cached at once. Otherwise the clip is loaded from Resources without
    /// blocking, and until that finishes the cache keeps whatever an earlier instance stored.
    /// </summary>
    private async void Start()
    {
        if (bossBattleMusic != null)
        {
            _cachedBossMusic = bossBattleMusic;
        }
        else
        {
            var request = Resources.LoadAsync<AudioClip>("Audio/Music/main theme rock 2 (1)");
            await UniTask.WaitUntil(() => request.isDone);
            _cachedBossMusic = request.asset as AudioClip;
        }
    }

    /// <summary>
    /// The timer subscriptions are tied to this component's lifetime. The player-death subscription
    /// goes into its own composite, which OnDestroy disposes.
    /// </summary>
    public void Init(Transform playerTransform, bool isTutorial = false,
        PlayerController playerController = null, ShipView playerView = null)
    {
        player = playerTransform;
        _isTutorial = isTutorial;

        _playerController = playerController;
        _playerView = playerView;
        _playerSubscriptions = new UniRx.CompositeDisposable();

        // Подписываемся на смерть игрока
        if (_playerView != null && _playerView.State != null)
        {
            _playerView.State.OnDeath
                .Subscribe(_ => OnPlayerDied())
                .AddTo(_playerSubscriptions);
        }

        bossTimer.OnBossSpawn
            .Subscribe(_ => SpawnBoss())
            .AddTo(this);

        bossTimer.OnBossDeath
            .Subscribe(_ => OnBossDefeated())
            .AddTo(this);
    }

    /// <summary>
    /// Sets the flag that OnBossDefeated checks. It also disposes the boss subscriptions, so a
    /// later boss death no longer calls the timer.
    /// </summary>
    private void OnPlayerDied()
    {
        Debug.Log("[BossSpawner] 💀 Игрок умер, отменяем катсцену победы");
        _isPlayerDead = true;

        // Отписываемся от босса, чтобы не запускалась катсцена
        _bossSubscriptions?.Dispose();
        _bossSubscriptions = null;
    }

    /// <summary>
    /// Switches the music at the current playback time, so the track changes without restarting
    /// from zero. Each later step waits five frames: the boss is created 15 frames after the timer
    /// signal and fully wired after 35.
    /// </summary>
    private async void SpawnBoss()
    {
        if (_cachedBossMusic != null)
        {
            var time = AudioManager.Instance.GetCurrentMusicTime();
            AudioManager.Instance.ChangeMusicWithTime(_cachedBossMusic, time);
        }

        await UniTask.DelayFrame(5);

        enemySpawner?.StopSpawning();

        await UniTask.DelayFrame(5);

        string bossId;
        if (_isTutorial)
        {
            bossId = "CMS/Entities/Enemy/BossTutorial";
            Debug.Log("[BossSpawner] 🎓 Туториальный босс");
        }
        else
        {
            int cycle = BossRunProgress.CycleIndex;
            // With one configured id every cycle maps to index 0; with three ids, cycle 4 maps to
            // index 1.
            int bossIndex = cycle % bossIds.Length;
            bossId = bossIds[bossIndex];
            Debug.Log($"[BossSpawner] 🎯 Цикл {cycle}, босс: {bossId}");
        }
        AudioManager.Instance.PlaySFX("BossSpawn", 1f);

        Vector2 spawnPos = GetSpawnPosition();
        // Computed before the boss exists, so the enemy controller gets its approach point at
        // Init.
        Vector2 arrivalTarget = GetArrivalTarget(spawnPos);

        await UniTask.DelayFrame(5);

        EnemyView bossView = enemyFactory.Create(bossId, spawnPos);
        // The controller is added at runtime to the object the factory returned, not taken from a
        // prefab.
        _currentBoss = bossView.gameObject.AddComponent<EnemyController>();
        _currentBoss.Init(bossView, player, weaponFactory, enemyFactory, arrivalTarget, enemySpawner);

        await UniTask.DelayFrame(5);

        if (!_isTutorial)
        {
            _currentBoss.ApplyMutatorsFromSave();
        }
        else
        {
            Debug.Log("[BossSpawner] 🎓 Туториал: мутаторы не применяются");
        }
        // A fresh composite for each boss. Both the timer link and the UI unbinding added below
        // live in it.
        _bossSubscriptions = new UniRx.CompositeDisposable();

        await UniTask.DelayFrame(5);

        bossView.State.OnDeath
            .Subscribe(_ => OnBossKilled())
            .AddTo(_bossSubscriptions);

        await UniTask.DelayFrame(5);

        BindBossToUI(bossView.State);

        await UniTask.DelayFrame(5);

        Debug.Log($"[BossSpawner] 🔥 Босс заспавнен: {bossId}");
    }

    private async void OnBossDefeated()
    {
        // Если игрок мёртв — не запускаем катсцену
        if (_isPlayerDead)
        {
            Debug.Log("[BossSpawner] ⚠️ Игрок уже мёртв, катсцена победы не запускается");
            return;
        }

        // Read before _currentBoss is cleared below, because the explosion is placed at this
        // position.
        Vector3 deathPosition = _currentBoss != null ? _currentBoss.transform.position : Vector3.zero;
        Debug.Log($"[BossSpawner] 💥 Позиция смерти босса: {deathPosition}");

        int cycle = BossRunProgress.CycleIndex;
        bool isFinalBossDefeated = false;
        if (!_isTutorial)
        {
            // With three ids, cycle 2 or higher is final. With a single id, every non-tutorial
            // defeat is final.
            isFinalBossDefeated = cycle >= bossIds.Length - 1;
        }

        UnbindBossFromUI();
        _currentBoss = null;

        if (_isTutorial)
        {
            Bootstrap.CompleteTutorial();
            Debug.Log("[BossSpawner] 🎓 Туториал завершён!");
        }

        Debug.Log("[BossSpawner] ✅ Босс побеждён. Запуск катсцены...");

        AudioManager.Instance.StopMusic();
        AudioManager.Instance.PlaySFX("Explosion", 0.8f);

        SpawnBossDeathExplosion(deathPosition);

        // Runs twice, two frames apart, so enemies that appear during the first pass are also
        // removed.
        await UniTask.DelayFrame(2);
        enemySpawner.KillAllEnemies();
        await UniTask.DelayFrame(2);
        enemySpawner.KillAllEnemies();

        BulletSystem.Instance?.DespawnAll();
        XpOrbSystem.Instance?.DespawnAll();

        // The final branch advances the cycle and shows the victory screen without reloading the
        // scene or playing the cutscene.
        if (isFinalBossDefeated)
        {
            Debug.Log($"[BossSpawner] 🏆 Все {bossIds.Length} боссов побеждены! Показываем экран победы.");

            BossRunProgress.AdvanceCycle();
            GameTimeController.ResetAll();

            if (victoryScreen != null)
            {
                victoryScreen.SetActive(true);
            }
            else
            {
                Debug.LogWarning("[BossSpawner] ⚠️ VictoryScreen не назначен!");
            }
            return;
        }

        if (victoryCutscene != null)
        {
            // The cutscene calls OnNextRunButtonClicked from its button, or right away if it
            // cannot run.
            victoryCutscene.Play(_playerController, _playerView, OnNextRunButtonClicked);
        }
        else
        {
            Debug.LogWarning("[BossSpawner] ⚠️ BossVictoryCutscene не назначен, используем старый экран победы.");
            StartCoroutine(RestartRunAfterDelay());
        }
    }

    private void SpawnBossDeathExplosion(Vector3 position)
    {
        if (bossDeathExplosionPrefab == null)
        {
            Debug.LogWarning("[BossSpawner] ⚠️ bossDeathExplosionPrefab не назначен!");
            return;
        }

        GameObject explosion = Instantiate(bossDeathExplosionPrefab, position, Quaternion.identity);

        if (explosion.GetComponent<AutoDestroyAfterAnimation>() == null)
        {
            explosion.AddComponent<AutoDestroyAfterAnimation>();
        }

        if (CameraShakeController.Instance != null)
        {
            CameraShakeController.Instance.HitEffect(null, 1.5f);
        }

        // Paused under a named key, and ResumeAfterExplosion resumes that same key. It waits in
        // real time, so the pause cannot stall its own resume.
        GameTimeController.Pause("BossDeathExplosion");
        StartCoroutine(ResumeAfterExplosion());

        Debug.Log($"[BossSpawner] 💥 Взрыв заспавнен на позиции {position}");
    }

    private IEnumerator ResumeAfterExplosion()
    {
        yield return new WaitForSecondsRealtime(0.3f);
        GameTimeController.Resume("BossDeathExplosion");
    }

    /// <summary>
    /// Advances the cycle before reloading the active scene. On reload, the timer and boss choice
    /// read the new index.
    /// </summary>
    private void OnNextRunButtonClicked()
    {
        BossRunProgress.AdvanceCycle();
        Debug.Log($"[BossSpawner] 🔁 Перезагрузка сцены. Новый цикл: {BossRunProgress.CycleIndex}");

        GameTimeController.ResetAll();

        UnityEngine.SceneManagement.SceneManager.LoadScene(
            UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex
        );
    }

    private void BindBossToUI(EnemyState bossState)
    {
        if (progressBarUI == null)
        {
            Debug.LogWarning("[BossSpawner] ⚠️ BossProgressBarUI не назначен!");
            return;
        }

        progressBarUI.BindToBossHp(bossState.Hp, bossState.MaxHp);

        // Disposes the whole boss composite when the boss dies, including the subscription that
        // reports the kill to the timer.
        bossState.OnDeath
            .Subscribe(_ => UnbindBossFromUI())
            .AddTo(_bossSubscriptions);
    }

    private void UnbindBossFromUI()
    {
        _bossSubscriptions?.Dispose();
        _bossSubscriptions = null;
    }

    private void OnBossKilled()
    {
        bossTimer.OnBossKilled();
    }

    /// <summary>
    /// The target lies on the line from the player toward the spawn point, 6 units out. With a
    /// spawn 12 units to the right, the boss stops halfway at 6 units to the right.
    /// </summary>
    private Vector2 GetArrivalTarget(Vector2 spawnPosition)
    {
        Vector2 directionFromPlayerToSpawn = (spawnPosition - (Vector2)player.position).normalized;

        float distanceFromPlayer = 6f;

        Vector2 arrivalTarget = (Vector2)player.position + (directionFromPlayerToSpawn * distanceFromPlayer);

        return arrivalTarget;
    }

    private Vector2 GetSpawnPosition()
    {
        // An angle of 90 degrees with spawnDistance 12 gives an offset of (0, 12), directly above
        // the player.
        float angle = UnityEngine.Random.Range(0f, 360f) * Mathf.Deg2Rad;
        Vector2 offset = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * spawnDistance;
        return (Vector2)player.position + offset;
    }

    /// <summary>
    /// Fallback used when no cutscene is assigned: after the real-time delay it advances the cycle
    /// and shows the victory screen, without reloading the scene.
    /// </summary>
    private IEnumerator RestartRunAfterDelay()
    {
        if (restartDelay > 0f)
        {
            yield return new WaitForSecondsRealtime(restartDelay);
        }

        BossRunProgress.AdvanceCycle();
        Debug.Log($"[BossSpawner] 🔁 Перезагрузка сцены. Новый цикл: {BossRunProgress.CycleIndex}");

        if (victoryScreen != null)
        {
            victoryScreen.SetActive(true);
        }
    }

    /// <summary>
    /// Timer subscriptions are tied to this component by AddTo(this), so only the two composites
    /// need disposing here.
    /// </summary>
    private void OnDestroy()
    {
        _bossSubscriptions?.Dispose();
        _playerSubscriptions?.Dispose();
    }
}
