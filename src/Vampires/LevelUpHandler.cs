/*
 * Pauses game time when the player levels up, asks the mutator picker for choices, and once one is
 * chosen applies it and resumes time under the same pause key. Both subscriptions are made in
 * Start and end with this component through AddTo. If playerXp is unset, neither subscription is
 * made.
 */
using CMS;
using UniRx;
using UnityEngine;

namespace Vampires
{
    /// <summary>Mutator Domain - Handles level-up flow: pauses game, generates choices, resumes on selection.</summary>
    public class LevelUpHandler : MonoBehaviour
    {
        private const string PauseReason = "MutatorPick";

        [SerializeField] private Vampires.PlayerXp playerXp;
        [SerializeField] private MutatorPicker mutatorPicker;
        [SerializeField] private MutatorSystem mutatorSystem;

        private void Start()
        {
            if (playerXp == null) return;

            playerXp.OnLevelUp
                .Subscribe(OnLevelUp)
                .AddTo(this);

            mutatorPicker.OnMutatorChosen
                .Subscribe(OnMutatorChosen)
                .AddTo(this);
        }

        /// <summary>
        /// A single AddXP that crosses several thresholds calls this once per level gained.
        /// </summary>
        private void OnLevelUp(int newLevel)
        {
            GameTimeController.Pause(PauseReason);

            if (mutatorPicker != null)
                mutatorPicker.GenerateChoices();
        }

        private void OnMutatorChosen(CMSEntity mutator)
        {
            mutatorSystem.ApplyMutator(mutator);
            GameTimeController.Resume(PauseReason);
        }
    }
}
