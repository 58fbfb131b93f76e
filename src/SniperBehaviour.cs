/*
 * Runs a ranged attack as a cycle of Move, Aim, Fire and Cooldown phases, one step per Execute
 * call, with a phase timer that each transition resets. The enemy moves to a random point, then
 * stands still and tracks the player for AimTime. It fires once through the weapon given to
 * SetWeapon, waits CooldownTime and picks a new point around where it stands. Aim state, direction
 * and progress are published as reactive properties.
 */
using UniRx;
using UnityEngine;

public class SniperBehaviour : IAIBehaviour
{
    private enum SniperPhase
    {
        Move,
        Aim,
        Fire,
        Cooldown
    }

    private readonly SniperConfig _config;
    private AIContext _context;
    private WeaponController _weapon;
    private SniperPhase _phase = SniperPhase.Move;
    private float _phaseTimer;
    private Vector2 _moveTarget;
    private Vector2 _aimDirection;

    public int Priority => 80;

    private readonly ReactiveProperty<bool> _isAiming = new ReactiveProperty<bool>(false);
    private readonly ReactiveProperty<Vector2> _aimDirectionProp = new ReactiveProperty<Vector2>(Vector2.zero);
    private readonly ReactiveProperty<float> _aimProgress = new ReactiveProperty<float>(0f);

    public IReadOnlyReactiveProperty<bool> IsAiming => _isAiming;
    public IReadOnlyReactiveProperty<Vector2> AimDirection => _aimDirectionProp;
    public IReadOnlyReactiveProperty<float> AimProgress => _aimProgress;

    public SniperBehaviour(SniperConfig config, Vector2 startPosition)
    {
        _config = config;
        // The first move target lies within MoveRadius of the spawn position; later targets are
        // chosen around the current position at the end of cooldown.
        _moveTarget = startPosition + Random.insideUnitCircle * config.MoveRadius;
    }

    public void SetWeapon(WeaponController weapon)
    {
        _weapon = weapon;
    }

    public bool CanExecute(AIContext context)
    {
        _context = context;
        return true;
    }

    public (Vector2 direction, float speed) Execute(AIContext context)
    {
        _context = context;
        _phaseTimer += context.DeltaTime;

        switch (_phase)
        {
            case SniperPhase.Move:
                return ExecuteMove();
            case SniperPhase.Aim:
                return ExecuteAim();
            case SniperPhase.Fire:
                return ExecuteFire();
            case SniperPhase.Cooldown:
                return ExecuteCooldown();
            default:
                return (Vector2.zero, 0f);
        }
    }

    private (Vector2 direction, float speed) ExecuteMove()
    {
        _isAiming.Value = false;
        _aimProgress.Value = 0f;

        Vector2 toTarget = _moveTarget - (Vector2)_context.Self.position;

        // Movement ends on reaching the point or after MoveTime, so an unreachable point cannot
        // stall the cycle.
        if (toTarget.magnitude < 0.5f || _phaseTimer >= _config.MoveTime)
        {
            TransitionToAim();
            return (Vector2.zero, 0f);
        }

        return (toTarget.normalized, _context.State.MoveSpeed);
    }

    private void TransitionToAim()
    {
        _phase = SniperPhase.Aim;
        _phaseTimer = 0f;
        _isAiming.Value = true;

        if (_context.Player != null)
        {
            _aimDirection = ((Vector2)_context.Player.position - (Vector2)_context.Self.position).normalized;
        }
        else
        {
            // With no player the aim starts straight down, and ExecuteAim keeps the last direction
            // until a player exists.
            _aimDirection = Vector2.down;
        }
        _aimDirectionProp.Value = _aimDirection;
    }

    private (Vector2 direction, float speed) ExecuteAim()
    {
        if (_context.Player != null)
        {
            _aimDirection = ((Vector2)_context.Player.position - (Vector2)_context.Self.position).normalized;
            _aimDirectionProp.Value = _aimDirection;
        }

        // This publishes the fraction of AimTime elapsed, clamped to 0–1; for example, 0.5 into an
        // aim time of 2 gives 0.25.
        float progress = Mathf.Clamp01(_phaseTimer / _config.AimTime);
        _aimProgress.Value = progress;

        if (_phaseTimer >= _config.AimTime)
        {
            _phase = SniperPhase.Fire;
            _phaseTimer = 0f;
        }

        return (Vector2.zero, 0f);
    }

    private (Vector2 direction, float speed) ExecuteFire()
    {
        // Without a weapon nothing is fired, but the phase still moves to Cooldown, so the cycle
        // continues.
        if (_weapon != null)
        {
            // The fire direction is set only for this one FireNow call and is cleared right after
            // it.
            _weapon.SetFireDirection(_aimDirection);
            _weapon.GetWeaponState().FireNow();
            _weapon.ClearFireDirection();
        }

        _isAiming.Value = false;
        _aimProgress.Value = 0f;
        _phase = SniperPhase.Cooldown;
        _phaseTimer = 0f;

        return (Vector2.zero, 0f);
    }

    private (Vector2 direction, float speed) ExecuteCooldown()
    {
        if (_phaseTimer >= _config.CooldownTime)
        {
            _phase = SniperPhase.Move;
            _phaseTimer = 0f;
            _moveTarget = (Vector2)_context.Self.position + Random.insideUnitCircle * _config.MoveRadius;
        }

        return (Vector2.zero, 0f);
    }
}
