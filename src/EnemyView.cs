using Core.Base;
using UnityEngine;

/// <summary>
/// View of an enemy; DamageableAdapter on the same object forwards hits here.
/// </summary>
public class EnemyView : ViewBase
{
    public EnemyState State { get; private set; }

    public void Initialize(EnemyState state)
    {
        State = state;
        state.view = this;
    }

    public void SetPosition(Vector2 position)
    {
        transform.position = position;
    }

    public void TakeDamage(float damage)
    {
        State.TakeDamage(damage);
    }
}
