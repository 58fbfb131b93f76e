/*
 * Tracks cumulative XP against a per-level threshold table and reports level-ups both as reactive
 * values and as an OnLevelUp event. AddXP is the only method that raises the level, and the two
 * query methods read the same table for progress display.
 */
using UniRx;
using UnityEngine;

namespace Vampires
{
    /// <summary>
    /// PlayerXp - XP ve seviye takibi.
    /// </summary>
    public class PlayerXp : MonoBehaviour
    {
        [SerializeField] private int[] levelThresholds; // XP gereksenimleri (index = level)

        public int Level { get; private set; } = 1;
        public int TotalXP { get; private set; }

        public readonly ReactiveProperty<int> XPProp = new ReactiveProperty<int>();
        public readonly ReactiveProperty<int> LevelProp = new ReactiveProperty<int>();
        public readonly Subject<int> OnLevelUp = new Subject<int>();

        private void Start()
        {
            TotalXP = 0;
            Level = 1;
            XPProp.Value = 0;
            LevelProp.Value = 1;
        }

        public void AddXP(int amount)
        {
            // levelThresholds[Level] is the cumulative XP needed for the next level. With
            // {0,100,250} at level 1, AddXP(300) raises Level to 2 and then 3, firing OnLevelUp
            // twice, and stops at the table's length.
            TotalXP += amount;
            XPProp.Value = TotalXP;

            // Level atlama kontrolü
            while (Level < levelThresholds.Length && TotalXP >= levelThresholds[Level])
            {
                Level++;
                LevelProp.Value = Level;
                OnLevelUp.OnNext(Level);
            }
        }

        /// <summary>
        /// Returns the cumulative threshold, not the XP still missing, and repeats the last entry
        /// at max level.
        /// </summary>
        public int GetXPToNextLevel()
        {
            if (Level >= levelThresholds.Length) 
                return levelThresholds[levelThresholds.Length - 1];
            return levelThresholds[Level];
        }

        /// <summary>
        /// At level 2 with {0,100,250} and 175 XP, InverseLerp between 100 and 250 gives 0.5.
        /// </summary>
        public float GetProgress()
        {
            if (Level >= levelThresholds.Length) return 1f;
            var currentThreshold = levelThresholds[Level - 1];
            var nextThreshold = levelThresholds[Level];
            return Mathf.InverseLerp(currentThreshold, nextThreshold, TotalXP);
        }
    }
}
