/*
 * Shows one mutator's title and description, and raises OnClicked when its button is pressed;
 * SetInteractable switches both the base view and the button.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One mutator card of the level-up choice: title, description and a button.
/// </summary>
public class MutatorChoiceCard : Core.Base.ViewBase
{
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text descriptionText;
    [SerializeField] private Button button;

    public event Action OnClicked;

    private void Awake()
    {
        // Wired once in Awake, so handlers added to OnClicked later still run.
        button.onClick.AddListener(() => OnClicked?.Invoke());
    }

    public void Initialize(string title, string description)
    {
        titleText.text = title;
        descriptionText.text = description;
    }

    public override void SetInteractable(bool state)
    {
        base.SetInteractable(state);
        button.interactable = state;
    }
}
