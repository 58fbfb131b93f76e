using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

/// <summary>
/// Менеджер выбора мутаторов.
/// Генерирует случайные варианты из CMS и оповещает о выборе через события.
/// </summary>
public class MutatorPicker : MonoBehaviour
{
    /// <summary>
    /// Single instance; Awake destroys any later duplicate object.
    /// </summary>
    public static MutatorPicker Instance { get; private set; }

    [Header("Settings")]
    [SerializeField] private int choicesCount = 3;
    
    private readonly List<CMSEntity> _allMutators = new();
    private readonly List<CMSEntity> _currentChoices = new();
    private readonly List<CMSEntity> _acquiredMutators = new();
    
    // UniRx: на подписчиков реагируем автоматически, без Action
    public readonly Subject<List<CMSEntity>> OnChoicesReady = new();
    public readonly Subject<CMSEntity> OnMutatorChosen = new();
    
    /// <summary>Все мутаторы, полученные за сессию</summary>
    public IReadOnlyList<CMSEntity> AcquiredMutators => _acquiredMutators;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    void Start()
    {
        // Loaded in Start, so GenerateChoices called before Start finds no mutators and emits
        // nothing.
        LoadAllMutators();
    }

    /// <summary>
    /// Загружает ВСЕ мутаторы из CMS-базы.
    /// </summary>
    private void LoadAllMutators()
    {
        _allMutators.Clear();
        var all = CMS.CMS.GetAll<CMSEntity>()
            .Where(e => e.Is<TagMutator>())
            .ToList();
        _allMutators.AddRange(all);
    }

    /// <summary>
    /// Генерирует случайные варианты мутаторов и отправляет через OnChoicesReady.
    /// </summary>
    public void GenerateChoices()
    {
        _currentChoices.Clear();
        
        // Already acquired mutators are excluded, so each can be picked at most once per session.
        var available = _allMutators
            .Where(m => !_acquiredMutators.Contains(m))
            .ToList();

        // With nothing left, no event fires and the previous choices remain cleared.
        if (available.Count == 0)
            return;

        int count = Mathf.Min(choicesCount, available.Count);
        
        // Draws without replacement: each pick is removed from available, so the choices never
        // repeat.
        for (int i = 0; i < count; i++)
        {
            int index = Random.Range(0, available.Count);
            CMSEntity chosen = available[index];
            _currentChoices.Add(chosen);
            available.RemoveAt(index);
        }
        
        // UniRx: всем подписчикам сразу прилетит список
        OnChoicesReady.OnNext(_currentChoices);
    }

    /// <summary>
    /// Игрок выбирает мутатор — добавляем в коллекцию и зажигаем событие.
    /// </summary>
    public void ChooseMutator(int index)
    {
        // An out-of-range index, or a call after choices were cleared, does nothing.
        if (index < 0 || index >= _currentChoices.Count)
            return;

        CMSEntity chosen = _currentChoices[index];
        _acquiredMutators.Add(chosen);
        
        // UniRx: всем подписчикам сразу прилетит мутатор
        OnMutatorChosen.OnNext(chosen);
        // Cleared after the event, so subscribers can still read the choices while handling it,
        // and the same set cannot be picked twice.
        _currentChoices.Clear();
    }

    /// <summary>
    /// Сохраняет текущую коллекцию мутаторов.
    /// Удобно дёргать после выбора мутатора или завершения сессии.
    /// </summary>
    public void SaveMutators()
    {
        // Clears before saving, so the saved data holds exactly the current acquired list.
        MutatorSaveSystem.Clear();
        MutatorSaveSystem.Save(_acquiredMutators);
    }

    /// <summary>
    /// Сбрасывает все полученные мутаторы (например, при смерти игрока).
    /// </summary>
    public void ClearAcquired()
    {
        _acquiredMutators.Clear();
        MutatorSaveSystem.Clear();
    }
}
