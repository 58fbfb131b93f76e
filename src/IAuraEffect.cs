/// <summary>
/// A mutator effect with a Radius that is notified when a 2D collider enters.
/// </summary>
public interface IAuraEffect : IMutatorEffect
{
    float Radius { get; }

    void OnEntityEnter(UnityEngine.Collider2D other);
}
