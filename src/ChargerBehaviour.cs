/*
 * Runs a charging attack as a four-phase cycle, Idle, Windup, Charge, Cooldown and back to Idle,
 * advancing one step per Execute call. Execute adds the context's frame time to a shared phase
 * timer and then dispatches on the phase. Each transition resets that timer, so every phase
 * measures its own duration. The windup state and the charge direction are published through
 * reactive properties, and GetWindupProgress exposes the windup fraction.
 */
using UniRx;
using UnityEngine;

public class ChargerBehaviour : IAIBehaviour
{
    private enum ChargePhase
    {
        Idle,
        Windup,
        Charge,
        Cooldown
    }

    private readonly ChargerConfig _config;
    private AIContext _context;
    private ChargePhase _phase;
    private float _phaseTimer;
    private Vector2 _chargeTarget;
    private Vector2 _chargeDirection;

    public int Priority => 100;

    private readonly ReactiveProperty<bool> _isWindingUp = new ReactiveProperty<bool>(false);
    private readonly ReactiveProperty<Vector2> _chargeDirectionReactive = new ReactiveProperty<Vector2>(Vector2.zero);

    public IReadOnlyReactiveProperty<bool> IsWindingUp => _isWindingUp;
    public IReadOnlyReactiveProperty<Vector2> ChargeDirection => _chargeDirectionReactive;

    public ChargerBehaviour(ChargerConfig config)
    {
        _config = config;
    }

    public bool CanExecute(AIContext context)
    {
        // The phase methods take no context parameter and read the cached _context, so it is
        // refreshed here and again in Execute.
        _context = context;
        return true;
    }

    public (Vector2 direction, float speed) Execute(AIContext context)
    {
        _context = context;
        _phaseTimer += context.DeltaTime;

        switch (_phase)
        {
            case ChargePhase.Idle:
                return ExecuteIdle();
            case ChargePhase.Windup:
                return ExecuteWindup();
            case ChargePhase.Charge:
                return ExecuteCharge();
            case ChargePhase.Cooldown:
                return ExecuteCooldown();
            default:
                return (Vector2.zero, context.State.MoveSpeed);
        }
    }

    private (Vector2 direction, float speed) ExecuteIdle()
    {
        _isWindingUp.Value = false;
        if (_context.Player == null)
            return (Vector2.zero, _context.State.MoveSpeed);

        float dist = Vector2.Distance(_context.Self.position, _context.Player.position);
        // Entering range stops the enemy for this tick and starts Windup with the timer at zero;
        // the player's position is stored as the first target.
        if (dist <= _config.ChargeRange)
        {
            _phase = ChargePhase.Windup;
            _phaseTimer = 0f;
            _chargeTarget = _context.Player.position;

            return (Vector2.zero, 0f);
        }

        Vector2 toPlayer = ((Vector2)_context.Player.position - (Vector2)_context.Self.position).normalized;
        return (toPlayer, _context.State.MoveSpeed);
    }

    private (Vector2 direction, float speed) ExecuteWindup()
    {
        _isWindingUp.Value = true;
        if (_context.Player != null)
        {
            // The target follows the player for the whole windup, so the charge direction is fixed
            // only on the tick Windup ends; if the player is lost, the last stored target is used.
            _chargeTarget = _context.Player.position;
        }

        _chargeDirection = (_chargeTarget - (Vector2)_context.Self.position).normalized;
        _chargeDirectionReactive.Value = _chargeDirection;

        if (_phaseTimer >= _config.WindupTime)
        {
            _phase = ChargePhase.Charge;
            _phaseTimer = 0f;

            if (!string.IsNullOrEmpty(_config.SoundKey))
            {
                AudioManager.Instance.PlaySFX(_config.SoundKey, 1f);
            }
        }

        return (Vector2.zero, 0f);
    }

    private (Vector2 direction, float speed) ExecuteCharge()
    {
        _isWindingUp.Value = false;
        // Unity's frame delta predicts where this tick's charge step would land; if that point
        // lies outside the arena, the charge ends early and Cooldown starts.
        Vector2 nextPosition = (Vector2)_context.Self.position + _chargeDirection * _config.ChargeSpeed * Time.deltaTime;
        if (ArenaBounds.IsOutOfBounds(nextPosition))
        {
            _phase = ChargePhase.Cooldown;
            _phaseTimer = 0f;
            return (Vector2.zero, _context.State.MoveSpeed);
        }

        if (_phaseTimer >= _config.ChargeDuration)
        {
            _phase = ChargePhase.Cooldown;
            _phaseTimer = 0f;
            return (Vector2.zero, _context.State.MoveSpeed);
        }

        // While charging, ChargeSpeed replaces the state's MoveSpeed, along the direction locked
        // at the end of windup.
        return (_chargeDirection, _config.ChargeSpeed);
    }

    private (Vector2 direction, float speed) ExecuteCooldown()
    {
        _isWindingUp.Value = false;

        if (_phaseTimer >= _config.CooldownTime)
        {
            _phase = ChargePhase.Idle;
            _phaseTimer = 0f;
        }

        // The direction is zero for the whole cooldown; once the timer reaches CooldownTime the
        // cycle returns to Idle, and range is checked again on the next tick.
        return (Vector2.zero, _context.State.MoveSpeed * 0.5f);
    }

    public float GetWindupProgress()
    {
        if (_phase != ChargePhase.Windup)
            return 0f;
        // This is the fraction of WindupTime elapsed, clamped to 0–1; for example, 0.75 into a 1.5
        // windup gives 0.5. Outside Windup it is 0.
        return Mathf.Clamp01(_phaseTimer / _config.WindupTime);
    }

    public bool IsCharging => _phase == ChargePhase.Charge;
}
