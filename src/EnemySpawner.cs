/*
 * Runs one randomly chosen scenario as a coroutine: for each wave group it picks a random variant,
 * waits, and spawns that variant's entries with per-entry and per-enemy delays. Each enemy appears
 * at a random point on a circle around the player and receives an EnemyController with an arrival
 * point between its spawn and the player. Controllers are kept in a list so KillAllEnemies can
 * reach them, and UnregisterEnemy removes them. SpawnSplitChildren places children at a death
 * position or at the edge. StartSpawning must run first, since every position is computed from the
 * player transform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class EnemySpawner : MonoBehaviour
{
    /// <summary>
    /// Each spawner owns its factories, and the weapon factory is handed to every controller along
    /// with this spawner.
    /// </summary>
    private EnemyFactory enemyFactory = new EnemyFactory();
    private WeaponFactory weaponFactory = new WeaponFactory();
    private Transform player;
    private Coroutine _spawnCoroutine;
    [SerializeField] private float startDelay = 3f;
    [SerializeField] private float spawnDistance = 20f;
    [SerializeField] private float arrivalOffset = 8f;
    [SerializeField] private float waveDelay = 3f;

    [SerializeField] private List<Scenario> scenarios = new List<Scenario>();

    private readonly List<EnemyController> _activeEnemies = new List<EnemyController>();

    [System.Serializable]
    public class Scenario
    {
        public string name;
        public List<WaveGroup> waveGroups = new List<WaveGroup>();
    }

    [System.Serializable]
    public class WaveGroup
    {
        public List<WaveVariant> variants = new List<WaveVariant>();
    }

    [System.Serializable]
    public class WaveVariant
    {
        public List<SpawnEntry> enemies = new List<SpawnEntry>();
    }

    [System.Serializable]
    public class SpawnEntry
    {
        public string enemyId;

        [Tooltip("Задержка перед началом спавна этой группы врагов")]
        public float delayBefore = 0f;

        public int count = 5;

        [Tooltip("Задержка между спавном каждого врага в группе. 0 = спавнить всех одновременно.")]
        public float spawnDelay = 0.5f;
    }

    public void StartSpawning(Transform playerTransform)
    {
        player = playerTransform;
        // Restarting stops any running scenario first, so only one scenario coroutine runs at a
        // time.
        if (_spawnCoroutine != null)
            StopCoroutine(_spawnCoroutine);
        _spawnCoroutine = StartCoroutine(SpawnScenario());
    }

    public void StopSpawning()
    {
        if (_spawnCoroutine != null)
        {
            StopCoroutine(_spawnCoroutine);
            _spawnCoroutine = null;
        }
    }

    private IEnumerator SpawnScenario()
    {
        if (scenarios.Count == 0)
        {
            yield break;
        }

        // Random.Range with int bounds excludes the maximum, so the index lies between 0 and
        // Count-1.
        Scenario scenario = scenarios[Random.Range(0, scenarios.Count)];

        for (int i = 0; i < scenario.waveGroups.Count; i++)
        {
            WaveGroup group = scenario.waveGroups[i];
            if (group.variants.Count == 0)
                continue;

            // Выбираем случайный вариант из группы
            WaveVariant variant = group.variants[Random.Range(0, group.variants.Count)];

            // startDelay is waited before every wave group, not only the first, and waveDelay is
            // added between groups; with the defaults, consecutive groups are 6 seconds apart.
            yield return new WaitForSeconds(startDelay);

            foreach (var entry in variant.enemies)
            {
                // Задержка перед спавном этой группы врагов
                if (entry.delayBefore > 0)
                {
                    yield return new WaitForSeconds(entry.delayBefore);
                }

                for (int j = 0; j < entry.count; j++)
                {
                    SpawnEnemy(entry.enemyId);

                    // Задержка между спавном каждого врага внутри группы
                    if (j < entry.count - 1 && entry.spawnDelay > 0)
                    {
                        // No wait follows the last enemy of an entry, so with count 5 and delay
                        // 0.5 an entry takes 2 seconds.
                        yield return new WaitForSeconds(entry.spawnDelay);
                    }
                }
            }

            // Задержка между группами/фазами
            if (i < scenario.waveGroups.Count - 1)
            {
                yield return new WaitForSeconds(waveDelay);
            }
        }

        Debug.Log($"[EnemySpawner] Сценарий завершён");
    }

    private void SpawnEnemy(string enemyId)
    {
        Vector2 spawnPos = GetSpawnPosition();
        Vector2 arrivalTarget = GetArrivalTarget(spawnPos);
        // Enemies spawned from waves always perform an arrival move toward their target.
        SpawnEnemyAt(enemyId, spawnPos, arrivalTarget, withArrival: true);
    }

    private void SpawnEnemyAt(string enemyId, Vector2 spawnPos, Vector2 arrivalTarget, bool withArrival)
    {
        var view = enemyFactory.Create(enemyId, spawnPos);
        var controller = view.gameObject.AddComponent<EnemyController>();
        controller.Init(view, player, weaponFactory, enemyFactory, arrivalTarget, this);
        // Without arrival, the enemy starts out not arriving, at its spawn point, with that same
        // point as its target.
        if (!withArrival)
            view.State.IsArriving = false;

        _activeEnemies.Add(controller);
    }

    public void SpawnSplitChildren(Vector2 deathPosition, SplitConfig splitConfig)
    {
        // Does nothing when there is no config, when splitting is off, or when no child id is set.
        if (splitConfig == null || !splitConfig.HasSplit || string.IsNullOrEmpty(splitConfig.ChildEnemyId))
            return;

        StartCoroutine(SpawnSplitChildrenCoroutine(deathPosition, splitConfig));
    }

    private IEnumerator SpawnSplitChildrenCoroutine(Vector2 deathPosition, SplitConfig config)
    {
        for (int i = 0; i < config.ChildCount; i++)
        {
            Vector2 offset = Random.insideUnitCircle * config.SpawnRadius;
            Vector2 spawnPos = deathPosition + offset;

            // Edge-arriving children ignore the offset computed above and spawn on the circle
            // around the player, like wave enemies.
            if (config.ChildrenArriveFromEdge)
            {
                Vector2 edgeSpawn = GetSpawnPosition();
                Vector2 edgeTarget = GetArrivalTarget(edgeSpawn);
                SpawnEnemyAt(config.ChildEnemyId, edgeSpawn, edgeTarget, withArrival: true);
            }
            else
            {
                SpawnEnemyAt(config.ChildEnemyId, spawnPos, spawnPos, withArrival: false);
            }

            if (config.SpawnDelay > 0f && i < config.ChildCount - 1)
            {
                yield return new WaitForSeconds(config.SpawnDelay);
            }
        }
    }

    public void UnregisterEnemy(EnemyController controller)
    {
        _activeEnemies.Remove(controller);
    }

    private Vector2 GetArrivalTarget(Vector2 spawnPosition)
    {
        // Example: a spawn 20 units to the right of the player with an offset of 8 gives a target
        // 8 units to the right. If the spawn equals the player position, normalized yields zero
        // and the target is the player position itself.
        Vector2 dirFromPlayer = (spawnPosition - (Vector2)player.position).normalized;
        return (Vector2)player.position + dirFromPlayer * arrivalOffset;
    }

    private Vector2 GetSpawnPosition()
    {
        // The angle is drawn in degrees and converted to radians, giving a random direction at the
        // fixed spawnDistance.
        float angle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
        Vector2 offset = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * spawnDistance;
        return (Vector2)player.position + offset;
    }

    public void KillAllEnemies()
    {
        // Iterates over a copy so the list can change while enemies are killed; the null check
        // skips controllers Unity has destroyed.
        var enemiesCopy = new List<EnemyController>(_activeEnemies);
        foreach (var enemy in enemiesCopy)
        {
            if (enemy != null)
                enemy.Enemy.Kill();
        }
    }
}
