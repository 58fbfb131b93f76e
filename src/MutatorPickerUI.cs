/*
 * Shows offered mutators as plain cards inside a panel, with no fall animation, and reports the
 * clicked one to MutatorPicker at once. Start hides the panel and subscribes only if a picker
 * instance already exists. Each new set of choices replaces the previous cards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class MutatorPickerUI : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private GameObject panel;
    [SerializeField] private Transform choicesContainer;
    [SerializeField] private MutatorChoiceCard cardPrefab;
    
    [Header("Animation")]
    [SerializeField] private float fadeInDuration = 0.3f;
    [SerializeField] private float cardDelay = 0.1f;

    private readonly List<MutatorChoiceCard> _cards = new List<MutatorChoiceCard>();

    private void Start()
    {
        panel.SetActive(false);
        // Without an instance the panel never opens.
        if (MutatorPicker.Instance == null) return;
        
        // ✅ Подписка на RxProp напрямую, не на сам MutatorPicker
        MutatorPicker.Instance.OnChoicesReady
            .Subscribe(ShowChoices)
            .AddTo(this);
    }

    private void ShowChoices(List<CMSEntity> choices)
    {
        // Очищаем старые карточки
        foreach (var card in _cards)
            if (card != null) Destroy(card.gameObject);
        // Clearing the list keeps click indices matching positions in the new choices list.
        _cards.Clear();

        panel.SetActive(true);

        // Создаём карточки
        for (int i = 0; i < choices.Count; i++)
        {
            var choice = choices[i];
            var card = Instantiate(cardPrefab, choicesContainer);
            
            // ✅ Берём данные из entity
            var mutator = choice.Get<TagMutatorInfo>();
            card.Initialize(mutator?.displayName ?? "Unknown", mutator?.description ?? "");

            int index = i;
            card.OnClicked += () => OnChoiceClicked(index);

            _cards.Add(card);
        }
    }

    private void OnChoiceClicked(int index)
    {
        // Блокируем все карточки
        foreach (var card in _cards)
            if (card != null)
                card.SetInteractable(false);

        // Вызываем выбор
        MutatorPicker.Instance.ChooseMutator(index);

        // Only the panel is hidden; the cards stay under it until the next ShowChoices destroys
        // them.
        HideChoices();
    }

    private void HideChoices()
    {
        panel.SetActive(false);
    }
}
