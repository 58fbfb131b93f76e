/*
 * Moves in a wandering direction blended toward the player, and dashes straight at the player when
 * within DashActivationRange and off cooldown. A dash keeps its starting direction and DashSpeed
 * for DashDuration. It then sets the cooldown and falls through to normal movement on the same
 * tick.
 */
using UnityEngine;

public class ErraticBehaviour : IAIBehaviour
{
    private readonly ErraticConfig _config;
    private Vector2 _erraticDirection;
    private float _erraticTimer;
    
    private bool _isDashing = false;
    private float _dashTimer = 0f;
    /// <summary>
    /// This starts at zero, so the first dash can happen as soon as the player comes within range.
    /// </summary>
    private float _dashCooldownTimer = 0f;
    private Vector2 _dashDirection;

    public int Priority => 10;

    public ErraticBehaviour(ErraticConfig config)
    {
        _config = config;
        _erraticDirection = Random.insideUnitCircle.normalized;
    }

    public bool CanExecute(AIContext context)
    {
        return true;
    }

    public (Vector2 direction, float speed) Execute(AIContext context)
    {
        float dt = context.DeltaTime;
        _dashCooldownTimer -= dt;

        // Handle Dash State
        if (_isDashing)
        {
            _dashTimer -= dt;
            if (_dashTimer <= 0f)
            {
                _isDashing = false;
                _dashCooldownTimer = _config.DashCooldown;
            }
            else
            {
                return (_dashDirection, _config.DashSpeed);
            }
        }

        // Initiate Dash
        if (_dashCooldownTimer <= 0f && context.Player != null)
        {
            float distToPlayer = Vector2.Distance(context.Self.position, context.Player.position);
            if (distToPlayer < _config.DashActivationRange)
            {
                _isDashing = true;
                _dashTimer = _config.DashDuration;
                _dashDirection = ((Vector2)context.Player.position - (Vector2)context.Self.position).normalized;
                return (_dashDirection, _config.DashSpeed);
            }
        }

        // Normal Erratic Movement
        _erraticTimer += dt;
        if (_erraticTimer >= _config.DirectionChangeInterval)
        {
            _erraticTimer = 0f;
            float randomAngle = Random.Range(-_config.ChaosAngle, _config.ChaosAngle);
            // Every DirectionChangeInterval the wander direction is rotated about the z axis by a
            // random angle within ±ChaosAngle degrees.
            _erraticDirection = Quaternion.Euler(0, 0, randomAngle) * _erraticDirection;
        }

        Vector2 chaseDirection = Vector2.zero;
        if (context.Player != null)
        {
            chaseDirection = ((Vector2)context.Player.position - (Vector2)context.Self.position).normalized;
        }

        // Vector2.Lerp clamps ChaseWeight to 0–1. For example, with weight 0.5, wander (1,0) and
        // chase (0,1), the blend (0.5,0.5) normalizes to about (0.71,0.71).
        Vector2 finalDir = Vector2.Lerp(_erraticDirection, chaseDirection, _config.ChaseWeight).normalized;
        return (finalDir, context.State.MoveSpeed);
    }
}
