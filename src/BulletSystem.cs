using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Синглтон-система управления пулями
/// 
/// АРХИТЕКТУРА:
/// ✅ Синглтон для доступа из любого места (аналогично AudioManager)
/// ✅ Создаёт и уничтожает только пули
/// ✅ Не знает о панелях, слотах, UI
/// 
/// ФИЧИ:
/// ✅ Стены + рикошет
/// ✅ Самонаводящиеся пули
/// ✅ Пули из эффектов
/// ✅ Деление пули (событие на доле времени жизни)
/// </summary>
public class BulletSystem : MonoBehaviour
{
    public static BulletSystem Instance { get; private set; }

    #region Events
    
    /// <summary>
    /// Событие: пуля создана (для проигрывания звука выстрела)
    /// </summary>
    public event Action<WeaponState, BulletState, Vector2, Vector2> OnBulletSpawned;
    
    /// <summary>
    /// Событие: пуля попала в цель (для проигрывания звука попадания)
    /// </summary>
    public event Action<BulletState, Vector2> OnBulletHit;
    
    /// <summary>
    /// Событие: пуля достигла точки деления
    /// </summary>
    public event Action<BulletState, WeaponState> OnBulletMidway;
    
    #endregion

    #region Fields

    [Header("Settings")]
    [SerializeField] private LayerMask wallLayer;
    [SerializeField] private LayerMask enemyLayer;
    
    [SerializeField] private LayerMask playerLayer;  // ✅ Слой игрока
    [SerializeField] private int overlapSegments = 12;

    private BulletFactory _factory;  // ✅ Фабрика
    
    private readonly List<BulletView> _activeBullets = new();
    private readonly List<BulletView> _toRemove = new();
    private readonly Collider2D[] _overlapResults = new Collider2D[32];
    private readonly List<ShipState> _cachedEnemies = new();
    private Func<ShipState> _enemyFinder;
    private Func<ShipState> _playerFinder;  // ✅ Для врагов

    #endregion

    #region Unity Lifecycle

