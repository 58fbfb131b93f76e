using UniRx;
using UnityEngine;

/// <summary>
/// Runtime state of a ship: HP and speed from the model's TagShipStats, death raised once.
/// </summary>
public class ShipState : Core.Base.ObjectState, IDamageable
{
    public ReactiveProperty<float> Hp { get; }
    public float MaxHp { get; }
    public float MoveSpeed { get; }
    public bool IsAlive => Hp.Value > 0f;

    /// <summary>
    /// Fires once, on the hit that takes the last HP.
    /// </summary>
    public readonly Subject<Unit> OnDeath = new Subject<Unit>();

    public ShipState(CMSEntity model)
    {
        this.model = model;

        var stats = model.Get<TagShipStats>();
        MaxHp = stats?.maxHp ?? 100f;
        MoveSpeed = stats?.moveSpeed ?? 5f;
        Hp = new ReactiveProperty<float>(MaxHp);
    }

    public void TakeDamage(float damage)
    {
        if (!IsAlive) return;

        Hp.Value = Mathf.Max(0f, Hp.Value - damage);
        if (!IsAlive)
        {
            OnDeath.OnNext(Unit.Default);
        }
    }
}
