/*
 * Keeps one class's experience and bought talent ids, and derives level, spendable points and
 * next-level progress from them through Progression on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Warrior.Core
{
    /// <summary>
    /// One class's standing: its experience and the talents bought with it.
    /// </summary>
    public sealed class ClassProgress
    {
        internal readonly HashSet<string> Talents = new(StringComparer.Ordinal);
        public int Experience { get; internal set; }
        public IReadOnlyCollection<string> Purchased => Talents.ToArray();
        public int Level => Progression.LevelFor(Experience);
        /// <summary>
        /// One point per level past the first: level 4 with two talents bought leaves 4 - 1 - 2 =
        /// 1.
        /// </summary>
        public int AvailablePoints => Level - 1 - Talents.Count;
        public int ExperienceIntoLevel => Experience - Progression.Threshold(Level);
        public int ExperienceForNextLevel
            => Level == Progression.MaxLevel ? 0 : Progression.CostForLevel(Level);
    }
}
