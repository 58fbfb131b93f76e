/*
 * Creates weapon views from the prefab at CMS/View/WeaponView, binding either a new WeaponState
 * built from a CMS entity or id, or an existing state.
 */
using UnityEngine;
using Core.Factories;

public class WeaponFactory : ViewFactoryBase<WeaponView>
{
    protected override string PrefabPath => "CMS/View/WeaponView";

    public WeaponView Create(CMSEntity model)
    {
        var state = new WeaponState(model);
        var view = Object.Instantiate(Prefab);
        view.Initialize(state);
        return view;
    }

    public WeaponView Create(string modelId)
    {
        var model = CMS.CMS.Get<CMSEntity>(modelId);
        return Create(model);
    }

    public WeaponView Restore(WeaponState state)
    {
        // Restore creates no new state, so the new view is bound to the state object passed in.
        var view = Object.Instantiate(Prefab);
        view.Initialize(state);
        return view;
    }
}
