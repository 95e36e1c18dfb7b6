/*
 * Harmony patches on Valheim's combat, stamina, eitr, regen, stagger, stealth, movement, armour
 * and equip methods change their values according to the player's class progress. Each patch first
 * looks up a state for the character, either by class id through ActiveState or through
 * MartialState, and leaves the game's value alone when none comes back. Several patches hook the
 * same method, such as three stagger prefixes and two run, jump and regen postfixes, so their
 * multipliers compound on one value. The two Character.Damage prefixes rewrite the HitData before
 * the game applies it. They also record per-target state on the plugin Instance: mage dictionaries
 * keyed by ZDOID, and the _martial tracker keyed by the ZDOID string.
 */
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using Valheim.SettingsGui;
using Warrior.Core;

namespace Warrior.Mod;

public sealed partial class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Groups a keyboard shortcut config entry with its button, registered and label strings; the
    /// strings start empty and Entry must be assigned before use.
    /// </summary>
    private sealed class Keybind
    {
        public ConfigEntry<KeyboardShortcut> Entry = null!;
        public string Button = "";
        public string Registered = "";
        public string Label = "";
    }

    [HarmonyPatch(typeof(KeyboardMouseSettings), nameof(KeyboardMouseSettings.Initialize))]
    private static class KeybindRowsPatch
    {
        /// <summary>
        /// Runs after the settings menu initialises; exceptions are caught and logged so a failure
        /// while adding rows never escapes into the game's own settings setup.
        /// </summary>
        private static void Postfix(KeyboardMouseSettings __instance)
        {
            try { Instance?.AddKeybindRows(__instance); }
            catch (System.Exception e) { Instance?.Logger.LogError("Oathbound keybind rows could not be added: " + e); }
        }
    }

    /// <summary>
    /// Describes a fire area: its centre, radius, two time values and damage.
    /// </summary>
    private sealed class FirePatch
    {
        internal Vector3 Point; internal float Radius, Until, NextTick;
        internal float Damage;
    }

    [HarmonyPatch(typeof(Character), nameof(Character.Damage))]
    private static class MageSpellHitPatch
    {
        /// <summary>
        /// Runs before damage is applied, so every Modify here changes what the target actually
        /// takes; only elemental magic hits by a player with a mage state get past the guards.
        /// </summary>
        private static void Prefix(Character __instance, HitData hit)
        {
            var m = Instance;
            if (m == null || hit?.GetAttacker() is not Player player || hit.m_skill != Skills.SkillType.ElementalMagic) return;
            var p = ActiveState(player, "mage");
            // Skips hits with no damage, targets already dead and anything EnemyHit rejects, so
            // allies and corpses gain no stacks.
            if (p == null || hit.GetTotalDamage() <= 0 || __instance.GetHealth() <= 0 || !EnemyHit(player, __instance)) return;
            var tune = new MageTuning(p);
            var id = __instance.GetZDOID();
            float now = Time.unscaledTime;
            // A hit can carry several elements at once, and each matching bonus then applies
            // independently.
            bool fire = hit.m_damage.m_fire > 0, frost = hit.m_damage.m_frost > 0, lightning = hit.m_damage.m_lightning > 0;
            // Modify multiplies, so bonuses compound: a burn bonus of 0.2 with a near bonus of 0.1
            // gives 1.2 × 1.1 = 1.32 times damage.
            if (fire && tune.BurnBonus > 0 && m.Burning(__instance)) hit.m_damage.Modify(1 + tune.BurnBonus);
            if (frost && tune.ChillBonus > 0 && m._mageChill.ContainsKey(id)) hit.m_damage.Modify(1 + tune.ChillBonus);
            if (lightning && tune.ChargedBonus > 0 && m._mageCharged.ContainsKey(id)) hit.m_damage.Modify(1 + tune.ChargedBonus);
            if (lightning && tune.NearBonus > 0 && Vector3.Distance(player.transform.position, __instance.transform.position) <= 8) hit.m_damage.Modify(1 + tune.NearBonus);
            // A shatter multiplies by 1.6, then removes the frozen record and the freeze effect,
            // so one freeze can be shattered by only one hit.
            if (tune.Shatters && m._mageFrozen.ContainsKey(id)) { hit.m_damage.Modify(1.6f); m._mageFrozen.Remove(id); __instance.GetSEMan().RemoveStatusEffect(MageFreeze.Hash, true); }
            if (fire && tune.Burns) m.BeginBurn(__instance, tune);
            if (frost && tune.Chills)
            {
                m.SlowEnemy(__instance);
                // Counts chill stacks, restarting at 1 once the stored expiry has passed. Frost
                // hits at 0s, 2s and 5s give counts 1 (expires 6), 2 (expires 8) and 3 (expires 9,
                // since 3 or more stacks use a 4s window).
                int chilled = m._mageChill.TryGetValue(id, out var state) && now <= state.Item2 ? state.Item1 + 1 : 1;
                m._mageChill[id] = (chilled, now + (chilled >= 3 ? 4f : 6f));
                // Freezing at three stacks resets the count to 0 with a 4s window, so the next
                // frost hit inside it starts again at 1.
                if (tune.Freezes && chilled >= 3) { m.FreezeEnemy(__instance); m._mageChill[id] = (0, now + 4); }
            }
            // Stores the expiry time 4s ahead; the ChargedBonus check above reads this dictionary
            // on later lightning hits.
            if (lightning && tune.Charges) m._mageCharged[id] = now + 4f;
            // _mageArcing is set while the arc hit is dealt, so any re-entry into this prefix
            // during it cannot chain another arc; the finally clears it even if DealBonusHit
            // throws.
            if (lightning && tune.Arcs && !m._mageArcing)
            {
                // Picks the closest other living enemy within 6 units of the struck target that
                // has a clear path, ordering by squared distance.
                var nearest = Character.GetAllCharacters()
                    .Where(c => c != null && c != __instance && c.GetHealth() > 0 && EnemyHit(player, c)
                        && Vector3.Distance(__instance.GetCenterPoint(), c.GetCenterPoint()) <= 6f
                        && ClearPath(__instance.GetCenterPoint(), c))
                    .OrderBy(c => (c.GetCenterPoint() - __instance.GetCenterPoint()).sqrMagnitude)
                    .FirstOrDefault();
                // The arc deals half of the hit's total, taken after all the multipliers above
                // have been applied.
                if (nearest != null) { m._mageArcing = true; try { m.DealBonusHit(player, nearest, hit.GetTotalDamage() * 0.5f, false, false, false, true, false); } finally { m._mageArcing = false; } }
            }
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.RPC_Damage))]
    private static class MageFrailPatch
    {
        /// <summary>
        /// Applies only to damage arriving at the local player from an enemy, and only when the
        /// mage state has the m_st_frail node.
        /// </summary>
        private static void Prefix(Character __instance, HitData hit)
        {
            if (hit == null || __instance != Player.m_localPlayer) return;
            var p = ActiveState(__instance, "mage");
            if (p != null && p.Has("m_st_frail") && EnemyHit(__instance, hit.GetAttacker()))
                hit.ApplyModifier(new MageTuning(p).FrailPenalty);
        }
    }
    [HarmonyPatch(typeof(Player), nameof(Player.GetTotalFoodValue))]
    private static class MageEitrPatch
    {
        /// <summary>
        /// The bonus is added to the food eitr total; a mage state takes precedence over a warlock
        /// state through ??.
        /// </summary>
        private static void Postfix(Player __instance, ref float eitr)
        {
            var p = ActiveState(__instance, "mage") ?? ActiveState(__instance, "warlock");
            if (p != null) eitr += ClassMagic.Eitr(p);
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyEitrRegen))]
    private static class MageRegenPatch
    {
        private static void Postfix(Character ___m_character, ref float eitrMultiplier)
        {
            var p = ActiveState(___m_character, "mage") ?? ActiveState(___m_character, "warlock");
            if (p != null) eitrMultiplier *= ClassMagic.Regen(p);
        }
    }
    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyAttackStaminaUsage))]
    private static class MageMeleePatch
    {
        /// <summary>
        /// Only melee weapons with a positive cost are discounted; a tree value of 0.2 leaves 80%
        /// of the stamina cost.
        /// </summary>
        private static void Postfix(Character ___m_character, ref float staminaUse)
        {
            var p = ActiveState(___m_character, "mage"); var weapon = (___m_character as Humanoid)?.GetCurrentWeapon();
            if (p != null && weapon != null && IsMelee(weapon.m_shared.m_skillType) && staminaUse > 0)
                staminaUse *= 1 - MageTree.Value(p, Bonus.AttackCost);
        }
    }
    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyRunStaminaDrain))]
    private static class MageRunPatch
    {
        private static void Postfix(Character ___m_character, ref float drain)
        {
            // Run drain is reduced only while it is positive, so a zero or negative drain stays as
            // it is.
            var p = ActiveState(___m_character, "mage"); if (p != null && drain > 0) drain *= 1 - MageTree.Value(p, Bonus.Run);
        }
    }
    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyJumpStaminaUsage))]
    private static class MageJumpPatch
    {
        private static void Postfix(Character ___m_character, ref float staminaUse)
        {
            var p = ActiveState(___m_character, "mage"); if (p != null && staminaUse > 0) staminaUse *= 1 - MageTree.Value(p, Bonus.Jump);
        }
    }
    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyStaminaRegen))]
    private static class MageStaminaPatch
    {
        private static void Postfix(Character ___m_character, ref float staminaMultiplier)
        {
            // Regen bonuses raise the multiplier: a value of 0.25 makes it 1.25 times.
            var p = ActiveState(___m_character, "mage"); if (p != null) staminaMultiplier *= 1 + MageTree.Value(p, Bonus.Regen);
        }
    }
    [HarmonyPatch(typeof(Character), nameof(Character.AddStaggerDamage))]
    private static class MageStaggerPatch
    {
        private static void Prefix(Character __instance, ref float damage)
        {
            // Runs before stagger accumulates; a value of 1 would cancel all incoming stagger for
            // a mage.
            var p = ActiveState(__instance, "mage"); if (p != null && damage > 0) damage *= 1 - MageTree.Value(p, Bonus.Stagger);
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyHealthRegen))]
    private static class HunterHealthPatch
    {
        private static void Postfix(Character ___m_character, ref float regenMultiplier)
        {
            var p = ActiveState(___m_character, "hunter");
            // Scales health regen for the hunter class by its tree's health bonus.
            if (p != null) regenMultiplier *= 1 + HunterTree.Value(p, Bonus.Health);
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.AddStaggerDamage))]
    private static class HunterStaggerPatch
    {
        /// <summary>
        /// Same stagger reduction as the mage prefix, using the hunter tree instead.
        /// </summary>
        private static void Prefix(Character __instance, ref float damage)
        {
            var p = ActiveState(__instance, "hunter");
            if (p != null && damage > 0)
                damage *= 1 - HunterTree.Value(p, Bonus.Stagger);
        }
    }
    [HarmonyPatch(typeof(Humanoid), "EquipItem")]
    private static class ClassEquipPatch
    {
        /// <summary>
        /// Returning false skips the game's EquipItem and reports failure through __result.
        /// Equipping goes ahead for other characters, null items, equipment being loaded, a
        /// recorded load error, or an item AllowedItem accepts. EnsurePlayer runs before
        /// AllowedItem is asked.
        /// </summary>
        private static bool Prefix(Humanoid __instance, ItemDrop.ItemData item, ref bool __result)
        {
            if (__instance != Player.m_localPlayer || item == null || Instance == null) return true;
            if (LoadingEquipment.Contains((Player)__instance)) return true;
            Instance.EnsurePlayer((Player)__instance);
            if (Instance._loadError != null || Instance.AllowedItem(item)) return true;
            __result = false;
            Instance.Notify(Instance.Refusal(item));
            return false;
        }

        /// <summary>
        /// Only after an equip that succeeded and left the item equipped are the equipped classes
        /// rediscovered.
        /// </summary>
        private static void Postfix(Humanoid __instance, ItemDrop.ItemData item, bool __result)
        {
            if (__result && __instance == Player.m_localPlayer && item != null && item.m_equipped)
                Instance?.DiscoverEquippedClasses((Player)__instance);
        }
    }
    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyAttack))]
    private static class MartialAttackPatch
    {
        /// <summary>
        /// Ignores ranged, non-melee and zero-damage attacks. Rogue, berserker, highlander and
        /// breaker get a damage multiplier, and the last three also get a stagger bonus.
        /// </summary>
        private static void Postfix(Character ___m_character, Skills.SkillType skill, ref HitData hitData)
        {
            var p = MartialState(___m_character);
            if (p == null || hitData.m_ranged || !IsMelee(skill) || hitData.GetTotalDamage() <= 0) return;
            if (p.ClassId == "rogue" || p.ClassId == "berserker" || p.ClassId == "highlander" || p.ClassId == "breaker")
            {
                hitData.ApplyModifier(1 + MartialTrees.Value(p, Bonus.Damage));
                if (p.ClassId == "berserker" || p.ClassId == "highlander" || p.ClassId == "breaker")
                    hitData.m_staggerMultiplier *= 1 + MartialTrees.Value(p, Bonus.FistStagger);
            }
            // The fist branch does not check the class id, so any martial state fighting with
            // fists gets it. The flat blunt is added before MonkFistPower multiplies, so the
            // multiplier also scales the added blunt.
            if (skill == Skills.SkillType.Unarmed && Fists(___m_character))
            {
                hitData.m_damage.m_blunt += MartialTrees.Value(p, Bonus.Fist);
                hitData.ApplyModifier(MartialCombat.MonkFistPower(p));
                hitData.m_staggerMultiplier *= 1 + MartialTrees.Value(p, Bonus.FistStagger);
            }
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.Damage))]
    private static class MartialHitPatch
    {
        /// <summary>
        /// Prefix on the game's damage entry. It runs only for melee, non-ranged, positive hits by
        /// a player with a martial state, on a living enemy that is not dodge-invincible.
        /// </summary>
        private static void Prefix(Character __instance, HitData hit)
        {
            var player = hit.GetAttacker() as Player;
            var p = player == null ? null : MartialState(player);
            if (p == null || hit.m_ranged || !IsMelee(hit.m_skill) || hit.GetTotalDamage() <= 0 || __instance.GetHealth() <= 0 || __instance.IsDodgeInvincible() || !EnemyHit(player, __instance))
                return;
            // Monks gain strike effects only from unarmed hits with fists.
            if (p.ClassId == "monk" && (hit.m_skill != Skills.SkillType.Unarmed || !Fists(player))) return;
            // An ambush is a target with AI that is not yet alerted.
            bool ambushed = __instance.GetBaseAI() != null && !__instance.GetBaseAI().IsAlerted();
            var enemyForward = __instance.transform.forward;
            var attackerDir = (player.transform.position - __instance.transform.position).normalized;
            // Dot < -0.5 means the attacker lies more than 120° from the enemy's facing, which is
            // within 60° of directly behind.
            bool behind = Vector3.Dot(enemyForward, attackerDir) < -0.5f;
            var m = Instance;
            // Aerial counts only for rogues, and only when off the ground and not swimming; each
            // class checks for its own bleed tag.
            bool aerial = p.ClassId == "rogue" && !player.IsOnGround() && !player.IsSwimming();
            bool bleeding = p.ClassId == "rogue" ? m.Bleeding(__instance, "q_vein")
                : (p.ClassId == "berserker" && m.Bleeding(__instance, "b_rend"));
            // Reach is the highlander's distance to the target; other classes pass 0.
            float reach = p.ClassId == "highlander" ? Vector3.Distance(player.transform.position, __instance.transform.position) : 0f;
            string who = __instance.GetZDOID().ToString();
            // The execute line is read before Strike runs and is later handed to
            // HighlanderHarvest.
            float executeLine = m._martial.ExecuteLine(p, Time.unscaledTime, who);
            var s = m._martial.Strike(p, Time.unscaledTime, who, ambushed, behind, aerial, __instance.GetHealthPercentage(),
                bleeding, player.GetHealthPercentage(), __instance.IsStaggering(), reach);
            hit.ApplyModifier(s.Multiplier);
            hit.m_pushForce += s.Push;
            hit.m_staggerMultiplier *= s.Stagger;
            if (s.Unblockable) hit.m_blockable = false;
            // A wave pulses with radius 3 around the target, using the strike's push.
            if (s.Wave) m.ShieldPulse(player, 3f, s.Push, false, __instance.GetCenterPoint(), __instance);
            if (s.Third)
            {
                // A third strike doubles stagger again for monks on top of s.Stagger.
                if (p.ClassId == "monk") hit.m_staggerMultiplier *= 2f;
                m.CriticalNotice();
            }
            if (s.Stamina > 0) player.AddStamina(s.Stamina);
            if (s.Bleed)
            {
                // Berserkers apply b_rend with berserker tuning; every other class applies q_vein
                // with rogue tuning, in both cases seeded from the already multiplied total.
                if (p.ClassId == "berserker")
                {
                    var bers = MartialCombat.BersTune(p);
                    m.BeginBleed(__instance, hit.GetTotalDamage(), "b_rend", bers.RendCap, bers.RendTicks);
                }
                else { var rt = MartialCombat.RogueTune(p); m.BeginBleed(__instance, hit.GetTotalDamage(), "q_vein", rt.VeinCap, rt.VeinTicks); }
            }
            if (s.Mortal) m.Notify("Mortal wound.");
            if (s.Heal > 0) player.Heal(s.Heal, false);
            if (s.Execute)
            {
                float dealt = hit.GetTotalDamage(); bool boss = __instance.IsBoss();
                const float Finish = 1f;
                float after = __instance.GetHealth() - dealt;
                if (s.Finish && !boss && after > 0 && after < __instance.GetMaxHealth() * MartialCombat.HighTune(p).FinishLine)
                {
                    hit.m_damage.m_slash += after + Finish;
                    dealt = hit.GetTotalDamage();
                }
                m.CriticalNotice();
                // Receives the topped-up total when a finish happened.
                m.HighlanderHarvest(player, __instance, dealt, s.FearPulse, s.Harvest, executeLine);
            }
            if (s.Quake)
            {
                var quakeReach = m._martial.QuakeReach(p);
                var spread = m._martial.SpreadFractures(p);
                // Iterates over an array snapshot, adding fractures to other living enemies within
                // quake reach of the target, never to the target itself.
                foreach (var c in Character.GetAllCharacters().ToArray())
                    if (c != __instance && c.GetHealth() > 0 && EnemyHit(player, c) && Vector3.Distance(c.GetCenterPoint(), __instance.GetCenterPoint()) <= quakeReach)
                        m._martial.AddFractures(p, c.GetZDOID().ToString(), spread, Time.unscaledTime);
            }
            // Any push adds fractures to the struck target when PushFractures gives a positive
            // gain.
            if (s.Push > 0)
            {
                var gain = m._martial.PushFractures(p);
                if (gain > 0) m._martial.AddFractures(p, who, gain, Time.unscaledTime);
            }
            if (s.Shattered) m.CriticalNotice();
            if (s.Sweep)
            {
                // Berserker and breaker sweep 1 target within 3 units for min(10, 30% of the hit),
                // so a 50 hit sweeps 10. Other classes use monk tuning, with 35% of the hit and
                // its cap and target count.
                var t = MartialCombat.MonkTune(p);
                bool heavy = p.ClassId == "berserker" || p.ClassId == "breaker";
                float sweepReach = heavy ? 3f : t.SweepReach;
                float amount = heavy ? Mathf.Min(10f, hit.GetTotalDamage() * 0.3f) : Mathf.Min(t.SweepCap, hit.GetTotalDamage() * 0.35f);
                int cleave = heavy ? 1 : t.SweepTargets;
                // Takes the closest targets first, by squared transform distance, and needs a
                // clear path from the struck target.
                foreach (var c in Character.GetAllCharacters().Where(c => c != __instance && c.GetHealth() > 0 && EnemyHit(player, c) && Vector3.Distance(c.GetCenterPoint(), __instance.GetCenterPoint()) <= sweepReach && ClearPath(__instance.GetCenterPoint(), c)).OrderBy(c => (c.transform.position - __instance.transform.position).sqrMagnitude).Take(cleave).ToArray())
                m.DealBonusHit(player, c, amount, false, false, false, false, false);
            }
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyStealth))]
    private static class RogueStealthPatch
    {
        private static void Postfix(Character ___m_character, ref float stealth)
        {
            var p = ActiveState(___m_character, "rogue");
            // Combines the tree's stealth reduction with the time-dependent factor from _martial
            // by multiplication.
            if (p != null) stealth *= (1 - MartialTrees.Value(p, Bonus.Stealth)) * Instance._martial.StealthFactor(p, Time.unscaledTime);
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyNoise))]
    private static class RogueNoisePatch
    {
        private static void Postfix(Character ___m_character, ref float noise)
        {
            var p = ActiveState(___m_character, "rogue");
            if (p != null) noise *= (1 - MartialTrees.Value(p, Bonus.Noise)) * Instance._martial.NoiseFactor(p, Time.unscaledTime);
        }
    }
    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifySneakStaminaUsage))]
    private static class MartialSneakPatch
    {
        private static void Postfix(Character ___m_character, ref float staminaUse)
        { staminaUse *= 1 - MartialBonus(___m_character, Bonus.Sneak); }
    }
    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyDodgeStaminaUsage))]
    private static class MartialDodgePatch
    {
        private static void Postfix(Character ___m_character, ref float staminaUse)
        {
            staminaUse *= 1 - MartialBonus(___m_character, Bonus.Dodge);
            var p = ActiveState(___m_character, "rogue");
            // Below 30% health, q_hard_corner makes dodging free, overriding the discount just
            // applied.
            if (p != null && p.Has("q_hard_corner") && ___m_character.GetHealthPercentage() < 0.3f) staminaUse = 0;
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.GetEquipmentMovementModifier))]
    private static class MartialBurdenPatch
    {
        private static void Postfix(Character __instance, ref float __result)
        {
            // Only negative modifiers (slowdowns) are reduced; f is capped at 1, so the result
            // never turns positive. For example, -0.1 with f 0.4 becomes -0.06.
            if (__result >= 0) return;
            float f = MartialBonus(__instance, Bonus.Burden);
            if (f <= 0) return;
            __result *= 1 - Mathf.Min(1, f);
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyRunStaminaDrain))]
    private static class MartialRunPatch
    {
        /// <summary>
        /// These one-line postfixes compound with the mage and hunter patches on the same methods.
        /// </summary>
        private static void Postfix(Character ___m_character, ref float drain) { drain *= 1 - MartialBonus(___m_character, Bonus.Run); }
    }
    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyJumpStaminaUsage))]
    private static class MartialJumpPatch
    {
        private static void Postfix(Character ___m_character, ref float staminaUse) { staminaUse *= 1 - MartialBonus(___m_character, Bonus.Jump); }
    }
    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyStaminaRegen))]
    private static class MartialRegenPatch
    {
        private static void Postfix(Character ___m_character, ref float staminaMultiplier) { staminaMultiplier *= 1 + MartialBonus(___m_character, Bonus.Regen); }
    }
    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyHealthRegen))]
    private static class MartialHealthPatch
    {
        private static void Postfix(Character ___m_character, ref float regenMultiplier) { regenMultiplier *= 1 + MartialBonus(___m_character, Bonus.Health); }
    }
    [HarmonyPatch(typeof(Player), nameof(Player.GetBodyArmor))]
    private static class MartialArmourPatch
    {
        private static void Postfix(Player __instance, ref float __result)
        {
            var p = MartialState(__instance);
            // The flat MartialBonus armour is added before the state check. Scar armour depends on
            // the health fraction, and highlanders add resolve armour.
            __result += MartialBonus(__instance, Bonus.Armour);
            if (p == null) return;
            var m = Instance; double now = Time.unscaledTime;
            __result += MartialCombat.ScarArmour(p, __instance.GetHealthPercentage());
            if (p.ClassId == "highlander") __result += m._martial.ResolveArmour(p, now);
        }
    }
    [HarmonyPatch(typeof(Character), nameof(Character.AddStaggerDamage))]
    private static class MartialStaggerPatch
    {
        private static void Prefix(Character __instance, ref float damage)
        {
            // A monk's unmovable window sets stagger to zero. Highlanders then scale by resolve,
            // and breakers by anvil stagger, with unmoved zeroing stagger except from bosses.
            damage *= 1 - MartialBonus(__instance, Bonus.Stagger);
            if (ActiveState(__instance, "monk") is { } mk && Instance._martial.Unmovable(mk, Time.unscaledTime))
                damage = 0;
            var p = MartialState(__instance);
            if (p == null) return;
            var m = Instance;
            if (p.ClassId == "highlander") damage *= 1 - m._martial.ResolveStagger(p, Time.unscaledTime);
            else if (p.ClassId == "breaker")
            {
                damage *= 1 - m._martial.AnvilStagger(p);
                if (m._martial.Unmoved(p) && !__instance.IsBoss()) damage = 0;
            }
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyAttackStaminaUsage))]
    private static class MonkAttackCostPatch
    {
        private static void Postfix(Character ___m_character, ref float staminaUse)
        {
            // The discount applies only to fists, paired axes, greatswords or two-handed axes.
            if (!Fists(___m_character) && !WieldsPairedAxes(___m_character) && !WieldsGreatsword(___m_character) && !WieldsTwoHandedAxe(___m_character)) return;
            staminaUse *= 1 - MartialBonus(___m_character, Bonus.AttackCost);
            var p = MartialState(___m_character);
            if (p == null) return;
            var m = Instance; double now = Time.unscaledTime;
            // Highlanders get the room discount when no enemy is within 1.5 units; breakers get a
            // discount based on NearEnemies.
            if (p.ClassId == "highlander" && ___m_character is Player hlp) staminaUse *= 1 - m._martial.RoomDiscount(p, m.EnemiesNear(hlp, 1.5f) == 0);
            else if (p.ClassId == "breaker") staminaUse *= 1 - m._martial.CrowdDiscount(p, m.NearEnemies);
            // && binds tighter than ||, so this is (fists and focused) or tireless; tireless makes
            // any of the four weapon kinds free.
            if (Fists(___m_character) && m._martial.Focused(p, now) || m._martial.Tireless(p, now)) staminaUse = 0;
        }
    }
    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyBlockStaminaUsage))]
    private static class MonkBlockCostPatch
    {
        private static void Postfix(Character ___m_character, ref float staminaUse)
        { if (Fists(___m_character)) staminaUse *= 1 - MartialBonus(___m_character, Bonus.Block); }
    }
    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyFallDamage))]
    private static class RogueFallPatch
    {
        private static void Postfix(Character ___m_character, ref float damage)
        {
            var p = ActiveState(___m_character, "rogue");
            if (p == null) return;
            // Fall returns the part of the damage absorbed; only a positive amount is subtracted,
            // and it also restores the rogue's FallStamina.
            float absorbed = Instance._martial.Fall(p, Time.unscaledTime, damage);
            if (absorbed <= 0) return;
            damage -= absorbed;
            float relief = MartialCombat.RogueTune(p).FallStamina;
            if (relief > 0) ((Player)___m_character).AddStamina(relief);
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.RPC_Damage))]
    private static class BreakerResistPatch
    {
        private static void Prefix(Character __instance, HitData hit)
        {
            var m = Instance;
            // Skipped while the plugin component is disabled; it cuts only damage arriving at the
            // local player.
            if (m == null || !m.enabled || __instance != Player.m_localPlayer || hit == null) return;
            var p = MartialState(__instance);
            if (p == null || p.ClassId != "breaker") return;
            float cut = m._martial.AnvilResistance(p);
            // A cut of 0.25 scales incoming damage by 0.75.
            if (cut > 0) hit.ApplyModifier(1 - cut);
        }
    }
}
