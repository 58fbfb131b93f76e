/*
 * Orbits the player: each tick the orbit angle advances by OrbitSpeed degrees per unit of
 * DeltaTime, and the enemy steers toward the point OrbitRadius away from the player at that angle.
 * Without a player it wanders around its start position at half MoveSpeed, picking a new point
 * within 5 units after reaching one or after the timer passes 3.
 */
using UnityEngine;

public class CircleBehaviour : IAIBehaviour
{
    private readonly CircleConfig _config;
    private float _currentAngle;
    private int _direction;
    private Vector2 _patrolCenter;
    private Vector2 _patrolTarget;
    private float _patrolTimer;

    public int Priority => 20;

    public CircleBehaviour(CircleConfig config, Vector2 startPosition)
    {
        _config = config;
        // Clockwise maps to -1, so the angle decreases each tick; the starting angle is random in
        // 0–360 degrees.
        _direction = config.Clockwise ? -1 : 1;
        _currentAngle = Random.Range(0f, 360f);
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

        _currentAngle += _config.OrbitSpeed * _direction * context.DeltaTime;
        float angleRad = _currentAngle * Mathf.Deg2Rad;
        Vector2 offset = new Vector2(Mathf.Cos(angleRad) * _config.OrbitRadius, Mathf.Sin(angleRad) * _config.OrbitRadius);
        Vector2 desired = (Vector2)context.Player.position + offset - (Vector2)context.Self.position;

        float dist = desired.magnitude;
        if (dist < 0.3f)
            return (Vector2.zero, 0f);

        // Speed scales with distance to the orbit point up to 3 units: at 1.5 units it is half
        // MoveSpeed, and at 3 or more it is full MoveSpeed. Under 0.3 the enemy holds still.
        float slow = Mathf.Clamp01(dist / 3f);
        float speed = context.State.MoveSpeed * slow;

        return (desired.normalized, speed);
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
