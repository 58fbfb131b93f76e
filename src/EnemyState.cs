/// <summary>
/// Enemy ship state; a new enemy first flies to its arrival point.
/// </summary>
public class EnemyState : ShipState
{
    public bool IsArriving { get; set; } = true;

    public EnemyState(CMSEntity model) : base(model)
    {
    }

    /// <summary>
    /// Takes all remaining HP, so the usual death path runs.
    /// </summary>
    public void Kill()
    {
        TakeDamage(Hp.Value);
    }
}
