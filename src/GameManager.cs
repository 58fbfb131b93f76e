/*
 * Sets up a game session in Init. It starts or resumes the base music theme, spawns the player,
 * and wires the controller, parallax, XP orb and bullet systems. It then builds the player's
 * mutator context, optionally shows tutorial hints, and finally starts enemy spawning, the boss
 * spawner and the boss timer. The bullet system receives lambdas that, on each call, find the
 * nearest live enemy and return the player state. Update handles the M and Escape keys, and
 * SetPause toggles the settings menu together with game time.
 */
using System.Collections;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    [SerializeField] private PlayerSpawner playerSpawner;
    [SerializeField] private PlayerController playerController;
    [SerializeField] private BulletView bulletPrefab;
    [SerializeField] private EnemySpawner spawner;
    [SerializeField] private XpOrbView xpOrbPrefab;
    [SerializeField] private PlayerXp playerXp;
    [SerializeField] private MutatorPicker mutatorPicker;
    [SerializeField] private MutatorSystem mutatorSystem;
    [SerializeField] private LevelUpHandler levelUpHandler;
    [SerializeField] private GameObject settingMenu;
    [SerializeField] private BossTimer bossTimer;
    [SerializeField] private BossSpawner bossSpawner;
    [SerializeField] private LayerMask enemyLayer;
    [SerializeField] private float maxSearchRadius = 50f;
    [SerializeField] private BulletSystem bulletSystem;
    private EnemyFactory enemyFactory = new EnemyFactory();

    private bool settingMenuOpen = false;
    [SerializeField] private HorizontalParallax parallaxController;

    private const string MUSIC_INITIALIZED_KEY = "Music_Initialized";

    [Header("Tutorial Settings")] [SerializeField]
    private bool enableTutorialHints = true;

    [SerializeField] private float tutorialEnemySpawnMultiplier = 0.5f;
    [SerializeField] private float tutorialBossDelayMultiplier = 2f;

    public void Init(bool isTutorial = false)
    {
        // Музыка
        if (!PlayerPrefs.HasKey(MUSIC_INITIALIZED_KEY))
        {
            var baseTheme = Resources.Load<AudioClip>("Audio/Music/main theme  base");
            AudioManager.Instance.PlayMusic(baseTheme, loop: true);
            // The flag persists across sessions, so this branch runs again only after PlayerPrefs
            // is cleared, as the M key in Update does.
            PlayerPrefs.SetInt(MUSIC_INITIALIZED_KEY, 1);
            PlayerPrefs.Save();
            Debug.Log("[Music] 🎵 Первый запуск: играем базовую тему");
        }
        else
        {
            // Later calls pass the current playback time to ChangeMusicWithTime together with the
            // base theme, instead of calling PlayMusic.
            float savedTime = AudioManager.Instance.GetCurrentMusicTime();
            var baseTheme = Resources.Load<AudioClip>("Audio/Music/main theme  base");

            AudioManager.Instance.ChangeMusicWithTime(
                baseTheme,
                savedTime,
                true,
                6f
            );
        }

        settingMenuOpen = false;
        settingMenu.SetActive(settingMenuOpen);

        // The player must exist before the systems below, because each of them takes its transform
        // or state.
        var playerView = playerSpawner.Spawn();
        playerController.Init(playerView, mutatorSystem);

        parallaxController.Init(playerView.transform);

        XpOrbSystem.Instance.Initialize(xpOrbPrefab, playerView.transform, playerXp);
        BulletSystem.Instance.Initialize(
            prefab: bulletPrefab,
            enemyFinder: () => FindNearestEnemy(playerView.transform.position),
            playerFinder: () => playerView?.State
        );

        // === СОЗДАЁМ КОНТЕКСТ ИГРОКА ===
        var playerContext = new MutatorContext
        {
            Owner = playerView.State,
            WeaponProvider = playerController,
            Transform = playerView.transform,
            IsPlayer = true,
            BulletSystem = bulletSystem,
            EnemyFactory = enemyFactory
        };

        mutatorSystem.Initialize(playerContext);

        // Tutorial settings are applied before spawning starts, and the tutorial flag is also
        // passed to the boss spawner and the timer.
        if (isTutorial)
        {
            ApplyTutorialSettings();
        }

        spawner.StartSpawning(playerView.transform);
        bossSpawner.Init(playerView.transform, isTutorial, playerController, playerView);
        bossTimer.StartTimer(isTutorial);
    }

    private void ApplyTutorialSettings()
    {
        Debug.Log("[GameManager] 🎓 Туториальный режим активирован");

        if (enableTutorialHints)
        {
            ShowTutorialHints();
        }
    }

    private void ShowTutorialHints()
    {
        TutorialHintSystem.Instance.ShowHint("Используйте WASD для движения");

        // The three hints run as parallel coroutines, so they appear 5, 10 and 15 seconds after
        // the first hint rather than one after another.
        StartCoroutine(WaitAndShow(5f, "Стрельба на лкм во врагов"));
        StartCoroutine(WaitAndShow(10f, "Собирайте опыт для повышения уровня"));
        StartCoroutine(WaitAndShow(15f, "Уничтожьте тирана, чтобы стать новым королём!"));
    }

    private IEnumerator WaitAndShow(float delay, string hint)
    {
        yield return new WaitForSeconds(delay);
        TutorialHintSystem.Instance.ShowHint(hint);
    }

    /// <summary>
    /// Returns the state of the closest collider within maxSearchRadius on enemyLayer that has a
    /// live IDamageable and an EnemyView on itself or a parent, or null when none qualifies. A
    /// distance exactly equal to the radius is excluded, because minDist starts at the radius.
    /// </summary>
    private ShipState FindNearestEnemy(Vector2 from)
    {
        var colliders = Physics2D.OverlapCircleAll(from, maxSearchRadius, enemyLayer);
        ShipState nearest = null;
        float minDist = maxSearchRadius;

        for (int i = 0; i < colliders.Length; i++)
        {
            // Проверяем через IDamageable
            var damageable = colliders[i].GetComponent<IDamageable>();
            if (damageable == null || !damageable.IsAlive) continue;

            // Находим ShipState
            var enemyState = colliders[i].GetComponent<EnemyView>()?.State;
            if (enemyState == null)
                enemyState = colliders[i].GetComponentInParent<EnemyView>()?.State;

            if (enemyState == null) continue;

            // Distance is measured to the collider's transform, so several colliders belonging to
            // one enemy each compete separately.
            float dist = Vector2.Distance(from, colliders[i].transform.position);
            if (dist < minDist)
            {
                minDist = dist;
                nearest = enemyState;
            }
        }

        return nearest;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.M))
        {
            // Pressing M clears all PlayerPrefs, including the music flag checked in Init.
            PlayerPrefs.DeleteAll();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SetPause();
        }
    }

    /// <summary>
    /// Pause and Resume use the same key, SettingMenu, and the menu's visibility follows the
    /// settingMenuOpen flag.
    /// </summary>
    public void SetPause()
    {
        if (!settingMenuOpen)
        {
            settingMenuOpen = true;
            GameTimeController.Pause("SettingMenu");
            settingMenu.SetActive(true);
        }
        else
        {
            settingMenuOpen = false;
            GameTimeController.Resume("SettingMenu");
            settingMenu.SetActive(false);
        }
    }
}
