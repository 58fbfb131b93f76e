using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// Drives one enemy: flies it to its arrival point, then runs its highest-priority AI behaviour,
/// fires its weapon, hurts the player on contact, and on death drops XP, splits and goes.
/// </summary>
public class EnemyController : MonoBehaviour, IWeaponProvider
{
    private const string XpOrbId = "CMS/Entities/XpOrb/XpOrbBasic";
    private const string ChargeArrowPath = "CMS/View/ChargeArrow";
    private const string SniperLaserPath = "CMS/View/SniperLaser";

    private EnemyView _view;
    private EnemyFactory _enemyFactory;
    private EnemySpawner _spawner;
    private Vector2 _arrivalTarget;
    private float _collisionDmg;
    private SplitConfig _splitConfig;
    private WeaponController _weapon;
    private bool _firesAtPlayer;
    private MutatorSystem _mutatorSystem;
    private readonly AIContext _context = new AIContext();
    private readonly List<IAIBehaviour> _behaviours = new List<IAIBehaviour>();
    private readonly List<WeaponState> _weapons = new List<WeaponState>();

    public EnemyState Enemy => _view.State;

    /// <summary>
    /// An enemy's weapon is fixed at Init, so these never fire.
    /// </summary>
    public event Action<WeaponState> OnWeaponAdded;
    public event Action<WeaponState> OnWeaponRemoved;

    public IReadOnlyList<WeaponState> GetWeapons() => _weapons;

    public void Init(EnemyView view, Transform player, WeaponFactory weaponFactory, EnemyFactory enemyFactory,
        Vector2 arrivalTarget, EnemySpawner spawner)
    {
        _view = view;
        _enemyFactory = enemyFactory;
        _spawner = spawner;
        _arrivalTarget = arrivalTarget;
        _context.State = view.State;
        _context.Player = player;
        _context.Self = transform;

        var model = view.State.model;
        _collisionDmg = model.Get<TagCollisionDmg>()?.collisionDmg ?? 0f;
        _splitConfig = LoadConfig<SplitConfig>(model);

        var weaponTag = model.Get<TagEnemyWeapon>();
        if (weaponTag != null)
        {
            var weaponView = weaponFactory.Create(weaponTag.weaponId);
            weaponView.transform.SetParent(transform);
            weaponView.transform.localPosition = Vector3.zero;
            _weapon = weaponView.gameObject.AddComponent<WeaponController>();
            _weapon.Init(weaponView, player);
            _weapons.Add(weaponView.State);
        }

        BuildBehaviours(model);
        // A sniper fires only through its behaviour; any other armed enemy fires at will.
        _firesAtPlayer = _weapon != null && !model.Is<TagAISniper>();

        view.State.OnDeath.Subscribe(_ => Die()).AddTo(this);
    }

    /// <summary>
    /// Patrol centres on the arrival point, where the AI takes over.
    /// </summary>
    private void BuildBehaviours(CMSEntity model)
    {
        if (model.Is<TagAIPatrol>())
            _behaviours.Add(new PatrolBehaviour(LoadConfig<PatrolConfig>(model), _arrivalTarget));
        if (model.Is<TagAIChase>())
            _behaviours.Add(new ChaseBehaviour(LoadConfig<ChaseConfig>(model), _arrivalTarget));
        if (model.Is<TagAICircle>())
            _behaviours.Add(new CircleBehaviour(LoadConfig<CircleConfig>(model), _arrivalTarget));
        if (model.Is<TagAIErratic>())
            _behaviours.Add(new ErraticBehaviour(LoadConfig<ErraticConfig>(model)));
        if (model.Is<TagAIKeepDistance>())
            _behaviours.Add(new KeepDistanceBehaviour(LoadConfig<KeepDistanceConfig>(model), _arrivalTarget));

        if (model.Is<TagAICharger>())
        {
            var charger = new ChargerBehaviour(LoadConfig<ChargerConfig>(model));
            // The prefab's own indicator keeps the renderer set in its fields (the arrow is found
            // only while active).
            var indicator = GetComponent<ChargerIndicatorView>();
            if (indicator == null)
                indicator = gameObject.AddComponent<ChargerIndicatorView>();
            indicator.Initialize(charger, Resources.Load<GameObject>(ChargeArrowPath));
            _behaviours.Add(charger);
        }

        if (model.Is<TagAISniper>())
        {
            var config = LoadConfig<SniperConfig>(model);
            var sniper = new SniperBehaviour(config, _arrivalTarget);
            sniper.SetWeapon(_weapon);
            gameObject.AddComponent<SniperLaserView>()
                .Initialize(sniper, config, Resources.Load<GameObject>(SniperLaserPath));
            _behaviours.Add(sniper);
        }

        _behaviours.Sort((a, b) => b.Priority.CompareTo(a.Priority));
    }

    private static T LoadConfig<T>(CMSEntity model) where T : IAIConfig, new()
    {
        var config = new T();
        config.LoadFromModel(model);
        return config;
    }

    private void Update()
    {
        Vector2 position = transform.position;

        if (Enemy.IsArriving)
        {
            position = Vector2.MoveTowards(position, _arrivalTarget, Enemy.MoveSpeed * Time.deltaTime);
            Enemy.IsArriving = position != _arrivalTarget;
        }
        else
        {
            // Fires only once arrived; StartFiring just sets a flag, so repeating it is harmless.
            if (_firesAtPlayer)
                _weapon.StartFiring();

            _context.DeltaTime = Time.deltaTime;
            foreach (var behaviour in _behaviours)
            {
                if (!behaviour.CanExecute(_context)) continue;

                var (direction, speed) = behaviour.Execute(_context);
                position += direction * speed * Time.deltaTime;
                break;
            }
        }

        if (position == (Vector2)transform.position) return;

        transform.position = position;
        if (_mutatorSystem != null)
            _mutatorSystem.OnOwnerMoved(position);
    }

    /// <summary>
    /// Contact with the player ship's collider costs it the model's collision damage, once per
    /// contact.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!Enemy.IsAlive) return;

        var ship = other.GetComponent<ShipView>();
        if (ship != null)
        {
            ship.TakeDamage(_collisionDmg);
        }
    }

    private void Die()
    {
        Debug.Log($"[EnemyController] 💀 {Enemy.GetName()} уничтожен");
        XpOrbSystem.Instance.SpawnOrb(XpOrbId, transform.position);
        _spawner.SpawnSplitChildren(transform.position, _splitConfig);
        _spawner.UnregisterEnemy(this);
        Enemy.DestroySafely();
    }

    /// <summary>
    /// Applies the saved mutators to this enemy through a MutatorSystem of its own.
    /// </summary>
    public void ApplyMutatorsFromSave()
    {
        var mutators = MutatorSaveSystem.Load();
        if (mutators.Count == 0) return;

        _mutatorSystem = gameObject.AddComponent<MutatorSystem>();
        _mutatorSystem.Initialize(new MutatorContext
        {
            Owner = Enemy,
            WeaponProvider = this,
            Transform = transform,
            IsPlayer = false,
            BulletSystem = BulletSystem.Instance,
            EnemyFactory = _enemyFactory
        });

        foreach (var mutator in mutators)
            _mutatorSystem.ApplyMutator(mutator);
    }
}