    private void Awake()
    {
        // A second instance destroys its own GameObject, so only the first registered system keeps
        // running.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    #endregion

    #region Public API

    /// <summary>
    /// Инициализация системы
    /// </summary>
    public void Initialize(BulletView prefab, Func<ShipState> enemyFinder = null, Func<ShipState> playerFinder = null)
    {
        // Must run before any Spawn call, since spawning and despawning go through this factory.
        _factory = new BulletFactory(prefab, transform);
        _enemyFinder = enemyFinder;
        _playerFinder = playerFinder;
    }

    /// <summary>
    /// Установить поиск игрока для самонаводящихся пуль врага
    /// </summary>
    public void SetPlayerFinder(Func<ShipState> playerFinder)
    {
        _playerFinder = playerFinder;
    }

    /// <summary>
    /// Создать пулю из оружия
    /// </summary>
    public BulletView SpawnFromWeapon(WeaponState weapon, Vector2 position, Vector2 direction, float damageMultiplier = 1f)
    {
        BulletView view = Spawn(weapon.BulletId, position, direction, damageMultiplier);
        if (view != null)
        {
            view.State.SourceWeapon = weapon;
            
            // The event always gets a normalized direction, even if the caller passed an
            // unnormalized one.
            OnBulletSpawned?.Invoke(weapon, view.State, position, direction.normalized);
        }
        
        return view;
    }

    /// <summary>
    /// Создать пулю по modelId для оружия (в т.ч. из эффекта)
    /// </summary>
    public BulletView Spawn(WeaponState weapon, string modelId, Vector2 position, Vector2 direction,
        float damageMultiplier = 1f, bool isFromEffect = false)
    {
        BulletView view = Spawn(modelId, position, direction, damageMultiplier);
        if (view != null)
        {
            view.State.IsFromEffect = isFromEffect;
            view.State.SourceWeapon = weapon;
            
            OnBulletSpawned?.Invoke(weapon, view.State, position, direction.normalized);
        }
        return view;
    }

    /// <summary>
    /// Создать пулю из CMSEntity
    /// </summary>
    public BulletView Spawn(CMSEntity model, Vector2 position, Vector2 direction, float damageMultiplier = 1f)
    {
        // Создаём состояние
        BulletState state = new BulletState(model);
        state.Position = position;
        state.Direction = direction.normalized;
        state.DamageMultiplier = damageMultiplier;
        state.ApplyDamageMultiplier(damageMultiplier);

        // Самонаведение
        if (state.IsHoming)
        {
            // Target chosen at spawn: bullets that hit enemies use the enemy finder, all others
            // the player finder.
            if (state.HitsEnemies && _enemyFinder != null)
            {
                state.CurrentTarget = _enemyFinder();
            }
            else if (!state.HitsEnemies && _playerFinder != null)
            {
                state.CurrentTarget = _playerFinder();
            }
        }

        // Создаём через фабрику
        BulletView view = _factory.Spawn(state);

        // Обновляем визуал (Size, Color, Sprite)
        view.UpdateVisual();

        // Spawns made from OnBulletMidway handlers append during Update's loop, which rereads
        // Count, so new bullets are updated that same frame.
        _activeBullets.Add(view);
        return view;
    }

    /// <summary>
    /// Создать пулю из modelId
    /// </summary>
    public BulletView Spawn(string modelId, Vector2 position, Vector2 direction, float damageMultiplier = 1f)
    {
        CMSEntity model = CMS.CMS.Get<CMSEntity>(modelId);
        if (model == null)
        {
            // Unknown ids return null instead of throwing; callers must null-check.
            return null;
        }

        return Spawn(model, position, direction, damageMultiplier);
    }

    #endregion

    #region Update Cycle

    /// <summary>
    /// Per frame: state, homing, split, move, ricochet, visuals, then collisions for all bullets,
    /// then removal. Removal is deferred so the list never changes while iterated.
    /// </summary>
    private void Update()
    {
        float dt = Time.deltaTime;

        // Обновляем пули
        for (int i = 0; i < _activeBullets.Count; i++)
        {
            BulletView view = _activeBullets[i];
            BulletState state = view.State;

            // Обновляем состояние
            state.Update(dt);

            // Самонаведение
            if (state.IsHoming)
            {
                UpdateHoming(state, dt);
            }

            // Проверяем деление
            if (state.SplitAtLifetimePercent > 0 && !state.HasSplitMidway)
            {
                // Fires once per bullet. Example: Lifetime 2 and percent 0.5 fire on the first
                // frame Age reaches 1; percent 0 disables splitting.
                if (state.Age >= state.Lifetime * state.SplitAtLifetimePercent)
                {
                    Debug.Log($"[BulletSystem] 💥 Пуля делится! Age={state.Age:F2}, Lifetime={state.Lifetime:F2}, Percent={state.SplitAtLifetimePercent:F2}");
                    
                    // Помечаем пулю как разделившуюся
                    state.HasSplitMidway = true;
                    
                    // Вызываем событие деления
                    OnBulletMidway?.Invoke(state, state.SourceWeapon);
                }
            }

            // Обновляем позицию
            state.Position += state.Direction * state.Speed * dt;

            // Стены + рикошет
            CheckRicochet(state);

            // Обновляем визуал
            view.UpdateVisual();

            // Проверяем, нужно ли деспавнить
            if (!state.IsAlive)
            {
                _toRemove.Add(view);
            }
        }

        // Коллизии
        CheckCollisions();

        // Деспавним мёртвые пули
        for (int i = 0; i < _toRemove.Count; i++)
        {
            DespawnBullet(_toRemove[i]);
        }

        _toRemove.Clear();
    }

    /// <summary>
    /// Проверить рикошет
    /// </summary>
    private void CheckRicochet(BulletState state)
    {
        // Bullets with no bounces left do no wall check here.
        if (state.BouncesLeft <= 0) return;

        // The ray starts one frame of travel behind the moved position and spans two frames.
        // Example: speed 10, dt 0.02 give a 0.2 offset and 0.4 length.
        RaycastHit2D hit = Physics2D.Raycast(
            state.Position - state.Direction * state.Speed * Time.deltaTime,
            state.Direction,
            state.Speed * Time.deltaTime * 2f,
            wallLayer
        );

        if (hit.collider != null)
        {
            // Отражение
            state.Direction = Vector2.Reflect(state.Direction, hit.normal);
            state.BouncesLeft--;

            // Множитель урона рикошета
            if (state.BounceDamageMultiplier != 1f)
            {
                state.ApplyDamageMultiplier(state.BounceDamageMultiplier);
            }
        }
    }

    /// <summary>
    /// Обновить самонаведение
    /// 1. Ищем цель ТОЛЬКО если её нет
    /// 2. Проверяем радиус (если вышла - ищем другую)
    /// 3. Поворачиваем пулю к цели
    /// </summary>
    private void UpdateHoming(BulletState state, float dt)
    {
        // Самонаведение неактивно - ничего не делаем
        if (!state.IsHomingActive)
        {
            // Dropping the target while inactive forces a fresh search once homing turns on.
            state.CurrentTarget = null;
            return;
        }

        // ✅ Шаг 1: Ищем цель ТОЛЬКО если её нет
        if (state.CurrentTarget == null || !state.CurrentTarget.IsAlive)
        {
            // Searches only when there is no live target, so a bullet keeps its target until it
            // dies or leaves SeekRadius.
            if (state.HitsEnemies && _enemyFinder != null)
            {
                state.CurrentTarget = _enemyFinder();
            }
            else if (!state.HitsEnemies && _playerFinder != null)
            {
                state.CurrentTarget = _playerFinder();
            }
        }

        // Всё ещё нет цели?
        if (state.CurrentTarget == null) return;

        // ✅ Шаг 2: Проверяем расстояние
        Vector2 targetPos = state.CurrentTarget.view.transform.position;
        float distanceToTarget = Vector2.Distance(state.Position, targetPos);
        
        // Если вышла из радиуса - сбрасываем цель (будет искать новую на след. кадре)
        if (distanceToTarget > state.SeekRadius)
        {
            // No turn this frame; the next frame searches again.
            state.CurrentTarget = null;
            return;
        }

        // ✅ Шаг 3: Поворачиваем пулю к цели
        Vector2 toTarget = (targetPos - state.Position).normalized;
        float targetAngle = Mathf.Atan2(toTarget.y, toTarget.x) * Mathf.Rad2Deg;

        float currentAngle = Mathf.Atan2(state.Direction.y, state.Direction.x) * Mathf.Rad2Deg;
        // Turns the shortest way across ±180 and caps the step. Example: TurnSpeed 180 and dt 0.02
        // allow at most 3.6 degrees.
        float newAngle = Mathf.MoveTowardsAngle(currentAngle, targetAngle, state.TurnSpeed * dt);

        float newAngleRad = newAngle * Mathf.Deg2Rad;
        // Rebuilt from the angle, so Direction stays unit length and speed is unchanged.
        state.Direction = new Vector2(Mathf.Cos(newAngleRad), Mathf.Sin(newAngleRad));
    }
    
    
    /// <summary>
    /// Проверить коллизии (без аллокаций)
    /// ⚠️ Пули игрока проверяют слой врагов, пули врага — слой игрока
    /// </summary>
    private void CheckCollisions()
    {
        for (int i = 0; i < _activeBullets.Count; i++)
        {
            BulletView bulletView = _activeBullets[i];
            BulletState state = bulletView.State;

            // Bullets that expired this frame are already queued and get no hits.
            if (!state.IsAlive) continue;

            // ✅ Выбираем ТОЛЬКО правильный слой!
            int layerMask = state.HitsEnemies ? enemyLayer : playerLayer;
            // At most 32 colliders per bullet per frame are reported; extra overlaps are ignored.
            // Radius is half of Size.
            int hitCount = Physics2D.OverlapCircleNonAlloc(
                state.Position,
                state.Size * 0.5f,
                _overlapResults,
                layerMask
            );

            for (int j = 0; j < hitCount; j++)
            {
                IDamageable target = _overlapResults[j].GetComponent<IDamageable>();
                if (target != null && target.IsAlive)
                {
                    // ⚠️ Пули по врагам пропускают цели типа ShipState
                    if (state.HitsEnemies && target is ShipState)
                        continue;

                    // A piercing bullet hits each target once, however many frames it overlaps it.
                    if (!state.HitTargets.Add(target))
                        continue;

                    target.TakeDamage(state.Damage);
                    OnBulletHit?.Invoke(state, state.Position);

                    // Each hit spends one pierce; with none left the bullet is queued and checks
                    // no further colliders this frame.
                    if (state.PiercesLeft > 0)
                    {
                        state.PiercesLeft--;
                    }
                    else
                    {
                        _toRemove.Add(bulletView);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Деспавнить пулю
    /// </summary>
    public void DespawnBullet(BulletView view)
    {
        if (view == null) return;
        
        // Public, so outside callers may despawn too; null is ignored.
        _activeBullets.Remove(view);
        _factory.Despawn(view);
    }

    /// <summary>
    /// Деспавнить все пули
    /// </summary>
    public void DespawnAll()
    {
        for (int i = _activeBullets.Count - 1; i >= 0; i--)
        {
            _factory.Despawn(_activeBullets[i]);
        }
        
        _activeBullets.Clear();
    }

    #endregion

    #region Debug

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        
        for (int i = 0; i < _activeBullets.Count; i++)
        {
            BulletState state = _activeBullets[i].State;
            // Same radius as the overlap test, so the gizmo matches the hit area.
            Gizmos.DrawWireSphere(state.Position, state.Size * 0.5f);
        }
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Найти BulletView по BulletState
    /// </summary>
    public BulletView FindViewByState(BulletState state)
    {
        // Linear scan over active bullets; returns null once the bullet has been despawned.
        for (int i = 0; i < _activeBullets.Count; i++)
        {
            if (_activeBullets[i].State == state)
                return _activeBullets[i];
        }
        return null;
    }

    #endregion
}
