/*
 * Lays out the offered mutators as a centred row of cards that fall in one after another, and
 * returns the player's pick to MutatorPicker. New choices rebuild the row. A click locks every
 * card and flies them all out, and the chosen card's exit completion calls ChooseMutator.
 * OnMutatorChosen then clears the row.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;

public class MutatorChoiceUI : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private MutatorChoiceCard cardPrefab;
    [SerializeField] private Transform cardContainer;
    [SerializeField] private Canvas canvas;
    
    [Header("Layout")]
    [SerializeField] private float cardSpacing = 50f;
    [SerializeField] private float startYOffset = -100f; // Смещение от центра экрана
    
    [Header("Animation")]
    [SerializeField] private float fallDelayBetweenCards = 0.2f;
    
    private readonly List<MutatorChoiceCard> _activeCards = new();

    private void OnEnable()
    {
        // AddTo(this) ties both subscriptions to this component's lifetime.
        MutatorPicker.Instance.OnChoicesReady.Subscribe(ShowChoices).AddTo(this);
        MutatorPicker.Instance.OnMutatorChosen.Subscribe(_ => HideAllCards()).AddTo(this);
    }

    private void ShowChoices(List<CMSEntity> choices)
    {
        HideAllCards();
        if (choices == null || choices.Count == 0) return;

        float cardWidth = cardPrefab.GetComponent<RectTransform>().rect.width;
        float totalWidth = (choices.Count * cardWidth) + ((choices.Count - 1) * cardSpacing);
        // With three cards 200 wide and spacing 50, totalWidth is 700 and startX is -250, so the
        // centres land at -250, 0 and 250.
        float startX = -totalWidth * 0.5f + cardWidth * 0.5f;

        for (int i = 0; i < choices.Count; i++)
        {
            var mutator = choices[i].Get<TagMutatorInfo>();
            var card = Instantiate(cardPrefab, cardContainer);

            // Вычисляем позицию (X только, Y всегда startYOffset)
            float xPos = startX + i * (cardWidth + cardSpacing);
            Vector3 targetPosition = new Vector3(xPos, startYOffset, 0f);

            card.Initialize(
                mutator?.displayName ?? "Мутатор",
                mutator?.description ?? "Описание"
            );

            // Добавляем анимацию падения
            var animation = card.gameObject.AddComponent<MutatorCardAnimation>();
            // Added at run time, the component has no serialized rope or canvas and draws no rope.
            // Each card waits i × fallDelayBetweenCards, which is 0, 0.2 and 0.4 s by default.
            animation.InitializeWithFall(targetPosition, i * fallDelayBetweenCards);
            
            // Each handler needs its own copy; the shared loop variable would read choices.Count
            // by click time.
            int cardIndex = i; // Замыкание для лямбда-выражения
            card.OnClicked += () => OnCardClicked(cardIndex);
            _activeCards.Add(card);
        }
    }

    private void OnCardClicked(int index)
    {
        // Блокируем все карточки
        foreach (var card in _activeCards)
            card.SetInteractable(false);

        // Анимируем выбор
        _activeCards[index].GetComponent<MutatorCardAnimation>()?.PlayExitAnimation(() =>
        {
            // The choice is reported only after the chosen card's 0.5 s exit finishes.
            MutatorPicker.Instance.ChooseMutator(index);
        });

        // Остальные тоже улетают вверх
        for (int i = 0; i < _activeCards.Count; i++)
        {
            if (i != index)
            {
                _activeCards[i].GetComponent<MutatorCardAnimation>()?.PlayExitAnimation();
            }
        }
    }

    private void HideAllCards()
    {
        foreach (var card in _activeCards)
        {
            // The Unity null check skips cards already destroyed elsewhere.
            if (card != null)
                Destroy(card.gameObject);
        }
        _activeCards.Clear();
    }
}
