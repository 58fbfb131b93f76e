using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// Holds the mutator effects of one owner (the player or a boss) and drives them: Update each
/// frame, ModifyWeapon for weapons added later, OnMovement for trigger effects, OnDeath when the
/// owner dies and Cleanup when this component goes.
/// </summary>
public class MutatorSystem : MonoBehaviour
{
    private readonly List<IMutatorEffect> _effects = new();
    private MutatorContext _context;

    public void Initialize(MutatorContext context)
    {
        _context = context;
        _context.WeaponProvider.OnWeaponAdded += OnWeaponAdded;

        if (_context.Owner is ShipState ship)
        {
            ship.OnDeath
                .Subscribe(_ => OnOwnerDeath())
                .AddTo(this);
        }
    }

    /// <summary>
    /// Makes the effect named by the mutator's tag, hands it the entity and initializes it with
    /// this owner's context.
    /// </summary>
    public void ApplyMutator(CMSEntity mutator)
    {
        IMutatorEffect effect = CreateEffect(mutator);
        if (effect == null)
        {
            Debug.LogWarning($"[MutatorSystem] Нет эффекта для мутатора {mutator.id}");
            return;
        }

        effect.Initialize(_context);
        _effects.Add(effect);
        Debug.Log($"[MutatorSystem] ✅ Мутатор применён: {mutator.id} ({effect.GetType().Name})");
    }

    /// <summary>
    /// Called by the owner's controller on each move; only trigger effects listen.
    /// </summary>
    public void OnOwnerMoved(Vector2 position)
    {
        for (int i = 0; i < _effects.Count; i++)
        {
            if (_effects[i] is ITriggerEffect trigger)
                trigger.OnMovement(position);
        }
    }

    private static IMutatorEffect CreateEffect(CMSEntity mutator)
    {
        if (mutator.Is<TagMutatorDualShot>())
        {
            var dualShot = new DualShotEffect();
            dualShot.SetMutatorEntity(mutator);
            return dualShot;
        }

        if (mutator.Is<TagMutatorHoming>())
        {
            var homing = new HomingEffect();
            homing.SetMutatorEntity(mutator);
            return homing;
        }

        if (mutator.Is<TagMutatorFastBullets>())
        {
            var fastBullets = new FastBulletsEffect();
            fastBullets.SetMutatorEntity(mutator);
            return fastBullets;
        }

        if (mutator.Is<TagMutatorExplosive>())
        {
            var explosive = new ExplosiveEffect();
            explosive.SetMutatorEntity(mutator);
            return explosive;
        }

        if (mutator.Is<TagMutatorShield>())
        {
            var shield = new ShieldEffect();
            shield.SetMutatorEntity(mutator);
            return shield;
        }

        // Ink cloud reads its config from the owner's model, so it takes no entity.
        if (mutator.Is<TagMutatorInkCloud>())
            return new InkCloudEffect();

        return null;
    }

    private void Update()
    {
        for (int i = 0; i < _effects.Count; i++)
            _effects[i].Update(Time.deltaTime);
    }

    private void OnWeaponAdded(WeaponState weapon)
    {
        for (int i = 0; i < _effects.Count; i++)
        {
            if (_effects[i] is IWeaponModifier modifier)
                modifier.ModifyWeapon(weapon);
        }
    }

    private void OnOwnerDeath()
    {
        for (int i = 0; i < _effects.Count; i++)
            _effects[i].OnDeath();
    }

    private void OnDestroy()
    {
        if (_context != null)
            _context.WeaponProvider.OnWeaponAdded -= OnWeaponAdded;

        for (int i = 0; i < _effects.Count; i++)
            _effects[i].Cleanup();

        _effects.Clear();
    }
}
