using Core.Base;

/// <summary>
/// View of a ship; DamageableAdapter on the same object forwards hits here.
/// </summary>
public class ShipView : ViewBase
{
    public ShipState State { get; private set; }

    /// <summary>
    /// Links both ways and starts the HP bar among the children, if the prefab has one.
    /// </summary>
    public void Initialize(ShipState state)
    {
        State = state;
        state.view = this;
        GetComponentInChildren<HpBar>()?.Init(state);
    }

    public void TakeDamage(float damage)
    {
        State.TakeDamage(damage);
    }
}
