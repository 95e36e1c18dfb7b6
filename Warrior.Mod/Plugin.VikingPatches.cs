/*
 * Hooks game methods through Harmony so the mod's siege, warrior and blood-magic systems can act
 * on them. Siege patches read the outpost near the local player to set commander names, music and
 * weather. Combat patches send blocks, melee strikes, damage taken, falls and stamina costs
 * through the shared _vikings tracker, using Time.unscaledTime as the clock. Patches share plugin
 * fields: the attack-cost postfix stores _lastAttackCost for the strike prefix, and _weakened
 * entries written on a strike are used up by that enemy's next damaging hit. Blood magic registers
 * per-character RPCs on Awake and keeps curse data in the ZDO, which the attack postfix then
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;
using UnityEngine.UI;
using Warrior.Core;

namespace Warrior.Mod;

public sealed partial class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Runs before the enemy HUDs are refreshed, so a siege commander shows its band name. A
    /// character qualifies only when its ZDO has a set siege anchor, sits in the commander slot and
    /// yields a raider state. The name gets CommanderLevel - 1 stars: level 3 gives the band name,
    /// a space and two stars.
    /// </summary>
    [HarmonyPatch(typeof(EnemyHud), nameof(EnemyHud.UpdateHuds))]
    private static class CommanderName
    {
        private static void Prefix()
        {
            foreach (var character in Character.GetAllCharacters())
            {
                var zdo = character.GetComponent<ZNetView>()?.GetZDO();
                if (zdo != null && !zdo.GetZDOID(SiegeAnchor).IsNone() && zdo.GetInt(SiegeSlot) == SiegeState.CommanderSlot
                    && RaiderState(zdo) is { } state)
                    character.m_name = state.Band.CommanderName + " " + new string('★', state.CommanderLevel - 1);
            }
        }
    }

    [HarmonyPatch(typeof(RandEventSystem), nameof(RandEventSystem.GetMusicOverride))]
    private static class SiegeMusic
    {
        /// <summary>
        /// Applies only when no other music override was chosen, sieges are enabled and a local
        /// player exists. The siege must also be active, unpaused and past any resume delay (Resume
        /// &lt;= 0) before its roster's track is used.
        /// </summary>
        private static void Postfix(ref string __result)
        {
            if (Instance?.SiegesEnabled != true || Player.m_localPlayer == null
                || !string.IsNullOrEmpty(__result)) return;
            var outpost = SiegeOutpost.Near(Player.m_localPlayer.transform.position);
            if (outpost == null) return;
            var siege = outpost.State;
            if (siege.Active && !siege.Paused && siege.Resume <= 0f)
                __result = SiegeRoster.For(siege).Music;
        }
    }

    [HarmonyPatch(typeof(RandEventSystem), nameof(RandEventSystem.GetEnvOverride))]
    private static class SiegeEnvironment
    {
        /// <summary>
        /// An existing override always wins. Otherwise the siege sky name is passed to
        /// BloodMoonEnvironment, and a non-empty blood-moon answer replaces it, so a blood moon
        /// outranks the siege weather.
        /// </summary>
        private static void Postfix(ref string __result)
        {
            if (!string.IsNullOrEmpty(__result)) return;
            var biome = SiegeSky();
            var blood = Instance?.BloodMoonEnvironment(biome) ?? "";
            __result = blood.Length > 0 ? blood : biome;
        }

        /// <summary>
        /// Returns an environment name for an active, unpaused, resumed siege near the local
        /// player, or an empty string, which means no override.
        /// </summary>
        private static string SiegeSky()
        {
            if (Instance?.SiegesEnabled != true || Player.m_localPlayer == null) return "";
            var outpost = SiegeOutpost.Near(Player.m_localPlayer.transform.position);
            if (outpost == null) return "";
            var siege = outpost.State;
            if (!siege.Active || siege.Paused || siege.Resume > 0f) return "";
            // The default choice follows the stage: stage 1 gives LightRain, any other stage below
            // 4 gives Rain, and stage 4 or more gives ThunderStorm. The tier checks below then
            // replace it. For example, tier 2 always gives SwampRain, and tier 3 at stage 4 gives
            // SnowStorm.
            var wanted = siege.Stage == 1 ? "LightRain" : siege.Stage < 4 ? "Rain" : "ThunderStorm";
            if (siege.Tier == 2) wanted = "SwampRain";
            if (siege.Tier == 3) wanted = siege.Stage < 4 ? "Snow" : "SnowStorm";
            // Les biomes surnaturels imposent aussi leur climat d'origine, modulé par l'assaut.
            if (siege.Tier == 5) wanted = siege.Stage < 4 ? "Mistlands_rain" : "Mistlands_thunder";
            if (siege.Tier == 6) wanted = siege.Stage < 4 ? "Ashlands_ashrain" : "Ashlands_storm";
            if (siege.Tier == 7) wanted = siege.Stage < 4 ? "Twilight_Snow" : "Twilight_SnowStorm";
            // The name must match an environment registered in EnvMan. A name that is not found
            // gives "", so the game keeps its own weather.
            var environment = EnvMan.instance.m_environments.FirstOrDefault(e => e.m_name == wanted);
            return environment == null ? "" : environment.m_name;
        }
    }

    [HarmonyPatch(typeof(Projectile), nameof(Projectile.IsValidTarget))]
    private static class MageChainTargetPatch
    {
        /// <summary>
        /// Two separate jobs. First, a projectile listed in MageChainHits can't retarget any
        /// character whose ZDOID it has already hit. Second, the first valid character hit by a
        /// spear tracked in SpearsInFlight for the local state removes that entry, so the reward
        /// below fires only once per throw.
        /// </summary>
        private static void Postfix(Projectile __instance, IDestructible destr, ref bool __result)
        {
            if (__result && destr is Character character
                && MageChainHits.TryGetValue(__instance, out var already)
                && already.Contains(character.GetZDOID()))
                __result = false;
            if (!__result || destr is not Character || Instance == null
                || !SpearsInFlight.TryGetValue(__instance, out var owner) || owner != Instance._state) return;
            SpearsInFlight.Remove(__instance);
            if (!owner.Has("v_ret_return")) return;
            var plugin = Instance;
            var tuning = VikingCombat.ValkTuning(owner);
            // With the v_ret_return talent, the v_spear timer is shortened by 3 and half of the
            // tuned spear stamina cost is given back.
            plugin._spells.Shorten("v_spear", Time.unscaledTime, 3f);
            if (Player.m_localPlayer != null) Player.m_localPlayer.AddStamina(tuning.SpearStamina * 0.5f);
        }
    }

    [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.OnAttackTrigger))]
    private static class MageAnimationTriggerPatch
    {
        /// <summary>
        /// Returning false skips the original trigger. This happens only for the local player while
        /// a spell cast is running, so the weapon animation's hit event can't strike during the
        /// cast.
        /// </summary>
        private static bool Prefix(Humanoid __instance) => __instance != Player.m_localPlayer
            || Instance == null || Time.unscaledTime >= Instance._spellCastingUntil;
    }

    [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.BlockAttack))]
    private static class VikingBlockPatch
    {
        /// <summary>
        /// The prefix stores blockable damage before the block through Harmony's __state. The
        /// postfix subtracts what is left: 50 before and 10 after means 40 was blocked.
        /// </summary>
        private static void Prefix(HitData hit, out float __state) => __state = hit.GetTotalBlockableDamage();
        private static void Postfix(Humanoid __instance, HitData hit, Character attacker, bool __result, float __state)
        {
            var state = VikingState(__instance);
            var blockedDamage = __state - hit.GetTotalBlockableDamage();
            // Shield effects need a warrior state, a successful block that absorbed something, an
            // enemy attacker, stamina left and no stagger.
            if (state == null || !__result || blockedDamage <= 0f || !EnemyHit(__instance, attacker)
                || !__instance.HaveStamina() || __instance.IsStaggering()) return;
            var plugin = Instance!;
            var player = (Player)__instance;
            var now = Time.unscaledTime;
            plugin._vikings.Block(state, now);
            var tuning = VikingCombat.ShieldTuning(state);
            // Each shield effect is gated by Trigger on its own key with its own interval: 10 for
            // s_wall, a tuned value for s_rebuke, and 20 for s_rally. Several effects can fire on
            // the same block.
            if (plugin._vikings.Trigger(state, "s_wall", now, 10d))
            {
                player.AddStamina(tuning.WallStamina);
                plugin.ShieldPulse(player, tuning.WallRadius, tuning.WallPush, state.Has("s_wall_break"));
                plugin._vikings.ArmTireless(state, now);
            }
            if (plugin._vikings.Trigger(state, "s_rebuke", now, tuning.RebukeCooldown))
            {
                // The rebuke hits back with a share of the blocked damage, capped. With 40
                // blocked, fraction 0.5 and cap 15, the burst is min(15, 20) = 15.
                var burst = Mathf.Min(tuning.RebukeCap, blockedDamage * tuning.RebukeFraction);
                plugin.DealBonusHit(player, attacker, burst, false);
                // With s_reb_shatter, the enemy nearest the attacker, within 3 m and with a clear
                // path, also takes half the burst.
                if (state.Has("s_reb_shatter")
                    && Character.GetAllCharacters().Where(c => c != attacker && c.GetHealth() > 0f && EnemyHit(player, c)
                        && Vector3.Distance(c.GetCenterPoint(), attacker.GetCenterPoint()) <= 3f && ClearPath(attacker.GetCenterPoint(), c))
                        .OrderBy(c => (c.transform.position - attacker.transform.position).sqrMagnitude).FirstOrDefault() is { } splash)
                    plugin.DealBonusHit(player, splash, burst * 0.5f, false);
                // The 4 stamina and the deflect window come only when no deflect is already
                // running, so repeated rebukes can't stack them.
                if (!plugin._vikings.Deflecting(state, now))
                {
                    player.AddStamina(4f);
                    plugin._vikings.ArmDeflect(state, now);
                }
            }
            if (plugin._vikings.Trigger(state, "s_rally", now, 20d))
            {
                player.Heal(tuning.RallyHeal, false);
                if (tuning.RallyStamina > 0f) player.AddStamina(tuning.RallyStamina);
                // The talent is checked before Trigger, so the s_rally_hold interval is only used
                // when the talent is owned. The result is worked out once, so the player and every
                // ally share one decision.
                var grantResolve = state.Has("s_rally_hold") && plugin._vikings.Trigger(state, "s_rally_hold", now, 25d);
                if (grantResolve) plugin.GrantResolve(player);
                foreach (var ally in plugin.NearbyVikingAllies(player, tuning.RallyRange, tuning.RallyAllies))
                {
                    ally.Heal(tuning.RallyHeal, false);
                    if (tuning.RallyStamina > 0f) ally.AddStamina(tuning.RallyStamina);
                    if (grantResolve) plugin.GrantResolve(ally);
                }
            }
            // Cover wards go to the player and up to CoverAllies warrior allies within CoverRange.
            // The s_cov_mend flag is passed on to each ward.
            if (plugin._vikings.Trigger(state, "s_cover", now, tuning.CoverCooldown))
            {
                var mend = state.Has("s_cov_mend");
                plugin.GrantCoverWard(player, tuning.CoverWard, tuning.CoverDuration, mend);
                foreach (var ally in plugin.NearbyVikingAllies(player, tuning.CoverRange, tuning.CoverAllies))
                    plugin.GrantCoverWard(ally, tuning.CoverWard, tuning.CoverDuration, mend);
            }
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyAttack))]
    private static class VikingAttackBonusPatch
    {
        /// <summary>
        /// Only non-ranged melee hits that deal damage, and not unarmed ones, are boosted. A Damage
        /// bonus of 0.15 scales damage by 1.15, and the FistStagger bonus scales the stagger
        /// multiplier the same way.
        /// </summary>
        private static void Postfix(Character ___m_character, Skills.SkillType skill, ref HitData hitData)
        {
            if (IsMelee(skill) && skill != Skills.SkillType.Unarmed && !hitData.m_ranged && hitData.GetTotalDamage() > 0f)
            {
                hitData.ApplyModifier(1f + VikingBonus(___m_character, Bonus.Damage));
                hitData.m_staggerMultiplier *= 1f + VikingBonus(___m_character, Bonus.FistStagger);
            }
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.Damage))]
    private static class VikingStrikePatch
    {
        /// <summary>
        /// The first half handles hits from non-player attackers. The second half handles melee
        /// hits dealt by a warrior player.
        /// </summary>
        private static void Prefix(Character __instance, HitData hit)
        {
            var plugin = Instance;
            if (plugin == null) return;
            var attacker = hit.GetAttacker();
            if (attacker != null && !attacker.IsPlayer() && hit.GetTotalDamage() > 0f)
            {
                // Un affaiblissement est consommé au prochain coup de l'ennemi ; expiré, il reste sans effet.
                var id = attacker.GetZDOID();
                // A weaken entry is removed on the enemy's next damaging hit whether or not it has
                // expired. While still valid, it cuts that hit to 0.8, or 0.9 against a boss.
                if (plugin._weakened.TryGetValue(id, out var until))
                {
                    plugin._weakened.Remove(id);
                    if (Time.unscaledTime < until) hit.ApplyModifier(attacker.IsBoss() ? 0.9f : 0.8f);
                }
                // Un Guerrier composé absorbe l'impact : -20 % sur dégâts et poussée reçus.
                if (__instance is Player vikingTarget && VikingState(vikingTarget) != null
                    && plugin._vikings.Composed(plugin._state, Time.unscaledTime))
                { hit.ApplyModifier(0.8f); hit.m_pushForce *= 0.8f; }
                // Un Guerrier en garde réduit de 30 % les dégâts reçus.
                if (__instance is Player guardTarget && VikingState(guardTarget) != null
                    && plugin._vikings.Guarding(plugin._state, Time.unscaledTime))
                    hit.ApplyModifier(0.7f);
                // Any damaging hit from a non-player on a living player clears _respiteUntil.
                if (__instance is Player combatTarget && !combatTarget.IsDead()) plugin._respiteUntil = 0;
            }
            var player = attacker as Player;
            var state = player == null ? null : VikingState(player);
            // Strike effects need a warrior attacker, a non-ranged, non-unarmed melee hit that
            // deals damage, and a living, hostile victim that isn't dodge-invincible. The attacker
            // must not be teleporting or in a cutscene.
            if (state == null || hit.m_ranged || !IsMelee(hit.m_skill)
                || hit.m_skill == Skills.SkillType.Unarmed || hit.GetTotalDamage() <= 0f || __instance.IsDead()
                || __instance.IsDodgeInvincible() || !EnemyHit(player, __instance) || player.IsTeleporting()
                || player.InCutscene()) return;
            var airborne = !player.IsOnGround() && !player.IsSwimming();
            var victimStaggered = __instance.IsStaggering();
            // A victim counts as being executed when its health fraction is below 0.25.
            var execution = __instance.GetHealthPercentage() < 0.25f;
            // Behind means the direction from victim to player is more than 120 degrees away from
            // where the victim faces (dot product below -0.5).
            var behind = Vector3.Dot(__instance.transform.forward, (player.transform.position - __instance.transform.position).normalized) < -0.5f;
            // The is-true pattern treats a null or non-bool value as false.
            var secondary = SecondaryAttack.GetValue(player) is true;
            plugin._lastVictimStaggered = victimStaggered;
            // Strike receives the victim's ZDOID as a string, the skill as an int, the situation
            // flags, and whether the player is below 30 % health. It returns every modifier
            // applied below.
            var effect = plugin._vikings.Strike(state, Time.unscaledTime, __instance.GetZDOID().ToString(),
                (int)hit.m_skill, airborne, victimStaggered, execution, behind, secondary,
                player.GetHealthPercentage() < 0.3f);
            var multiplier = effect.Multiplier;
            var total = hit.GetTotalDamage();
            // A finisher adds 20 / total, capped at 0.4. A 100-damage hit gets +0.2, and a
            // 40-damage hit would get 0.5 but is capped at +0.4.
            if (effect.Finisher && total > 0f) multiplier += Mathf.Min(0.4f, 20f / total);
            hit.ApplyModifier(multiplier);
            hit.m_staggerMultiplier *= effect.Stagger;
            hit.m_pushForce += effect.Push;
            if (effect.Stamina > 0f) attacker.AddStamina(effect.Stamina);
            // With u_fin_read, hitting a staggered victim gives back 5 % of the last recorded
            // melee attack cost: 20 stamina spent returns 1.
            if (victimStaggered && plugin._lastAttackCost > 0f && state.Has("u_fin_read")) attacker.AddStamina(plugin._lastAttackCost * 0.05f);
            if (effect.Critical)
            {
                plugin.CriticalNotice();
            }

            // Damage totals read from here on already include the strike multiplier.
            if (effect.Wound) plugin.BeginBleed(__instance, hit.GetTotalDamage(), "u_reply_blood", 10f, 3);
            if (effect.Weaken)
            {
                // Expired entries are pruned before the victim is written, so the map holds only
                // enemies weakened within the last 5 seconds or not yet cashed in.
                foreach (var expired in plugin._weakened.Where(w => w.Value <= Time.unscaledTime).Select(w => w.Key).ToArray()) plugin._weakened.Remove(expired);
                plugin._weakened[__instance.GetZDOID()] = Time.unscaledTime + 5f;
            }
            if (effect.Slow) plugin.SlowEnemy(__instance);
            // Sky split sends half the hit to the single nearest other enemy within 3 m of the
            // victim with a clear path.
            if (effect.SkySplit && Character.GetAllCharacters()
                .Where(c => c != __instance && c.GetHealth() > 0f && EnemyHit(player, c)
                    && Vector3.Distance(c.GetCenterPoint(), __instance.GetCenterPoint()) <= 3f && ClearPath(__instance.GetCenterPoint(), c))
                .OrderBy(c => (c.transform.position - __instance.transform.position).sqrMagnitude)
                .FirstOrDefault() is {} split) plugin.DealBonusHit(player, split, hit.GetTotalDamage() * 0.5f, false, true);
            // Cleave hits up to CleaveTargets of the nearest enemies within CleaveReach. Each
            // takes 30 % of the hit, capped: 60 damage with cap 15 gives 15 each.
            if (effect.Cleave)
            {
                foreach (var splash in Character.GetAllCharacters()
                    .Where(c => c != __instance && c.GetHealth() > 0f && EnemyHit(player, c)
                        && Vector3.Distance(c.GetCenterPoint(), __instance.GetCenterPoint()) <= effect.CleaveReach
                        && ClearPath(__instance.GetCenterPoint(), c))
                    .OrderBy(c => (c.transform.position - __instance.transform.position).sqrMagnitude)
                    .Take(effect.CleaveTargets).ToArray()) plugin.DealBonusHit(player, splash, Mathf.Min(effect.CleaveCap, hit.GetTotalDamage() * 0.3f), false);
            }
        }
    }

    [HarmonyPatch(typeof(Player), nameof(Player.OnDamaged))]
    private static class VikingWoundedPatch
    {
        /// <summary>
        /// Runs after the player takes damage. Wounded decides, from the current health fraction
        /// and time, whether the last-stand response fires. It then heals and restores stamina by
        /// the tree's amounts, and the s_stand talents add a ward and a pulse.
        /// </summary>
        private static void Postfix(Player __instance, HitData hit)
        {
            var state = VikingState(__instance);
            if (state == null || __instance.IsDead() || hit.GetTotalDamage() <= 0f
                || !EnemyHit(__instance, hit.GetAttacker()) || !Instance!._vikings.Wounded(state, Time.unscaledTime, __instance.GetHealthPercentage())) return;
            __instance.Heal(VikingCombat.WoundedHealth(state), false);
            __instance.AddStamina(VikingCombat.WoundedStamina(state));
            var plugin = Instance!;
            var tuning = VikingCombat.ShieldTuning(state);
            if (state.Has("s_stand_ward")) plugin.GrantCoverWard(__instance, 15f, 6f, false);
            if (state.Has("s_stand_roar")) plugin.ShieldPulse(__instance, 5f, 20f, true);
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyAttackStaminaUsage))]
    private static class VikingAttackCostPatch
    {
        /// <summary>
        /// Only melee-weapon attacks are discounted. The player's final cost is stored in
        /// _lastAttackCost, which the strike prefix uses for its u_fin_read refund.
        /// </summary>
        private static void Postfix(Character ___m_character, ref float staminaUse)
        {
            if (!HasMeleeWeapon(___m_character)) return;
            staminaUse *= 1f - VikingBonus(___m_character, Bonus.AttackCost);
            if (Instance != null && ___m_character is Player) Instance._lastAttackCost = staminaUse;
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyBlockStaminaUsage))]
    private static class VikingBlockCostPatch
    {
        private static void Postfix(Character ___m_character, ref float staminaUse)
        {
            // The Block bonus is applied first. A running tireless window then sets the cost to
            // zero.
            staminaUse *= 1f - VikingBonus(___m_character, Bonus.Block);
            var state = VikingState(___m_character);
            if (state != null && Instance!._vikings.Tireless(state, Time.unscaledTime)) staminaUse = 0f;
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyDodgeStaminaUsage))]
    private static class VikingDodgePatch
    {
        /// <summary>
        /// Same pattern as the other stamina patches: a bonus of 0.2 multiplies the cost by 0.8.
        /// </summary>
        private static void Postfix(Character ___m_character, ref float staminaUse)
            => staminaUse *= 1f - VikingBonus(___m_character, Bonus.Dodge);
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyRunStaminaDrain))]
    private static class VikingRunPatch
    {
        private static void Postfix(Character ___m_character, ref float drain)
        {
            drain *= 1f - VikingBonus(___m_character, Bonus.Run);
            var state = VikingState(___m_character);
            // With u_flank_turn, running while blocking drains another 5 % less.
            if (state != null && state.Has("u_flank_turn") && ___m_character.IsBlocking()) drain *= 0.95f;
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyJumpStaminaUsage))]
    private static class VikingJumpPatch
    {
        private static void Postfix(Character ___m_character, ref float staminaUse)
            => staminaUse *= 1f - VikingBonus(___m_character, Bonus.Jump);
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyStaminaRegen))]
    private static class VikingRegenPatch
    {
        /// <summary>
        /// Regen bonuses work the other way round: 0.1 multiplies the regen rate by 1.1.
        /// </summary>
        private static void Postfix(Character ___m_character, ref float staminaMultiplier)
            => staminaMultiplier *= 1f + VikingBonus(___m_character, Bonus.Regen);
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyHealthRegen))]
    private static class VikingHealthPatch
    {
        private static void Postfix(Character ___m_character, ref float regenMultiplier)
            => regenMultiplier *= 1f + VikingBonus(___m_character, Bonus.Health);
    }

    [HarmonyPatch(typeof(Player), nameof(Player.GetBodyArmor))]
    private static class VikingArmourPatch
    {
        /// <summary>
        /// The Armour bonus is added to body armor, not multiplied.
        /// </summary>
        private static void Postfix(Player __instance, ref float __result)
            => __result += VikingBonus(__instance, Bonus.Armour);
    }

    [HarmonyPatch(typeof(Character), "AddStaggerDamage")]
    private static class VikingStaggerPatch
    {
        /// <summary>
        /// Stagger build-up is zero while standing, deflecting or guarding. Otherwise it is scaled
        /// by 1 minus the Stagger bonus, and by 0.8 when composed: a bonus of 0.25 while composed
        /// leaves 0.75 × 0.8 = 0.6 of it.
        /// </summary>
        private static void Prefix(Character __instance, ref float damage)
        {
            var state = VikingState(__instance);
            if (state == null) return;
            var plugin = Instance!;
            var now = Time.unscaledTime;
            damage *= plugin._vikings.Stands(state, now) || plugin._vikings.Deflecting(state, now) || plugin._vikings.Guarding(state, now) ? 0f
                : (1f - VikingTrees.Value(state, Bonus.Stagger)) * (plugin._vikings.Composed(state, now) ? 0.8f : 1f);
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyFallDamage))]
    private static class VikingFallPatch
    {
        private static void Postfix(Character ___m_character, ref float damage)
        {
            var state = VikingState(___m_character);
            if (state == null) return;
            var plugin = Instance!;
            // Fall reports how much fall damage the tree absorbs. Only a positive amount lowers
            // the damage, can return the same amount as stamina, and can launch the descent strike
            // while the player is not teleporting, in a cutscene or swimming.
            var absorbed = plugin._vikings.Fall(state, Time.unscaledTime, damage);
            if (absorbed <= 0f) return;
            damage -= absorbed;
            if (___m_character is not Player player) return;
            if (plugin._vikings.FallStamina(state)) player.AddStamina(absorbed);
            if (plugin._vikings.FallStrike(state, Time.unscaledTime) && !player.IsTeleporting() && !player.InCutscene() && !player.IsSwimming())
                plugin.HeraldDescent(player);
        }
    }

    private sealed class Cursed
    {
        internal Character Target = null!;
        internal float Until;
    }

    [HarmonyPatch(typeof(Character), nameof(Character.Awake))]
    private static class BloodRpcPatch
    {
        /// <summary>
        /// Every character with a valid net view registers the summon-command RPC and the
        /// blood-target RPC when it wakes, and the handlers capture that character.
        /// </summary>
        private static void Postfix(Character __instance)
        {
            var target = __instance;
            var view = target.GetComponent<ZNetView>();
            if (view == null || !view.IsValid()) return;
            view.Register<ZDOID, string>(SummonCommandRpc, (sender, id, command) =>
                HandleSummonCommand(target, sender, id, command));
            view.Register<ZDOID, string, float, float>(BloodTargetRpc,
                (sender, id, spell, power, extra) =>
                {
                    // Only the owner of the target's ZDO applies blood spells. The caster is then
                    // checked: found by ZDOID and alive, the ZDO owner must match the RPC sender,
                    // the active class must be warlock, it must be hostile to the target, within
                    // 32 m and with a clear path.
                    if (!view.IsOwner() || target.IsDead()) return;
                    var caster = ZNetScene.instance.FindInstance(id)?.GetComponent<Player>();
                    if (caster == null || caster.IsDead()
                        || caster.GetComponent<ZNetView>().GetZDO().GetOwner() != sender
                        || caster.GetComponent<ZNetView>().GetZDO().GetString("oathbound.activeclass", "") != "warlock"
                        || !EnemyHit(caster, target)
                        || Vector3.Distance(caster.GetCenterPoint(), target.GetCenterPoint()) > 32f
                        || !ClearPath(caster.GetCenterPoint(), target)) return;
                    // A NaN or infinite power, or a NaN extra, drops the request.
                    if (float.IsNaN(power) || float.IsInfinity(power) || float.IsNaN(extra)) return;
                    if (spell == "w_wither")
                    {
                        // The wither expiry is BloodTime plus the power clamped to 1-20 and cut to
                        // a long: power 7.6 adds 7. The curse strength is stored in the range
                        // 0.4-1.
                        view.GetZDO().Set(CurseExpiry, BloodTime
                            + (long)Mathf.Clamp(power, 1f, 20f));
                        view.GetZDO().Set(CursePower, Mathf.Clamp(extra, 0.4f, 1f));
                    }
                    else if (spell == "w_siphon")
                    {
                        // Siphon builds a blockable, dodgeable blood-magic pierce hit from the
                        // caster, so the normal Damage path decides what gets through. The healing
                        // is worked out from the health before and after that hit, with a negative
                        // extra treated as 0.
                        var hit = new HitData { m_skill = Skills.SkillType.BloodMagic,
                            m_ranged = true, m_blockable = true, m_dodgeable = true,
                            m_point = target.GetCenterPoint(),
                            m_dir = (target.transform.position - caster.transform.position).normalized,
                            m_backstabBonus = 1f };
                        // Siphon damage is pierce clamped between 0 and 80; a negative power
                        // deals nothing.
                        hit.m_damage.m_pierce = Mathf.Clamp(power, 0f, 80f);
                        hit.SetAttacker(caster);
                        var before = target.GetHealth();
                        target.Damage(hit);
                        var healing = WarlockTree.SiphonHealing(before, target.GetHealth(),
                            Mathf.Max(0f, extra));
                        if (healing > 0f) caster.Heal(healing, showText: false);
                    }
                });
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyAttack))]
    private static class BloodAttackPatch
    {
        /// <summary>
        /// Outgoing hits from blood summons are scaled by their stored SummonPower, 0.2 if unset. A
        /// character whose curse expiry is still ahead of BloodTime also has its hits scaled by
        /// CursePower clamped to 0.4-1, defaulting to 0.8, or 0.9 for a boss. Both can apply to the
        /// same hit.
        /// </summary>
        private static void Postfix(Character ___m_character, ref HitData hitData)
        {
            var zdo = ___m_character.GetComponent<ZNetView>()?.GetZDO();
            if (zdo == null) return;
            if (IsBloodSummon(___m_character))
                hitData.ApplyModifier(zdo.GetFloat(SummonPower, 0.2f));
            // Le ZDO est la source unique du malus; chaque coup passe donc par le
            // même chemin multijoueur, sans aucun état côté client.
            if (zdo.GetLong(CurseExpiry, 0L) > BloodTime)
                hitData.ApplyModifier(Mathf.Clamp(zdo.GetFloat(CursePower,
                    ___m_character.IsBoss() ? 0.9f : 0.8f), 0.4f, 1f));
        }
    }
}
