/*
 * Hooks the game's combat, input, save, network, world-event and AI methods through Harmony
 * patches, and sends each event on to the shared plugin Instance. Class effects are gated by a
 * per-player Progression from MartialState or ActiveState, and their timed checks in _martial,
 * _combat and _ranger read Time.unscaledTime. The martial and ranger patches change damage,
 * stamina, projectile speed, regeneration and healing in place, through ref parameters or the
 * HitData being processed. The siege patches take over random-event starts and limit what siege
 * raiders may do through their SiegeState. They also cap raider damage and loot and steer raider
 * targeting. The save and load patches keep the plugin's stored progress in step with the tracked
 * local player.
 */
global using System;
global using System.Collections;
global using System.Collections.Generic;
global using System.Linq;
global using System.Text;
global using BepInEx;
global using BepInEx.Configuration;
global using HarmonyLib;
global using Jotunn.Configs;
global using Jotunn.Managers;
global using Jotunn.Utils;
global using UnityEngine;
global using UnityEngine.UI;
global using Warrior.Core;

namespace Warrior.Mod;

public sealed partial class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Runs after a player has taken damage. It acts only for a player with martial progression who
    /// is alive and was hit for positive damage by an enemy.
    /// </summary>
    [HarmonyPatch(typeof(Player), nameof(Player.OnDamaged))]
    private static class MartialWoundedPatch
    {
        private static void Postfix(Player __instance, HitData hit)
        {
            Progression state = MartialState(__instance);
            if (state == null || __instance.IsDead() ||
                hit.GetTotalDamage() <= 0f || !EnemyHit(__instance, hit.GetAttacker()))
            {
                return;
            }
            Plugin plugin = Instance;
            // For monks the hurt is recorded before OnWounded runs, so the wounded check sees this
            // hit already counted.
            if (state.ClassId == "monk")
            {
                plugin._martial.OnHurt(state, Time.unscaledTime);
            }
            // OnWounded gets the health fraction as read after OnDamaged has run, and it returns a
            // heal amount. Zero or less means no rescue triggered, and the patch ends without any
            // heal or notice.
            float heal = plugin._martial.OnWounded(state, Time.unscaledTime,
                __instance.GetHealthPercentage());
            if (heal <= 0f)
            {
                return;
            }
            __instance.Heal(heal, false);
            if (state.ClassId == "highlander")
            {
                plugin.Notify("Last rites.");
            }
            else if (state.ClassId == "berserker" ||
                state.ClassId == "breaker")
            {
                plugin.Notify("Death refuses you.");
            }
            else if (state.ClassId == "rogue")
            {
                // A rogue rescue also grants SurviveStamina from the rogue tuning. Only when
                // SurviveBreaks is set does it start the shroud and break contact, using the
                // values 4d and 20f.
                RogueTuning curtain = MartialCombat.RogueTune(state);
                __instance.AddStamina(curtain.SurviveStamina);
                if (curtain.SurviveBreaks)
                {
                    plugin._martial.BeginShroud(Time.unscaledTime, 4d);
                    plugin.BreakContact(__instance, 20f);
                    plugin.Notify("Smoke and mirrors.");
                }
            }
        }
    }

    /// <summary>
    /// Parry reward for bare-handed monks. The prefix records the blockable damage before the block
    /// is resolved, and the postfix compares it with the value afterwards.
    /// </summary>
    [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.BlockAttack))]
    private static class MonkBlockPatch
    {
        private static void Prefix(HitData hit, out float __state)
        {
            // Harmony passes __state from this prefix to the matching postfix for the same call.
            __state = hit.GetTotalBlockableDamage();
        }

        private static void Postfix(
            Humanoid __instance,
            HitData hit,
            Character attacker,
            bool __result,
            float __state)
        {
            Progression state = ActiveState(__instance, "monk");
            // The reward needs all of the following: a successful block, fists, an enemy attacker,
            // stamina left, no stagger, and a block that actually lowered the blockable damage.
            // For example, 40 before and 10 after passes, while 40 before and 40 after returns
            // here.
            if (state == null || !Fists(__instance) || !__result ||
                !EnemyHit(__instance, attacker) || !__instance.HaveStamina() ||
                __instance.IsStaggering() || hit.GetTotalBlockableDamage() >= __state)
            {
                return;
            }
            Plugin plugin = Instance;
            // OnBlock returns the stamina to refund. Zero or less skips both the refund and the
            // parry pulse.
            float stamina = plugin._martial.OnBlock(state, Time.unscaledTime);
            if (stamina <= 0f)
            {
                return;
            }
            __instance.AddStamina(stamina);
            if (MartialCombat.MonkTune(state).ParryTurn)
            {
                plugin.ShieldPulse((Player)__instance, 3f, 25f, false);
            }
        }
    }

    /// <summary>
    /// The four gather patches pass the hit and the target's minimum tool tier to MonkGather. They
    /// run as prefixes, so any change MonkGather makes to the hit applies to this same damage call.
    /// </summary>
    [HarmonyPatch(typeof(TreeBase), nameof(TreeBase.Damage))]
    private static class MonkTreeGatherPatch
    {
        private static void Prefix(TreeBase __instance, HitData hit)
        {
            MonkGather(hit, __instance.m_minToolTier);
        }
    }

    [HarmonyPatch(typeof(TreeLog), nameof(TreeLog.Damage))]
    private static class MonkLogGatherPatch
    {
        private static void Prefix(TreeLog __instance, HitData hit)
        {
            MonkGather(hit, __instance.m_minToolTier);
        }
    }

    [HarmonyPatch(typeof(MineRock), nameof(MineRock.Damage))]
    private static class MonkRockGatherPatch
    {
        private static void Prefix(MineRock __instance, HitData hit)
        {
            MonkGather(hit, __instance.m_minToolTier);
        }
    }

    [HarmonyPatch(typeof(MineRock5), nameof(MineRock5.Damage))]
    private static class MonkRock5GatherPatch
    {
        private static void Prefix(MineRock5 __instance, HitData hit)
        {
            MonkGather(hit, __instance.m_minToolTier);
        }
    }

    /// <summary>
    /// Network state is reset each time a ZNet instance wakes. The null-conditional call skips this
    /// when the plugin has no Instance.
    /// </summary>
    [HarmonyPatch(typeof(ZNet), nameof(ZNet.Awake))]
    private static class NetworkAwakePatch
    {
        private static void Postfix(ZNet __instance)
        {
            Instance?.ResetNetwork(__instance);
        }
    }

    /// <summary>
    /// Each new peer connection is passed to the plugin so it can be registered.
    /// </summary>
    [HarmonyPatch(typeof(ZNet), nameof(ZNet.OnNewConnection))]
    private static class NetworkConnectPatch
    {
        private static void Postfix(ZNetPeer peer)
        {
            Instance?.RegisterPeer(peer);
        }
    }

    private sealed class DeathMarker
    {
    }

    [HarmonyPatch(typeof(Character), nameof(Character.OnDeath))]
    private static class DeathPatch
    {
        /// <summary>
        /// ___m_lastHit is the dying character's private last-hit field, injected by Harmony. The
        /// try/catch logs a failing reward here, so the exception does not escape into the death
        /// call.
        /// </summary>
        private static void Prefix(Character __instance, HitData ___m_lastHit)
        {
            try
            {
                Instance?.RewardDeath(__instance, ___m_lastHit);
            }
            catch (Exception error)
            {
                Instance?.Logger.LogError($"Kill reward failed: {error}");
            }
        }
    }

    [HarmonyPatch(typeof(Player), nameof(Player.Save))]
    private static class SavePatch
    {
        /// <summary>
        /// Only the player the plugin tracks is persisted, and this happens before the game's own
        /// save runs.
        /// </summary>
        private static void Prefix(Player __instance)
        {
            if (Instance?._player == __instance)
            {
                Instance.Persist();
            }
        }
    }

    [HarmonyPatch(typeof(Player), nameof(Player.Load))]
    private static class LoadPatch
    {
        private static void Postfix(Player __instance)
        {
            // After the game reloads the tracked player, _player is cleared and then handed back
            // through EnsurePlayer, so the plugin's player setup runs again on the loaded data.
            if (Instance?._player == __instance)
            {
                Instance._player = null;
                Instance.EnsurePlayer(__instance);
            }
        }
    }

    /// <summary>
    /// The target method is private, so it is named by string. The postfix scales the melee attack
    /// stamina of an active warrior by AttackCost at the current time. For example, a cost of 20
    /// with a factor of 0.8 becomes 16.
    /// </summary>
    [HarmonyPatch(typeof(Attack), "GetAttackStamina")]
    private static class AttackPatch
    {
        private static void Postfix(Humanoid ___m_character, ItemDrop.ItemData ___m_weapon, ref float __result)
        {
            // Free attacks, attacks with no weapon and non-melee skills keep the game's value.
            if (__result <= 0f || ___m_weapon == null ||
                !IsMelee(___m_weapon.m_shared.m_skillType))
            {
                return;
            }
            Progression state = ActiveState(___m_character, "warrior");
            if (state != null)
            {
                __result *= Instance._combat.AttackCost(state, Time.unscaledTime);
            }
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyBlockStaminaUsage))]
    private static class BlockPatch
    {
        /// <summary>
        /// The warrior's block stamina is scaled by BlockStaminaMultiplier. For example, 10 stamina
        /// with 0.75 becomes 7.5. A cost of zero is left alone.
        /// </summary>
        private static void Postfix(Character ___m_character, ref float staminaUse)
        {
            Progression state = ActiveState(___m_character, "warrior");
            if (state != null && staminaUse > 0f)
            {
                staminaUse *= state.BlockStaminaMultiplier;
            }
        }
    }

    [HarmonyPatch(typeof(Player), nameof(Player.TakeInput))]
    private static class PlayerInputPatch
    {
        /// <summary>
        /// Forcing false while BlocksInput holds makes the game treat the player as taking no
        /// input.
        /// </summary>
        private static void Postfix(ref bool __result)
        {
            if (BlocksInput)
            {
                __result = false;
            }
        }
    }

    [HarmonyPatch(typeof(PlayerController), nameof(PlayerController.TakeInput))]
    private static class ControllerInputPatch
    {
        private static void Postfix(bool look, ref bool __result)
        {
            // Camera-look queries are checked against BlocksLook and all other queries against
            // BlocksInput, so looking and acting can be blocked separately.
            if (look ? BlocksLook : BlocksInput)
            {
                __result = false;
            }
        }
    }

    [HarmonyPatch(typeof(GameCamera), nameof(GameCamera.UpdateMouseCapture))]
    private static class CursorPatch
    {
        /// <summary>
        /// Returning false skips the game's cursor capture. The cursor is freed while the menu is
        /// open, while a spell is being selected, or until _blockInputUntil has passed. With no
        /// Instance the time check compares against 0 and the game's capture runs.
        /// </summary>
        private static bool Prefix()
        {
            if (Instance?._open != true && Instance?._spellSelecting != true &&
                Time.unscaledTime >= (Instance?._blockInputUntil ?? 0d))
            {
                return true;
            }
            ZCursor.LockState = CursorLockMode.None;
            ZCursor.Show();
            return false;
        }
    }

    // ---------- Ranger: the ranged combat loop ----------

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyAttack))]
    private static class RangerAttackPatch
    {
        /// <summary>
        /// An active ranger's damage with ranged-weapon skills is multiplied by ShotDamage. Hits
        /// with no damage are left alone.
        /// </summary>
        private static void Postfix(Character ___m_character, Skills.SkillType skill, ref HitData hitData)
        {
            Progression state = ActiveState(___m_character, "ranger");
            if (state == null || !IsRangedWeapon(skill) || hitData.GetTotalDamage() <= 0f)
            {
                return;
            }
            hitData.m_damage.Modify(Instance._ranger.ShotDamage(state));
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyAttackStaminaUsage))]
    private static class RangerAttackCostPatch
    {
        private static void Postfix(Character ___m_character, ref float staminaUse)
        {
            Progression state = ActiveState(___m_character, "ranger");
            // The weapon comes from the character because this method gets no skill parameter.
            ItemDrop.ItemData weapon = (___m_character as Humanoid)?.GetCurrentWeapon();
            if (state == null || weapon == null || !IsRangedWeapon(weapon.m_shared.m_skillType) || staminaUse <= 0f)
            {
                return;
            }
            // The factors stack: AttackCost first, then EnduranceFactor from the current stamina
            // fraction. Snapshot is checked last, so when it fires the shot costs nothing
            // regardless of the factors.
            staminaUse *= Instance._ranger.AttackCost(state);
            staminaUse *= RangerCombat.EnduranceFactor(state, ___m_character.GetStaminaPercentage());
            if (Instance._ranger.Snapshot(state, Time.unscaledTime))
            {
                staminaUse = 0f;
            }
        }
    }

    [HarmonyPatch(typeof(Projectile), nameof(Projectile.Setup))]
    private static class RangerFlightPatch
    {
        private static void Prefix(Character owner, ref Vector3 velocity, HitData hitData)
        {
            // hitData is checked for null before its skill is read. A non-ranged skill leaves
            // state null and the projectile is unchanged.
            Progression state = hitData == null || !IsRangedWeapon(hitData.m_skill)
                ? null
                : ActiveState(owner, "ranger");
            if (state == null)
            {
                return;
            }
            // For example, Flight 1.2 with Snapshot firing gives a velocity 1.2 × 1.5 = 1.8 times
            // the original.
            velocity *= Instance._ranger.Flight(state);
            if (Instance._ranger.Snapshot(state, Time.unscaledTime))
            {
                velocity *= 1.5f;
            }
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.Damage))]
    private static class RangerHitPatch
    {
        /// <summary>
        /// Runs before damage is applied, so every change to hit here counts for this hit. It acts
        /// only for a ranged, ranged-skill hit with positive damage from an active ranger on a
        /// living, non-dodging enemy.
        /// </summary>
        private static void Prefix(Character __instance, HitData hit)
        {
            Player player = hit.GetAttacker() as Player;
            Progression state = player == null ? null : ActiveState(player, "ranger");
            if (state == null || !hit.m_ranged || !IsRangedWeapon(hit.m_skill) ||
                hit.GetTotalDamage() <= 0f || __instance.GetHealth() <= 0f ||
                __instance.IsDodgeInvincible() || !EnemyHit(player, __instance))
            {
                return;
            }
            Plugin plugin = Instance;
            float now = Time.unscaledTime;
            RangerTuning tune = RangerCombat.Tune(state);
            hit.m_staggerMultiplier *= plugin._ranger.Impact(state);
            // Damage multipliers compound. For example, a distance bonus of 1.2 on a barbed target
            // with BarbedHunts gives 1.2 × 1.15 = 1.38 before the later bonuses.
            hit.m_damage.Modify(RangerCombat.DistanceBonus(state,
                Vector3.Distance(player.transform.position, __instance.transform.position)));
            // Bleeding is read before Barbed may start a new bleed. A bleed begun by this hit
            // therefore affects neither the BarbedHunts bonus nor the Crippling check of this hit.
            bool bleeding = plugin.Bleeding(__instance, "r_barbed");
            if (bleeding && tune.BarbedHunts)
            {
                hit.m_damage.Modify(1.15f);
            }
            // Falling is told whether the ranger is airborne, meaning neither on the ground nor
            // swimming.
            if (plugin._ranger.Falling(state, now, !player.IsOnGround() && !player.IsSwimming()))
            {
                hit.m_damage.Modify(1.3f);
            }
            // The target's ZDOID string is the per-target key passed to Critical.
            if (plugin._ranger.Critical(state, now, __instance.GetZDOID().ToString()))
            {
                hit.m_damage.Modify(tune.DeadeyeBonus);
                plugin.CriticalNotice();
            }
            if (plugin._ranger.Concussive(state, now))
            {
                hit.m_pushForce += tune.ConcussivePush;
                if (tune.ConcussiveWave)
                {
                    plugin.ShieldPulse(player, 3f, tune.ConcussivePush, false, __instance.GetCenterPoint(), __instance);
                }
            }
            if (plugin._ranger.Barbed(state, now))
            {
                // The bleed is sized from the total damage after all the multipliers above, and it
                // is limited by the tuning's BarbedCap and BarbedTicks.
                plugin.BeginBleed(__instance, hit.GetTotalDamage(),
                    "r_barbed", tune.BarbedCap, tune.BarbedTicks);
            }
            // With ||, Crippling is not evaluated when Pinning already returned true.
            if (plugin._ranger.Pinning(state, now) || plugin._ranger.Crippling(state, now, bleeding))
            {
                plugin.SlowEnemy(__instance);
            }
            // Evasive returns a stamina refund. Only a positive refund adds stamina and, when
            // EvasiveBonus is above 1, that damage bonus.
            float refund = plugin._ranger.Evasive(state, now);
            if (refund > 0f)
            {
                player.AddStamina(refund);
                if (tune.EvasiveBonus > 1f)
                {
                    hit.m_damage.Modify(tune.EvasiveBonus);
                }
            }
            if (!state.Has("r_ricochet"))
            {
                return;
            }
            // Picks the nearest living enemy, other than the one hit, whose center is within 6
            // units of the hit target (sqrMagnitude ≤ 36) and has a clear path from it. Null means
            // there is no candidate.
            Character next = Character.GetAllCharacters()
                .Where(enemy =>
                    enemy != null && enemy != __instance && enemy.GetHealth() > 0f &&
                    EnemyHit(player, enemy) &&
                    (enemy.GetCenterPoint() - __instance.GetCenterPoint()).sqrMagnitude <= 36f &&
                    ClearPath(__instance.GetCenterPoint(), enemy))
                .OrderBy(enemy => (enemy.GetCenterPoint() - __instance.GetCenterPoint()).sqrMagnitude)
                .FirstOrDefault();
            // Ricochet is only asked for when a candidate exists.
            if (next != null && plugin._ranger.Ricochet(state, now))
            {
                // The bounce deals 30% of the hit's total damage, capped at 15. For example, 80
                // gives 24, capped to 15, and 30 gives 9.
                plugin.DealBonusHit(player, next, Mathf.Min(15f, hit.GetTotalDamage() * 0.3f), false, true, false);
            }
        }
    }

    [HarmonyPatch(typeof(Player), nameof(Player.GetBodyArmor))]
    private static class RangerArmourPatch
    {
        /// <summary>
        /// The ranger tree's Armour value is added to the body armor the game computed.
        /// </summary>
        private static void Postfix(Player __instance, ref float __result)
        {
            Progression state = ActiveState(__instance, "ranger");
            if (state != null)
            {
                __result += RangerTree.Value(state, Bonus.Armour);
            }
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyHealthRegen))]
    private static class RangerHealthPatch
    {
        private static void Postfix(Character ___m_character, ref float regenMultiplier)
        {
            Progression state = ActiveState(___m_character, "ranger");
            if (state != null)
            {
                // Regeneration is scaled by one plus the tree value. For example, 0.1 turns a
                // multiplier of 1 into 1.1.
                regenMultiplier *= 1f + RangerTree.Value(state, Bonus.Health);
            }
        }
    }

    [HarmonyPatch(typeof(Player), nameof(Player.OnDamaged))]
    private static class RangerWoundedPatch
    {
        /// <summary>
        /// Ranger escape on being wounded: a positive heal from OnWounded is applied, then contact
        /// is broken with 20f and the notice is shown. The gates are the same as in the martial
        /// rescue.
        /// </summary>
        private static void Postfix(Player __instance, HitData hit)
        {
            Progression state = ActiveState(__instance, "ranger");
            if (state == null || __instance.IsDead() ||
                hit.GetTotalDamage() <= 0f || !EnemyHit(__instance, hit.GetAttacker()))
            {
                return;
            }
            Plugin plugin = Instance;
            float heal = plugin._ranger.OnWounded(state, Time.unscaledTime,
                __instance.GetHealthPercentage());
            if (heal <= 0f)
            {
                return;
            }
            __instance.Heal(heal, false);
            plugin.BreakContact(__instance, 20f);
            plugin.Notify("Break away.");
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyFallDamage))]
    private static class RangerFallPatch
    {
        private static void Postfix(Character ___m_character, ref float damage)
        {
            Progression state = ActiveState(___m_character, "ranger");
            if (state != null)
            {
                // AbsorbFall returns the part of the fall damage it absorbs, and that part is
                // subtracted here.
                damage -= Instance._ranger.AbsorbFall(state, Time.unscaledTime, damage);
            }
        }
    }

    // ---------- Ranger: the nimble-toes path ----------

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyRunStaminaDrain))]
    private static class RangerRunPatch
    {
        /// <summary>
        /// Run drain keeps one minus the tree value. For example, a Run value of 0.2 leaves 80% of
        /// the drain. The sneak, swim, jump and dodge patches below follow the same pattern with
        /// their own bonus.
        /// </summary>
        private static void Postfix(Character ___m_character, ref float drain)
        {
            Progression state = ActiveState(___m_character, "ranger");
            if (state != null && drain > 0f)
            {
                drain *= 1f - RangerTree.Value(state, Bonus.Run);
            }
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifySneakStaminaUsage))]
    private static class RangerSneakPatch
    {
        private static void Postfix(Character ___m_character, ref float staminaUse)
        {
            Progression state = ActiveState(___m_character, "ranger");
            if (state != null && staminaUse > 0f)
            {
                staminaUse *= 1f - RangerTree.Value(state, Bonus.Sneak);
            }
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifySwimStaminaUsage))]
    private static class RangerSwimPatch
    {
        private static void Postfix(Character ___m_character, ref float staminaUse)
        {
            Progression state = ActiveState(___m_character, "ranger");
            if (state != null && staminaUse > 0f)
            {
                staminaUse *= 1f - RangerTree.Value(state, Bonus.Swim);
            }
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyJumpStaminaUsage))]
    private static class RangerJumpPatch
    {
        private static void Postfix(Character ___m_character, ref float staminaUse)
        {
            Progression state = ActiveState(___m_character, "ranger");
            if (state != null && staminaUse > 0f)
            {
                staminaUse *= 1f - RangerTree.Value(state, Bonus.Jump);
            }
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyDodgeStaminaUsage))]
    private static class RangerDodgePatch
    {
        private static void Postfix(Character ___m_character, ref float staminaUse)
        {
            Progression state = ActiveState(___m_character, "ranger");
            if (state != null && staminaUse > 0f)
            {
                staminaUse *= 1f - RangerTree.Value(state, Bonus.Dodge);
            }
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyStaminaRegen))]
    private static class RangerStaminaPatch
    {
        private static void Postfix(Character ___m_character, ref float staminaMultiplier)
        {
            Progression state = ActiveState(___m_character, "ranger");
            if (state != null)
            {
                // Stamina regeneration grows by the Regen value. For example, 0.25 turns a
                // multiplier of 1 into 1.25.
                staminaMultiplier *= 1f + RangerTree.Value(state, Bonus.Regen);
            }
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.AddStaggerDamage))]
    private static class RangerStaggerPatch
    {
        /// <summary>
        /// As a prefix, this reduces the stagger damage before the game adds it, using one minus
        /// the Stagger value.
        /// </summary>
        private static void Prefix(Character __instance, ref float damage)
        {
            Progression state = ActiveState(__instance, "ranger");
            if (state != null && damage > 0f)
            {
                damage *= 1f - RangerTree.Value(state, Bonus.Stagger);
            }
        }
    }

    [HarmonyPatch(typeof(RandEventSystem), nameof(RandEventSystem.StartRandomEvent))]
    private static class SiegeOpportunity
    {
        /// <summary>
        /// While sieges are enabled this prefix always returns false, so the game's random-event
        /// start never runs. Only the server, with a positive event rate, looks for an anchor to
        /// start a siege from.
        /// </summary>
        private static bool Prefix()
        {
            if (Instance?.SiegesEnabled != true)
            {
                return true;
            }
            if (!ZNet.instance.IsServer() || Game.m_eventRate <= 0f)
            {
                return false;
            }
            // Anchors are found through ZDOs holding a string under the SiegeSave hash. Entries
            // whose ZDO is missing or whose siege state cannot be read are dropped.
            ZDO[] anchors = ZDOExtraData.GetAllZDOIDsWithHash(ZDOExtraData.Type.String, SiegeSave.GetStableHashCode())
                .Select(id => ZDOMan.instance.GetZDO(id))
                .Where(z => z != null && ReadSiege(z) != null).ToArray();
            // No new siege starts while any active siege anchor reports SiegeOccupied.
            if (anchors.Any(z => ReadSiege(z).Active &&
                SiegeOccupied(z.GetPosition())))
            {
                return false;
            }

            // ZNet time is read in ticks, and the elapsed rest is converted to seconds through
            // TimeSpan.
            long now = ZNet.instance.GetTime().Ticks;
            ZDO[] ready = anchors.Where(z =>
            {
                SiegeState state = ReadSiege(z);
                long last = z.GetLong("oathbound.siege.rest", 0L);
                // An anchor is ready when its siege is inactive, its rest stamp is set and not in
                // the future, and ReadyAfter seconds have passed. It must also report
                // SiegeOccupied and have an owner. For example, ReadyAfter 3600 with a rest stamp
                // two hours old passes the time test.
                return !state.Active && last > 0 && now >= last &&
                    TimeSpan.FromTicks(now - last).TotalSeconds >= state.ReadyAfter &&
                    SiegeOccupied(z.GetPosition()) &&
                    z.GetOwner() != 0L;
            }).ToArray();
            if (ready.Length == 0)
            {
                return false;
            }

            // Every ready anchor is passed to CallSiege together with the given name string.
            CallSiege(ready, "Oathbound_SiegeStart_1");
            return false;
        }
    }
    
    [HarmonyPatch(typeof(Minimap), nameof(Minimap.UpdateDynamicPins))]
    private static class SiegeMapUpdate
    {
        /// <summary>
        /// The SiegeMap component is added to the minimap the first time it is missing, then
        /// refreshed on every dynamic-pin update.
        /// </summary>
        private static void Postfix(Minimap __instance)
        {
            SiegeMap map = __instance.GetComponent<SiegeMap>();
            if (!map)
            {
                map = __instance.gameObject.AddComponent<SiegeMap>();
            }
            map.Refresh();
        }
    }

    [HarmonyPatch(typeof(Minimap), nameof(Minimap.UpdatePins))]
    private static class SiegeMapColors
    {
        private static void Postfix(Minimap __instance)
        {
            // Styling runs after the game rebuilds its pins, and only when a SiegeMap component is
            // present.
            __instance.GetComponent<SiegeMap>()?.Style();
        }
    }

    [HarmonyPatch(typeof(BaseAI), nameof(BaseAI.UpdateRegeneration))]
    private static class NoSiegePassiveRegeneration
    {
        /// <summary>
        /// Returning false for a siege raider skips the game's passive regeneration for it.
        /// </summary>
        private static bool Prefix(BaseAI __instance)
        {
            return !IsSiegeRaider(__instance.GetComponent<Character>());
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.RPC_Heal))]
    private static class PauseSiegeHealing
    {
        /// <summary>
        /// A raider is healed only while its siege is active, not paused, has no pending Resume and
        /// RaiderOccupied holds. In every other case the heal is skipped. The damage patch below
        /// uses the same gate.
        /// </summary>
        private static bool Prefix(Character __instance)
        {
            if (!IsSiegeRaider(__instance)) return true;
            ZDO zdo = __instance.GetComponent<ZNetView>().GetZDO();
            SiegeState state = RaiderState(zdo);
            return state != null && state.Active && !state.Paused && state.Resume <= 0f && RaiderOccupied(zdo);
        }
    }
    
    [HarmonyPatch(typeof(Character), nameof(Character.ApplyDamage))]
    private static class PauseSiegeInjuries
    {
        private static bool Prefix(Character __instance)
        {
            if (!IsSiegeRaider(__instance)) return true;
            ZDO zdo = __instance.GetComponent<ZNetView>().GetZDO();
            SiegeState state = RaiderState(zdo);
            return state != null && state.Active && !state.Paused && state.Resume <= 0f && RaiderOccupied(zdo);
        }
    }

    [HarmonyPatch(typeof(RandEventSystem), nameof(RandEventSystem.SetRandomEvent))]
    private static class ReplaceRandomSieges
    {
        private static bool Prefix(RandomEvent ev)
        {
            // Random events flagged m_random are refused while sieges are enabled. Null and
            // non-random events go through.
            return ev == null || !ev.m_random || Instance?.SiegesEnabled != true;
        }
    }

    [HarmonyPatch(typeof(WearNTear), nameof(WearNTear.RPC_Damage))]
    private static class SiegeBuildingDamage
    {
        /// <summary>
        /// Filters building damage from siege raiders. When the attacker's ZDO is missing,
        /// RetiredRaider decides from the attacker id alone. Attackers without a siege anchor are
        /// not touched.
        /// </summary>
        private static bool Prefix(WearNTear __instance, HitData hit)
        {
            ZDO source = ZDOMan.instance?.GetZDO(hit.m_attacker);
            if (source == null) return !RetiredRaider(hit.m_attacker);

            if (source.GetZDOID(SiegeAnchor).IsNone()) return true;
            // The attacker id is recorded before the state check, so it is remembered even for
            // hits that are blocked.
            RememberRaider(hit.m_attacker);
            SiegeState state = RaiderState(source);
            if (state == null || !state.Active || state.Paused || state.Resume > 0f || !RaiderOccupied(source))
            {
                return false;
            }

            // Building damage uses the lower of the siege tier and the structure's own zone tier;
            // a slot 12 raider (the commander) counts as heavy only for hits with generic damage,
            // which is what its storm strike deals.
            int zone = Math.Min(state.Tier, SiegeTier(__instance.transform.position));
            float demanded = hit.GetTotalDamage();
            bool heavy = hit.m_damage.m_damage > 0f && source.GetInt(SiegeSlot, 0) == SiegeState.CommanderSlot;
            // StructureDamage returns the allowed amount, and the hit is scaled by allowed over
            // demanded. For example, 200 demanded with 50 allowed scales by 0.25. Zero demanded
            // skips the division.
            float allowed = SiegeRules.StructureDamage(zone,
                __instance.m_health, demanded, heavy);
            if (demanded > 0f) hit.m_damage.Modify(allowed / demanded);
            return true;
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.RPC_Damage))]
    private static class SiegeCharacterDamage
    {
        /// <summary>
        /// Raider hits on characters pass the same state gate as building hits, and hits from a
        /// retired raider with no ZDO are dropped.
        /// </summary>
        private static bool Prefix(Character __instance, HitData hit)
        {
            ZDO source = ZDOMan.instance?.GetZDO(hit.m_attacker);
            if (source == null && RetiredRaider(hit.m_attacker)) return false;
            if (source != null && !source.GetZDOID(SiegeAnchor).IsNone())
            {
                SiegeState state = RaiderState(source);
                RememberRaider(hit.m_attacker);
                if (state == null || !state.Active || state.Paused || state.Resume > 0f || !RaiderOccupied(source))
                {
                    return false;
                }
                if (source.GetInt(SiegeSlot, 0) == SiegeState.CommanderSlot)
                {
                    // The commander's hit is capped at 12 plus 12 per tier. For example, tier 2
                    // allows 36, so a 60-damage hit is scaled by 0.6. Hits at or below the cap are
                    // unchanged.
                    float allowed = 12 + state.Tier * 12;
                    float total = hit.GetTotalDamage();
                    if (total > allowed) hit.m_damage.Modify(allowed / total);
                }
            }

            return true;
        }

        private static void Postfix(Character __instance, HitData hit)
        {
            // When a raider is hit by a known attacker, the patch reports progress and names the
            // attacker to its SiegeRaider.
            if (!IsSiegeRaider(__instance)) return;
            Character attacker = hit.GetAttacker();
            SiegeRaider raider = __instance.GetComponent<SiegeRaider>();
            if (attacker != null)
            {
                raider?.ReportProgress();
                raider?.AttackedBy(attacker);
            }
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.OnDeath))]
    private static class SiegeDeath
    {
        private static void Prefix(Character __instance)
        {
            // The raider is told of its death before the game's death handling runs.
            __instance.GetComponent<SiegeRaider>()?.Died();
        }
    }

    [HarmonyPatch(typeof(CharacterDrop), nameof(CharacterDrop.GenerateDropList))]
    private static class SiegeLoot
    {
        /// <summary>
        /// Replaces the drop list for siege raiders. Non-commanders, stage 6 and a missing state
        /// all drop nothing. A commander drops coins from SiegeRules.Coins and 1 + tier / 2 gems by
        /// integer division: Ruby from tier 3 up, Amber below. For example, tier 3 gives 2 Ruby.
        /// </summary>
        private static bool Prefix(CharacterDrop __instance,
            ref List<KeyValuePair<GameObject, int>> __result)
        {
            Character character = __instance.GetComponent<Character>();
            if (character == null || !IsSiegeRaider(character)) return true;
            ZDO zdo = character.GetComponent<ZNetView>().GetZDO();
            __result = new List<KeyValuePair<GameObject, int>>();
            SiegeState state = RaiderState(zdo);
            if (state == null || state.Stage == 6) return false;

            if (zdo.GetInt(SiegeSlot, 0) == SiegeState.CommanderSlot)
            {
                GameObject coins = ObjectDB.instance.GetItemPrefab("Coins");
                if (coins) __result.Add(new KeyValuePair<GameObject, int>(coins, SiegeRules.Coins(state.Tier)));
                
                GameObject gem = ObjectDB.instance.GetItemPrefab(state.Tier >= 3 ? "Ruby" : "Amber");
                if (gem) __result.Add(new KeyValuePair<GameObject, int>(gem, 1 + state.Tier / 2));
            }
            return false;
        }
    }
    
    [HarmonyPatch(typeof(MonsterAI), nameof(MonsterAI.UpdateTarget))]
    private static class SiegeTarget
    {
        /// <summary>
        /// After the game picks a target, a raider that can act is redirected: a defender takes
        /// priority and clears the static target. The hear and see flags are then recomputed for
        /// that defender. Otherwise the raider's objective replaces the creature target.
        /// </summary>
        private static void Postfix(MonsterAI __instance,
            ref StaticTarget ___m_targetStatic,
            ref Character ___m_targetCreature, ref bool canHearTarget,
            ref bool canSeeTarget)
        {
            SiegeRaider raider = __instance.GetComponent<SiegeRaider>();
            if (raider == null || !raider.CanAct) return;

            Character defender = raider.Defender(___m_targetCreature);
            if (defender != null)
            {
                ___m_targetCreature = defender;
                ___m_targetStatic = null;
                __instance.Alert();
                canHearTarget = __instance.CanHearTarget(defender);
                canSeeTarget = __instance.CanSeeTarget(defender);
                return;
            }

            StaticTarget objective = raider.Objective();
            if (objective != null)
            {
                ___m_targetStatic = objective;
                ___m_targetCreature = null;
                __instance.Alert();
            }
        }
    }

    [HarmonyPatch(typeof(MonsterAI), nameof(MonsterAI.UpdateAI))]
    private static class PauseSiegeAI
    {
        /// <summary>
        /// A raider that cannot act is held still, and its AI update is skipped.
        /// </summary>
        private static bool Prefix(MonsterAI __instance)
        {
            SiegeRaider raider = __instance.GetComponent<SiegeRaider>();
            if (raider == null || raider.CanAct) return true;

            __instance.GetComponent<Character>().SetMoveDir(Vector3.zero);
            return false;
        }
    }
}
