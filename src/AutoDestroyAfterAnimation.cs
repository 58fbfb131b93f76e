/*
 * Plays a one-shot animation trigger and destroys the object once both the configured lifetime and
 * its longest child particle system have run out. Awake settles the final lifetime before Start
 * fires the trigger and schedules the destruction.
 */
using UnityEngine;

public class AutoDestroyAfterAnimation : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] private float lifetime = 2f;
    [SerializeField] private string animationName = "Death";
    
    private ParticleSystem[] _particles;

    void Awake()
    {
        if (animator == null)
            animator = GetComponent<Animator>();
        
        // Получаем все частицы для расчета максимального времени жизни
        _particles = GetComponentsInChildren<ParticleSystem>();
        if (_particles.Length > 0)
        {
            float maxLifetime = 0f;
            foreach (var ps in _particles)
            {
                var main = ps.main;
                // Each system counts as its emission duration plus its largest start lifetime, so
                // duration 1 and lifetime 1.5 give 2.5 seconds, which replaces a smaller
                // serialized value.
                float psLifetime = main.startLifetime.constantMax + main.duration;
                if (psLifetime > maxLifetime)
                    maxLifetime = psLifetime;
            }
            lifetime = Mathf.Max(lifetime, maxLifetime);
        }
    }

    void Start()
    {
        if (animator != null && !string.IsNullOrEmpty(animationName))
        {
            animator.SetTrigger(animationName);
        }
        
        Destroy(gameObject, lifetime);
    }
}
