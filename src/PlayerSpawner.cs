using UnityEngine;

/// <summary>
/// Places the player ship at this object's position.
/// </summary>
public class PlayerSpawner : MonoBehaviour
{
    public ShipView Spawn()
    {
        var view = G.ShipFactory.Create();
        view.transform.position = transform.position;
        return view;
    }
}
