using System;
using System.Collections.Generic;
using System.Linq;

namespace Warrior.Core
{
    /// A class spell: its cost, cooldown, damage, kind and the description
    /// shown for it.
    public sealed class ClassSpell
    {
        public string Id { get; }
        public string Name { get; }
        public string Staff { get; }
        public string Description { get; }
        public float Eitr { get; }
        public float Cooldown { get; }
        public float Damage { get; }
        public int Count { get; }
        public SpellKind Kind { get; }
        public string ClassId { get; }
        public float HealthFraction { get; }
        public float Stamina { get; }

        /// <summary>
        /// The one list of damage-dealing kinds. It drives both Damages and the scaling note added
        /// to the description.
        /// </summary>
        public static bool DamagingKind(SpellKind kind)
        {
            return kind == SpellKind.Bolt
                || kind == SpellKind.Volley || kind == SpellKind.Nova
                || kind == SpellKind.Chain || kind == SpellKind.Pierce
                || kind == SpellKind.Whirl || kind == SpellKind.Behead
                || kind == SpellKind.Siphon || kind == SpellKind.Sunder;
        }

        public bool Damages { get { return DamagingKind(Kind); } }

        /// The spell that does not cast: it recalls or dismisses the
        /// companions summoned by a staff rite.
        public bool SummonCommand { get { return Kind == SpellKind.Unsummon || Kind == SpellKind.RecallSummons; } }

        public ClassSpell(
            string id,
            string name,
            string staff,
            string effect,
            float eitr,
            float cooldown,
            float damage,
            int count,
            SpellKind kind,
            string classId = "mage",
            float healthFraction = 0,
            float stamina = 0)
        {
            Id = id;
            Name = name;
            Staff = staff;
            Eitr = eitr;
            Cooldown = cooldown;
            Damage = damage;
            Count = count;
            Kind = kind;
            ClassId = classId;
            HealthFraction = healthFraction;
            Stamina = stamina;
            // A stamina cost above zero replaces Eitr in the text. Cooldown prints in the default
            // float format.
            Description = "Staff-free. " + effect +
                " Costs " + (stamina > 0 ? stamina + " stamina" : Eitr + " Eitr") +
                (healthFraction > 0 ? " and " + (healthFraction * 100).ToString("0") + "% health, never lethal" : "") +
                "; " + Cooldown + "s cooldown.";
            if (DamagingKind(kind))
                Description = Description + (classId == "mage" ? " Scales with level and Elemental Magic." : " Scales with level.");
        }
    }

    /// The cooldown half of staff-free spellcraft, pure state keyed by
    /// spell id: each spell's own clock and one shared cast lock.
    public sealed class SpellCombat
    {
        /// <summary>
        /// Absolute ready times per spell id, on the same clock as `now`. A missing id counts as 0,
        /// meaning ready.
        /// </summary>
        private readonly Dictionary<string, float> _ready = new Dictionary<string, float>();
        private float _castReady;

        public bool Learned(Progression s, string id)
        {
            // An unknown id returns false here before any spell data is read.
            var spell = ClassMagic.Find(id);
            // A spell answers only while its class is chosen.
            if (spell == null || spell.ClassId != s.ClassId) return false;
            // The summon command is taught by either companion rite.
            if (spell.SummonCommand) return s.Has("w_guardian") || s.Has("w_archer");
            return s.Has(id);
        }

        /// Seconds until the spell casts again, zero when it is ready.
        /// The spell's own clock and the one shared cast lock both answer.
        public float Remaining(string id, float now)
        {
            _ready.TryGetValue(id, out var ready);
            // A cast waits on whichever is later, the spell's own clock or the shared lock.
            return Math.Max(0f, Math.Max(_castReady, ready) - now);
        }

        public bool CanCast(Progression s, string id, float now, float eitr)
            => Learned(s, id) && Remaining(id, now) <= 0 && eitr >= ClassMagic.Find(id).Eitr;

        /// Start the cooldown and the global lock at `now`; an optional
        /// override replaces the spell's own cooldown. False when the spell
        /// is unlearned, cooling, locked out, or starved — nothing is
        /// changed then.
        public bool Begin(Progression s, string id, float now, float eitr, float cooldown = 0)
        {
            // CanCast runs first, so Find returns a spell on the next line.
            if (!CanCast(s, id, now, eitr)) return false;
            var spell = ClassMagic.Find(id);
            // An override of 0 or less falls back to the spell's own cooldown.
            _ready[id] = now + (cooldown > 0 ? cooldown : spell.Cooldown);
            // The lock is reset from `now` even when an earlier lock was longer, although CanCast
            // has already made sure that lock has passed.
            _castReady = now + ClassMagic.CastLock(spell);
            return true;
        }

        /// Shorten a spell's clock by whole seconds, never below `now`.
        public void Shorten(string id, float now, float seconds)
        {
            // Spells never cast have no clock to shorten, and a value of zero or below is ignored.
            if (seconds <= 0 || !_ready.TryGetValue(id, out var ready)) return;
            // Clamping to `now` keeps the clock from moving into the past. For example, ready at
            // 20, now at 15 and 8 seconds gives 15.
            _ready[id] = Math.Max(now, ready - seconds);
        }
    }
}
