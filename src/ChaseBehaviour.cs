/*
 * Moves toward the player at ChaseSpeed while the player is within ChaseRange and stops inside
 * StopDistance. Otherwise it wanders at half MoveSpeed around its start position.
 */
using UnityEngine;

public class ChaseBehaviour : IAIBehaviour
{
    private readonly ChaseConfig _config;
    private Vector2 _patrolCenter;
    private Vector2 _patrolTarget;
    private float _patrolTimer;

    public int Priority => 40;

    public ChaseBehaviour(ChaseConfig config, Vector2 startPosition)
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

        Vector2 toPlayer = (Vector2)context.Player.position - (Vector2)context.Self.position;
        float dist = toPlayer.magnitude;

        if (dist > _config.ChaseRange)
            return FallbackPatrol(context);

        // This is checked after the range test, so StopDistance only holds the enemy once the
        // player is within ChaseRange.
        if (dist <= _config.StopDistance)
            return (Vector2.zero, 0f);

        return (toPlayer.normalized, _config.ChaseSpeed);
    }

    private (Vector2 direction, float speed) FallbackPatrol(AIContext context)
    {
        _patrolTimer += context.DeltaTime;

        Vector2 toTarget = _patrolTarget - (Vector2)context.Self.position;

        // A new random point within 5 units of the start is chosen once the current one is within
        // 0.5 units or the timer passes 3; this tick still heads toward the old point.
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
