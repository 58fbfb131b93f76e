/*
 * Creates ship views from the prefab path in Models.ShipView. A new ShipState is built from the
 * default player entity, from an entity id, or from a given entity, while Restore reuses an
 * existing state. Every call instantiates a new view and binds the state to it.
 */
using UnityEngine;
using Core.Factories;
using Constants;

public class ShipFactories : ViewFactoryBase<ShipView>
{
    /// <summary>
    /// CMS id of the entity used by the parameterless Create.
    /// </summary>
    private const string PlayerShip = "CMS/Entities/Player/PlayerShrimp";
    protected override string PrefabPath => Models.ShipView;

    public ShipView Create()
    {
        var state = new ShipState(CMS.CMS.Get<CMSEntity>(PlayerShip));
        var view = Object.Instantiate(Prefab);
        view.Initialize(state);
        return view;
    }

    public ShipView Create(string id)
    {
        var state = new ShipState(CMS.CMS.Get<CMSEntity>(id));
        var view = Object.Instantiate(Prefab);
        view.Initialize(state);
        return view;
    }

    public ShipView Create(CMSEntity model)
    {
        var state = new ShipState(model);
        var view = Object.Instantiate(Prefab);
        view.Initialize(state);
        return view;
    }

    public ShipView Restore(ShipState state)
    {
        var view = Object.Instantiate(Prefab);
        view.Initialize(state);
        return view;
    }
}
