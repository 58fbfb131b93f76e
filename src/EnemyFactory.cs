/*
 * Builds enemy views from the prefab at CMS/View/EnemyView. Each call creates a fresh EnemyState
 * from a CMS entity, instantiates the prefab, places it, and binds the state.
 */
using UnityEngine;
using Core.Factories;

public class EnemyFactory : ViewFactoryBase<EnemyView>
{
    protected override string PrefabPath => "CMS/View/EnemyView";

    public EnemyView Create(CMSEntity model, Vector2 position)
    {
        var state = new EnemyState(model);
        var view = Object.Instantiate(Prefab);
        view.SetPosition(position);
        view.Initialize(state);
        return view;
    }

    public EnemyView Create(string modelId, Vector2 position)
    {
        // Looks up the entity by id through CMS and delegates to the model overload.
        var model = CMS.CMS.Get<CMSEntity>(modelId);
        return Create(model, position);
    }
}
