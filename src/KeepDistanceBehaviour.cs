/*
 * Holds the enemy near PreferredDistance from the player by picking one of four distance bands
 * each tick: flee inside PanicDistance, back away, approach, or strafe sideways inside the
 * tolerance band. Without a player it wanders around its start position at half MoveSpeed.
 */
using UnityEngine;

public class KeepDistanceBehaviour : IAIBehaviour
{
    private readonly KeepDistanceConfig _config;
    private int _strafeDirection = 1;
    private float _strafeTimer;
    private Vector2 _patrolCenter;
    private Vector2 _patrolTarget;
    private float _patrolTimer;

    public int Priority => 60;

    public KeepDistanceBehaviour(KeepDistanceConfig config, Vector2 startPosition)
    {
        _config = config;
        _patrolCenter = startPosition;
        _patrolTarget = GetRandomPatrolPoint();
    }

    public bool CanExecute(AIContext context)
    {
        return true;
    }

    public (Vector2 direction, float speed) Execute(AIContext context)
    {
        if (context.Player == null)
            return FallbackPatrol(context);

        float dt = context.DeltaTime;

        Vector2 toPlayer = (Vector2)context.Player.position - (Vector2)context.Self.position;
        float dist = toPlayer.magnitude;

        Vector2 normalizedToPlayer = toPlayer.normalized;
        Vector2 away = -normalizedToPlayer;
        // This is the player direction turned 90 degrees counterclockwise and flipped by the
        // strafe sign, which UpdateStrafe toggles every StrafeChangeInterval.
        Vector2 perpendicular = new Vector2(-normalizedToPlayer.y, normalizedToPlayer.x) * _strafeDirection;

        // Panic is checked first so it overrides the other bands; the flee direction is 70%
        // straight away and 30% sideways, then normalized.
        if (dist < _config.PanicDistance)
        {
            UpdateStrafe(dt);
            Vector2 fleeDir = (away * 0.7f + perpendicular * 0.3f).normalized;
            return (fleeDir, _config.FleeSpeed);
        }

        // With PreferredDistance 6 and Tolerance 1, the enemy retreats below 5, approaches above 7
        // and strafes from 5 to 7.
        if (dist < _config.PreferredDistance - _config.Tolerance)
        {
            UpdateStrafe(dt);
            return (away, context.State.MoveSpeed);
        }

        if (dist > _config.PreferredDistance + _config.Tolerance)
        {
            UpdateStrafe(dt);
            return (normalizedToPlayer, context.State.MoveSpeed);
        }

        // UpdateStrafe runs in every band, so the strafe side keeps alternating on schedule even
        // while the enemy is fleeing or closing in.
        UpdateStrafe(dt);
        return (perpendicular, _config.StrafeSpeed);
    }

    private void UpdateStrafe(float dt)
    {
        _strafeTimer += dt;
        if (_strafeTimer >= _config.StrafeChangeInterval)
        {
            _strafeTimer = 0f;
            _strafeDirection *= -1;
        }
    }

    private (Vector2 direction, float speed) FallbackPatrol(AIContext context)
    {
        _patrolTimer += context.DeltaTime;
        Vector2 toTarget = _patrolTarget - (Vector2)context.Self.position;

        if (toTarget.magnitude < 0.5f || _patrolTimer > 3f)
        {
            _patrolTarget = GetRandomPatrolPoint();
            _patrolTimer = 0f;
        }

        return (toTarget.normalized, context.State.MoveSpeed * 0.5f);
    }

    private Vector2 GetRandomPatrolPoint()
    {
        return _patrolCenter + Random.insideUnitCircle * 5f;
    }
}
