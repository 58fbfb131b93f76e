/*
 * Wanders around its start position at PatrolSpeed, heading for a random point within
 * PatrolRadius. It picks a new point once it is within 0.5 units of the current one or the timer
 * passes 3.
 */
using UniRx;
using UnityEngine;

public class PatrolBehaviour : IAIBehaviour
{
    private readonly PatrolConfig _config;
    private Vector2 _patrolCenter;
    private float _patrolTimer;
    private Vector2 _patrolTarget;

    public int Priority => 0;

    public PatrolBehaviour(PatrolConfig config, Vector2 startPosition)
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
        _patrolTimer += context.DeltaTime;

        Vector2 toTarget = _patrolTarget - (Vector2)context.Self.position;

        if (toTarget.magnitude < 0.5f || _patrolTimer > 3f)
        {
            _patrolTarget = GetRandomPatrolPoint();
            _patrolTimer = 0f;
        }

        // On the tick a new target is chosen, the returned direction still points at the previous
        // target.
        return (toTarget.normalized, _config.PatrolSpeed);
    }

    private Vector2 GetRandomPatrolPoint()
    {
        return _patrolCenter + Random.insideUnitCircle * _config.PatrolRadius;
    }
}
