/*
 * Harmony patches that give class-tree effects to dragonsworn, hunter, highlander and breaker
 * players, and drive the dragon whelp and hunter pet companions. Each companion's network object
 * stores its owner's ZDOID and a token. Its death, its damage to enemies and its saved lethal hits
 * are sent as DragonEvent or HunterEvent RPCs to the owner's player view. That handler is
 * registered in Character.Awake and only acts on the local player's owning client. Companion
 * damage, stagger, soak and rescue settings are read from float keys on the owner's ZDO. Timed
 * bonuses read fields on the shared Plugin Instance, such as the chase, mark and bite deadlines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BepInEx;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;
using Warrior.Core;

namespace Warrior.Mod
{
    public sealed partial class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Adds a DragonWhelp component to each whelp and registers the dragon event handler on
        /// every player object.
        /// </summary>
        [HarmonyLib.HarmonyPatch(typeof(Character), "Awake")]
        private static class DragonAwakePatch
        {
            private static void Postfix(Character __instance)
            {
                var view = __instance.GetComponent<ZNetView>();
                // Objects without a valid network view are skipped, because registering an RPC
                // needs one.
                if (view == null || !view.IsValid()) return;
                // The null check stops a second DragonWhelp from being added if Awake runs again
                // on the same object.
                if (IsDragonWhelp(__instance) && __instance.GetComponent<DragonWhelp>() == null)
                    __instance.gameObject.AddComponent<DragonWhelp>();
                // The handler is registered on every Player, including remote copies, but only
                // runs OnDragonEvent when that player is the local player and this client owns the
                // view. The float argument tells the event kind: 0 means death, -1 means a
                // Refusal, and a positive value is damage the whelp dealt.
                if (__instance is Player p)
                    view.Register<ZDOID, string, ZDOID, float>(DragonEvent, (long sender, ZDOID pet, string token, ZDOID target, float damage) => { if ((UnityEngine.Object)p == (UnityEngine.Object)Player.m_localPlayer && view.IsOwner()) Instance?.OnDragonEvent(sender, pet, token, target, damage); });
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(Character), "OnDeath")]
        private static class DragonDeathPatch
        {
            /// <summary>
            /// Only the client that owns the whelp reports its death, so each death produces one
            /// RPC. If the owner named by DragonOwner is not loaded in the scene, FindInstance
            /// gives null and nothing is sent.
            /// </summary>
            private static void Prefix(Character __instance)
            {
                if (!IsDragonWhelp(__instance)) return;
                var view = __instance.GetComponent<ZNetView>();
                if (!view.IsOwner()) return;
                var zdo = view.GetZDO();
                var ownerView = ZNetScene.instance.FindInstance(zdo.GetZDOID(DragonOwner))?.GetComponent<ZNetView>();
                // Sends target ZDOID.None with damage 0, which the handler reads as a death. The
                // whelp's token goes with it so the owner can match it against its current whelp.
                ownerView?.InvokeRPC(DragonEvent, __instance.GetZDOID(), zdo.GetString(DragonToken, ""), ZDOID.None, 0f);
            }
        }

        /// <summary>
        /// Measures how much health a whelp's hit actually removed and reports it to the whelp's
        /// owner.
        /// </summary>
        [HarmonyLib.HarmonyPatch(typeof(Character), "RPC_Damage")]
        private static class DragonStrikePatch
        {
            /// <summary>
            /// Saves the target's health before RPC_Damage runs, so the postfix can take the
            /// difference.
            /// </summary>
            private static void Prefix(Character __instance, out float __state) => __state = __instance.GetHealth();

            private static void Postfix(Character __instance, HitData hit, float __state)
            {
                Character attacker = hit.GetAttacker();
                // Only the client that owns the target reports the damage, which avoids counting
                // the same hit twice.
                if (!IsDragonWhelp(attacker) || !__instance.GetComponent<ZNetView>().IsOwner()) return;
                var owner = DragonKillOwner(attacker);
                // Health lost is clamped so overkill does not count. With 80 health before and 55
                // after, the amount is 25. If health ends at -10, it counts as 0 and the amount is
                // 80.
                float amount = Mathf.Max(0f, __state - Mathf.Max(0f, __instance.GetHealth()));
                // Nothing is sent without an owner, for a hit that removed no health, or for a
                // target EnemyHit rejects for that owner.
                if (owner == null || amount <= 0f || !EnemyHit(owner, __instance)) return;
                owner.GetComponent<ZNetView>().InvokeRPC(DragonEvent, attacker.GetZDOID(), attacker.GetComponent<ZNetView>().GetZDO().GetString(DragonToken, ""), __instance.GetZDOID(), amount);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifyAttack")]
        private static class DragonWhelpDamagePatch
        {
            /// <summary>
            /// Replaces the whelp's natural damage with a fixed total set by the owner.
            /// ApplyModifier(target / total) scales every damage type evenly. A 30-point hit with
            /// an owner value of 20 gets multiplied by about 0.667 and ends at 20.
            /// </summary>
            private static void Postfix(Character ___m_character, ref HitData hitData)
            {
                if (!IsDragonWhelp(___m_character)) return;
                var zdo = DragonKillOwner(___m_character)?.GetComponent<ZNetView>().GetZDO();
                float total = hitData.GetTotalDamage();
                if (total > 0f)
                    hitData.ApplyModifier(zdo != null ? Mathf.Clamp(zdo.GetFloat("oathbound.dragon.damage", 12f), 12f, DragonTree.MaxDamage) / total : 0f);
                // Stagger is multiplied by the owner's value clamped to the range 1 to MaxStagger.
                // Without an owner it stays unchanged.
                hitData.m_staggerMultiplier *= zdo != null ? Mathf.Clamp(zdo.GetFloat("oathbound.dragon.stagger", 1f), 1f, DragonTree.MaxStagger) : 1f;
            }
        }

        /// Soak and the rare Refusal.
        [HarmonyLib.HarmonyPatch(typeof(Character), "RPC_Damage")]
        private static class DragonGuardPatch
        {
            /// <summary>
            /// Runs only on the client that owns the whelp, before the hit is applied, so that
            /// changes to the hit reach the damage the game deals.
            /// </summary>
            private static void Prefix(Character __instance, HitData hit)
            {
                if (hit == null || !IsDragonWhelp(__instance)) return;
                var view = __instance.GetComponent<ZNetView>();
                if (view == null || !view.IsValid() || !view.IsOwner()) return;
                var zdo = view.GetZDO();
                // The owner must be a loaded Player object. Otherwise ownerView is null and the
                // next check returns.
                var ownerView = ZNetScene.instance.FindInstance(zdo.GetZDOID(DragonOwner))?.GetComponent<Player>()?.GetComponent<ZNetView>();
                var ownerZdo = ownerView?.GetZDO();
                // A whelp whose token differs from its owner's current token gets no soak and no
                // Refusal.
                if (ownerZdo == null || ownerZdo.GetString(DragonToken, "") != zdo.GetString(DragonToken, "")) return;
                // Soak is clamped to the range 0.4 to 1 and defaults to 1, which means no
                // reduction. A value of 0.7 lets 70% of the hit through.
                float soak = Mathf.Clamp(ownerZdo.GetFloat("oathbound.dragon.guard", 1f), 0.4f, 1f);
                if (soak < 1f) hit.ApplyModifier(soak);
                float stance = ownerZdo.GetFloat("oathbound.dragon.refusal", -1f);
                var whelp = __instance.GetComponent<DragonWhelp>();
                // Refusal is armed only when the owner's stance value lies between -0.5 and 0.5.
                // The default of -1 leaves it off.
                if (stance < -0.5f || stance > 0.5f || whelp == null || __instance.GetHealth() <= 0f) return;
                // Refusal has a 10 second cooldown per whelp, timed from RefusedAt. It only fires
                // when the hit's total, already reduced by soak, would take all the whelp's
                // current health.
                if (Time.unscaledTime - whelp.RefusedAt < 10f || hit.GetTotalDamage() < __instance.GetHealth()) return;
                whelp.RefusedAt = Time.unscaledTime;
                hit.ApplyModifier(0f);
                // The hit is cancelled and the whelp is set to half its maximum health, with a
                // floor of 1. A whelp with 200 maximum health goes to 100.
                __instance.SetHealth(Mathf.Max(1f, __instance.GetMaxHealth() * 0.5f));
                // The damage argument -1 tells the owner's handler that a Refusal happened.
                ownerView.InvokeRPC(DragonEvent, __instance.GetZDOID(), zdo.GetString(DragonToken, ""), ZDOID.None, -1f);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(Player), "Load")]
        private static class DragonLoadPatch
        {
            /// <summary>
            /// Stows the dragon before the game loads this player's data. This only happens when
            /// the player is the one the plugin tracks.
            /// </summary>
            private static void Prefix(Player __instance)
            {
                if (Instance?._player == __instance) Instance.StowDragon();
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifyRunStaminaDrain")]
        private static class DragonRunPatch
        {
            /// <summary>
            /// Run drain is first cut by the tree fraction: a Run value of 0.2 turns a drain of 10
            /// into 8. With dg_chase_free, it then becomes 0 until _dragonChaseUntil passes.
            /// </summary>
            private static void Postfix(Character ___m_character, ref float drain)
            {
                var state = ActiveState(___m_character, "dragonsworn");
                if (state == null || drain <= 0f) return;
                drain *= 1f - DragonTree.Value(state, Bonus.Run);
                if (state.Has("dg_chase_free") && Time.unscaledTime < Instance._dragonChaseUntil) drain = 0f;
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifySneakStaminaUsage")]
        private static class DragonSneakPatch
        {
            /// <summary>
            /// Sneak stamina is cut by the Sneak tree fraction. Zero or negative usage is left
            /// alone.
            /// </summary>
            private static void Postfix(Character ___m_character, ref float staminaUse)
            {
                var state = ActiveState(___m_character, "dragonsworn");
                if (state != null && staminaUse > 0f) staminaUse *= 1f - DragonTree.Value(state, Bonus.Sneak);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifyDodgeStaminaUsage")]
        private static class DragonDodgePatch
        {
            /// <summary>
            /// Dodge cost follows the same order as run drain. The tree cut comes first, then the
            /// chase window sets the cost to 0.
            /// </summary>
            private static void Postfix(Character ___m_character, ref float staminaUse)
            {
                var state = ActiveState(___m_character, "dragonsworn");
                if (state == null || staminaUse <= 0f) return;
                staminaUse *= 1f - DragonTree.Value(state, Bonus.Dodge);
                if (state.Has("dg_chase_free") && Time.unscaledTime < Instance._dragonChaseUntil) staminaUse = 0f;
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifyJumpStaminaUsage")]
        private static class DragonJumpPatch
        {
            /// <summary>
            /// Jump stamina is cut by the Jump tree fraction.
            /// </summary>
            private static void Postfix(Character ___m_character, ref float staminaUse)
            {
                var state = ActiveState(___m_character, "dragonsworn");
                if (state != null && staminaUse > 0f) staminaUse *= 1f - DragonTree.Value(state, Bonus.Jump);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifyAttackStaminaUsage")]
        private static class DragonBowCostPatch
        {
            /// <summary>
            /// The attack cost cut applies only when the held weapon's skill type passes
            /// IsDragonBow. The hook's own skill is not used here.
            /// </summary>
            private static void Postfix(Character ___m_character, ref float staminaUse)
            {
                var state = ActiveState(___m_character, "dragonsworn");
                var weapon = (___m_character as Humanoid)?.GetCurrentWeapon();
                if (state != null && weapon != null && IsDragonBow(weapon.m_shared.m_skillType) && staminaUse > 0f) staminaUse *= 1f - DragonTree.Value(state, Bonus.AttackCost);
            }
        }

        /// The bow's own work: the ceiling shot.
        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifyAttack")]
        private static class DragonShotPatch
        {
            /// <summary>
            /// Whelps are excluded so that their fixed damage is not raised again. Hits with no
            /// damage are skipped.
            /// </summary>
            private static void Postfix(Character ___m_character, Skills.SkillType skill, ref HitData hitData)
            {
                var state = IsDragonWhelp(___m_character) ? null : ActiveState(___m_character, "dragonsworn");
                if (state == null || !IsDragonBow(skill) || hitData.GetTotalDamage() <= 0f) return;
                var tuning = new DragonTuning(state);
                // All damage types are multiplied. A CeilingShot of 0.3 turns 50 into 65, but only
                // while AtCeiling holds.
                if (tuning.CeilingShot > 0f && Instance.AtCeiling()) hitData.m_damage.Modify(1f + tuning.CeilingShot);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifyStaminaRegen")]
        private static class DragonStaminaPatch
        {
            /// <summary>
            /// The bonuses multiply together. A Regen value of 0.1 with dg_over_calm at the ceiling
            /// gives 1.1 × 1.25 = 1.375.
            /// </summary>
            private static void Postfix(Character ___m_character, ref float staminaMultiplier)
            {
                var state = ActiveState(___m_character, "dragonsworn");
                if (state == null) return;
                staminaMultiplier *= 1f + DragonTree.Value(state, Bonus.Regen);
                if (state.Has("dg_over_calm") && Instance.AtCeiling()) staminaMultiplier *= 1.25f;
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifyHealthRegen")]
        private static class DragonHealthPatch
        {
            private static void Postfix(Character ___m_character, ref float regenMultiplier)
            {
                var state = ActiveState(___m_character, "dragonsworn");
                // Health regen is raised by the Health tree fraction: a value of 0.2 multiplies it
                // by 1.2.
                if (state != null) regenMultiplier *= 1f + DragonTree.Value(state, Bonus.Health);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(Character), "AddStaggerDamage")]
        private static class DragonStaggerPatch
        {
            /// <summary>
            /// Scales incoming stagger before the game adds it. A Stagger value of 0.25 keeps 75%
            /// of it.
            /// </summary>
            private static void Prefix(Character __instance, ref float damage)
            {
                var state = ActiveState(__instance, "dragonsworn");
                if (state != null && damage > 0f) damage *= 1f - DragonTree.Value(state, Bonus.Stagger);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifyFallDamage")]
        private static class DragonFallPatch
        {
            private static void Postfix(Character ___m_character, ref float damage)
            {
                var state = ActiveState(___m_character, "dragonsworn");
                // Fall damage is cancelled entirely with dg_over_fall, but only while AtCeiling
                // holds.
                if (state != null && damage > 0f && state.Has("dg_over_fall") && Instance.AtCeiling()) damage = 0f;
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(Character), "RPC_Damage")]
        private static class DragonFrostPatch
        {
            /// <summary>
            /// Only frost is reduced, and only when the hit carries some. Clamp01 keeps the factor
            /// between 0 and 1, so a bonus of 1 or more removes the frost instead of turning it
            /// negative.
            /// </summary>
            private static void Prefix(Character __instance, HitData hit)
            {
                if (hit == null || hit.m_damage.m_frost <= 0f) return;
                var state = ActiveState(__instance, "dragonsworn");
                if (state == null) return;
                float bonus = DragonTree.Value(state, Bonus.Frost);
                if (bonus > 0f) hit.m_damage.m_frost *= Mathf.Clamp01(1f - bonus);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(Character), "Damage")]
        private static class DragonMarkPatch
        {
            /// <summary>
            /// Runs on the attacker's side in Character.Damage. The attacker must be a dragonsworn
            /// player, the hit must have a skill, and EnemyHit must accept the target for the local
            /// player. Tuning and mark fields come from the plugin's own state.
            /// </summary>
            private static void Prefix(Character __instance, HitData hit)
            {
                var p = Instance;
                var attacker = hit?.GetAttacker() as Player;
                if (p == null || hit == null || attacker == null || ActiveState(attacker, "dragonsworn") == null || hit.m_skill == Skills.SkillType.None || !EnemyHit(Player.m_localPlayer, __instance)) return;
                var tuning = new DragonTuning(p._state);
                // The mark bonus applies only to the ZDOID stored in _dragonMark, and only before
                // _dragonMarkUntil.
                if (p._state.Has("dg_mark") && p._dragonMark == __instance.GetZDOID() && Time.unscaledTime < p._dragonMarkUntil) hit.ApplyModifier(tuning.MarkBonus);
                if (!p._state.Has("dg_hoar") || !p.Rimed(__instance)) return;
                hit.ApplyModifier(tuning.RimeAmp);
                // Multipliers stack. A rimed target gets RimeAmp, and with RimeShatters at one
                // third health or less it also gets ×1.4. A 300-health target shatters at 100
                // health, but not at 101.
                if (tuning.RimeShatters && __instance.GetMaxHealth() > 0f && __instance.GetHealth() <= __instance.GetMaxHealth() / 3f)
                {
                    hit.ApplyModifier(1.4f);
                    // Shattering removes the rime effect, so one rime can shatter a target only
                    // once.
                    __instance.GetSEMan().RemoveStatusEffect(DragonRime.Hash, quiet: true);
                    p.Notify("Shatter.");
                }
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifyAttack")]
        private static class HighlanderHeftPatch
        {
            /// <summary>
            /// This patch leaves the hit unchanged. It reports melee Swords attacks made with a
            /// greatsword by a highlander to the martial tracker, with the current time.
            /// </summary>
            private static void Postfix(Character ___m_character, Skills.SkillType skill, HitData hitData)
            {
                var state = ActiveState(___m_character, "highlander");
                if (state == null || !WieldsGreatsword(___m_character) || skill != Skills.SkillType.Swords || hitData.m_ranged) return;
                Instance._martial.OnAttack(state, Time.unscaledTime);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(Character), "Heal")]
        private static class MortalWoundPatch
        {
            /// <summary>
            /// Returning false skips the heal. The block applies only to non-player characters
            /// whose view this client owns, and only when the local player's class is highlander or
            /// breaker. The martial tracker decides by the target's ZDOID string.
            /// </summary>
            private static bool Prefix(Character __instance, float hp)
            {
                var p = Instance;
                if (p == null || !p.enabled || !p.CanProgress || hp <= 0f || __instance is Player) return true;
                var state = p._state;
                if (state.ClassId != "highlander" && state.ClassId != "breaker") return true;
                var view = __instance.GetComponent<ZNetView>();
                if (view == null || !view.IsValid() || !view.IsOwner()) return true;
                return !p._martial.Denied(__instance.GetZDOID().ToString(), Time.unscaledTime);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(Character), "AddPushbackForce")]
        private static class MartialPushbackPatch
        {
            /// <summary>
            /// Only the local player's pushback is considered. For a highlander, pushback is
            /// skipped when ResolveUnpushed returns true. For a breaker, it is skipped when Unmoved
            /// returns true. Any other class, or no martial state, keeps normal pushback.
            /// </summary>
            private static bool Prefix(Character __instance)
            {
                var p = Instance;
                if (p == null || !p.enabled || __instance != Player.m_localPlayer) return true;
                var state = MartialState(__instance);
                if (state == null) return true;
                double now = Time.unscaledTime;
                if (state.ClassId == "highlander") return !p._martial.ResolveUnpushed(state, now);
                return state.ClassId != "breaker" || !p._martial.Unmoved(state);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(Character), "Awake")]
        private static class HunterAwakePatch
        {
            /// <summary>
            /// Works like the dragon Awake patch, with HunterCompanion and HunterEvent. It uses the
            /// same float meanings: 0 for death, -1 for a Rally, and a positive value for damage.
            /// </summary>
            private static void Postfix(Character __instance)
            {
                var view = __instance.GetComponent<ZNetView>();
                if (view == null || !view.IsValid()) return;
                if (IsHunterPet(__instance) && __instance.GetComponent<HunterCompanion>() == null)
                    __instance.gameObject.AddComponent<HunterCompanion>();
                if (__instance is Player p)
                    view.Register<ZDOID, string, ZDOID, float>(HunterEvent, (long sender, ZDOID pet, string token, ZDOID target, float damage) => { if ((UnityEngine.Object)p == (UnityEngine.Object)Player.m_localPlayer && view.IsOwner()) Instance?.OnHunterEvent(sender, pet, token, target, damage); });
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(Character), "OnDeath")]
        private static class HunterDeathPatch
        {
            /// <summary>
            /// Only the pet's owning client sends the death event, and only if the owner named by
            /// HunterOwner is loaded.
            /// </summary>
            private static void Prefix(Character __instance)
            {
                if (!IsHunterPet(__instance)) return;
                var view = __instance.GetComponent<ZNetView>();
                if (!view.IsOwner()) return;
                var zdo = view.GetZDO();
                var ownerView = ZNetScene.instance.FindInstance(zdo.GetZDOID(HunterOwner))?.GetComponent<ZNetView>();
                ownerView?.InvokeRPC(HunterEvent, __instance.GetZDOID(), zdo.GetString(HunterToken, ""), ZDOID.None, 0f);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(Character), "RPC_Damage")]
        private static class HunterBitePatch
        {
            /// <summary>
            /// Saves the target's health before damage, so the postfix can measure the health lost.
            /// </summary>
            private static void Prefix(Character __instance, out float __state) => __state = __instance.GetHealth();

            private static void Postfix(Character __instance, HitData hit, float __state)
            {
                Character attacker = hit.GetAttacker();
                if (!IsHunterPet(attacker) || !__instance.GetComponent<ZNetView>().IsOwner()) return;
                var owner = HunterKillOwner(attacker);
                // Overkill is clamped the same way as for the whelp. A target at 40 health that
                // ends at -5 counts as 40.
                float amount = Mathf.Max(0f, __state - Mathf.Max(0f, __instance.GetHealth()));
                if (owner == null || amount <= 0f || !EnemyHit(owner, __instance)) return;
                owner.GetComponent<ZNetView>().InvokeRPC(HunterEvent, attacker.GetZDOID(), attacker.GetComponent<ZNetView>().GetZDO().GetString(HunterToken, ""), __instance.GetZDOID(), amount);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(Character), "Damage")]
        private static class HunterPackPatch
        {
            /// <summary>
            /// Pack bonuses apply on the attacker's side, for a hunter player hitting a target that
            /// EnemyHit accepts.
            /// </summary>
            private static void Prefix(Character __instance, HitData hit)
            {
                var p = Instance;
                var attacker = hit.GetAttacker() as Player;
                if (p == null || attacker == null || ActiveState(attacker, "hunter") == null || hit.m_skill == Skills.SkillType.None || !EnemyHit(Player.m_localPlayer, __instance)) return;
                var tuning = new HunterTuning(p._state);
                // The marked target gets MarkBonus until _hunterMarkUntil. With MarkStaggers, the
                // hit's stagger is also multiplied by 1.5.
                if (p._state.Has("h_pack") && p._hunterMark == __instance.GetZDOID() && Time.unscaledTime < p._hunterMarkUntil)
                {
                    hit.ApplyModifier(tuning.MarkBonus);
                    if (tuning.MarkStaggers) hit.m_staggerMultiplier *= 1.5f;
                }
                // With LooseOnShot, a bow or crossbow hit on a living target sets the living
                // current pet onto that target.
                if (!tuning.LooseOnShot || (hit.m_skill != Skills.SkillType.Bows && hit.m_skill != Skills.SkillType.Crossbows) || __instance.GetHealth() <= 0f) return;
                var pet = p.CurrentHunterPet();
                if (pet == null || pet.GetHealth() <= 0f) return;
                p.SetUponHunter(attacker, pet, __instance, tuning, false);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifyAttack")]
        private static class HunterDamagePatch
        {
            /// <summary>
            /// Pet damage is rescaled to the owner's clamped value in the same way as the whelp,
            /// except the default and floor are 10. With no owner, the pet's hits are zeroed.
            /// </summary>
            private static void Postfix(Character ___m_character, ref HitData hitData)
            {
                if (!IsHunterPet(___m_character)) return;
                var zdo = HunterKillOwner(___m_character)?.GetComponent<ZNetView>().GetZDO();
                float total = hitData.GetTotalDamage();
                if (total > 0f) hitData.ApplyModifier(zdo != null ? Mathf.Clamp(zdo.GetFloat("oathbound.hunter.damage", 10f), 10f, HunterTree.MaxDamage) / total : 0f);
                hitData.m_staggerMultiplier *= zdo != null ? Mathf.Clamp(zdo.GetFloat("oathbound.hunter.stagger", 1f), 1f, HunterTree.MaxStagger) : 1f;
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(Character), "RPC_Damage")]
        private static class HunterGuardPatch
        {
            /// <summary>
            /// Works like the whelp guard on the owning client. Soak is clamped to the range 0.45
            /// to 1, and the Rally stance must lie between -0.5 and 0.5.
            /// </summary>
            private static void Prefix(Character __instance, HitData hit)
            {
                if (hit == null || !IsHunterPet(__instance)) return;
                var view = __instance.GetComponent<ZNetView>();
                if (view == null || !view.IsValid() || !view.IsOwner()) return;
                var zdo = view.GetZDO();
                var ownerView = ZNetScene.instance.FindInstance(zdo.GetZDOID(HunterOwner))?.GetComponent<Player>()?.GetComponent<ZNetView>();
                var ownerZdo = ownerView?.GetZDO();
                if (ownerZdo == null || ownerZdo.GetString(HunterToken, "") != zdo.GetString(HunterToken, "")) return;
                float soak = Mathf.Clamp(ownerZdo.GetFloat("oathbound.hunter.guard", 1f), 0.45f, 1f);
                if (soak < 1f) hit.ApplyModifier(soak);
                float stance = ownerZdo.GetFloat("oathbound.hunter.rally", -1f);
                var companion = __instance.GetComponent<HunterCompanion>();
                if (stance < -0.5f || stance > 0.5f || companion == null || __instance.GetHealth() <= 0f) return;
                // Rally has a 10 second cooldown timed from RalliedAt, and fires only when the hit
                // would take all the pet's current health.
                if (Time.unscaledTime - companion.RalliedAt < 10f || hit.GetTotalDamage() < __instance.GetHealth()) return;
                companion.RalliedAt = Time.unscaledTime;
                hit.ApplyModifier(0f);
                // The hit is cancelled and the pet drops to half its maximum health, with a floor
                // of 1. The -1 sent next reports the Rally to the owner.
                __instance.SetHealth(Mathf.Max(1f, __instance.GetMaxHealth() * 0.5f));
                ownerView.InvokeRPC(HunterEvent, __instance.GetZDOID(), zdo.GetString(HunterToken, ""), ZDOID.None, -1f);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(CharacterDrop), "GenerateDropList")]
        private static class HunterLootPatch
        {
            /// <summary>
            /// Companions drop nothing: the result is replaced with an empty list and the original
            /// method is skipped.
            /// </summary>
            private static bool Prefix(CharacterDrop __instance, ref List<KeyValuePair<GameObject, int>> __result)
            {
                if (!IsOathboundCompanion(__instance.GetComponent<Character>())) return true;
                __result = new List<KeyValuePair<GameObject, int>>();
                return false;
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(Procreation), "Procreate")]
        private static class HunterBreedingPatch
        {
            /// <summary>
            /// Returning false stops companions from breeding. Other creatures breed as usual.
            /// </summary>
            private static bool Prefix(Procreation __instance) => !IsOathboundCompanion(__instance.GetComponent<Character>());
        }

        [HarmonyLib.HarmonyPatch(typeof(Tameable), "RPC_Command")]
        private static class HunterCommandPatch
        {
            /// <summary>
            /// The tame command RPC is skipped for companions, so they ignore that command.
            /// </summary>
            private static bool Prefix(Tameable __instance) => !IsOathboundCompanion(__instance.GetComponent<Character>());
        }

        [HarmonyLib.HarmonyPatch(typeof(Player), "Load")]
        private static class HunterLoadPatch
        {
            /// <summary>
            /// Stows the hunter pet before the tracked player's data loads.
            /// </summary>
            private static void Prefix(Player __instance)
            {
                if (Instance?._player == __instance) Instance.StowHunter();
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifyRunStaminaDrain")]
        private static class HunterRunPatch
        {
            /// <summary>
            /// Three steps apply in order. With a drain of 10 and a Run value of 0.2, the drain
            /// becomes 8. If HoundNear(15f) holds, it becomes 6. During the chase window it becomes
            /// 0.
            /// </summary>
            private static void Postfix(Character ___m_character, ref float drain)
            {
                var state = ActiveState(___m_character, "hunter");
                if (state == null || drain <= 0f) return;
                drain *= 1f - HunterTree.Value(state, Bonus.Run);
                if (state.Has("h_end_pack") && Instance.HoundNear(15f)) drain *= 0.75f;
                if (state.Has("h_chase_give") && Time.unscaledTime < Instance._hunterChaseUntil) drain = 0f;
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifySneakStaminaUsage")]
        private static class HunterSneakPatch
        {
            /// <summary>
            /// The Sneak tree cut comes first, then a further 25% cut when HoundNear(15f) holds
            /// with h_end_pack.
            /// </summary>
            private static void Postfix(Character ___m_character, ref float staminaUse)
            {
                var state = ActiveState(___m_character, "hunter");
                if (state == null || staminaUse <= 0f) return;
                staminaUse *= 1f - HunterTree.Value(state, Bonus.Sneak);
                if (state.Has("h_end_pack") && Instance.HoundNear(15f)) staminaUse *= 0.75f;
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifyDodgeStaminaUsage")]
        private static class HunterDodgePatch
        {
            /// <summary>
            /// The Dodge tree cut comes first. With h_chase_give, the cost becomes 0 until
            /// _hunterChaseUntil passes.
            /// </summary>
            private static void Postfix(Character ___m_character, ref float staminaUse)
            {
                var state = ActiveState(___m_character, "hunter");
                if (state == null || staminaUse <= 0f) return;
                staminaUse *= 1f - HunterTree.Value(state, Bonus.Dodge);
                if (state.Has("h_chase_give") && Time.unscaledTime < Instance._hunterChaseUntil) staminaUse = 0f;
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifyJumpStaminaUsage")]
        private static class HunterJumpPatch
        {
            /// <summary>
            /// Jump stamina is cut by the Jump tree fraction.
            /// </summary>
            private static void Postfix(Character ___m_character, ref float staminaUse)
            {
                var state = ActiveState(___m_character, "hunter");
                if (state != null && staminaUse > 0f) staminaUse *= 1f - HunterTree.Value(state, Bonus.Jump);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifySwimStaminaUsage")]
        private static class HunterSwimPatch
        {
            /// <summary>
            /// Swim stamina is cut by the Swim tree fraction.
            /// </summary>
            private static void Postfix(Character ___m_character, ref float staminaUse)
            {
                var state = ActiveState(___m_character, "hunter");
                if (state != null && staminaUse > 0f) staminaUse *= 1f - HunterTree.Value(state, Bonus.Swim);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifyAttackStaminaUsage")]
        private static class HunterBowCostPatch
        {
            /// <summary>
            /// The attack cost cut applies only when the held weapon's skill type passes
            /// IsHunterBow.
            /// </summary>
            private static void Postfix(Character ___m_character, ref float staminaUse)
            {
                var state = ActiveState(___m_character, "hunter");
                var weapon = (___m_character as Humanoid)?.GetCurrentWeapon();
                if (state != null && weapon != null && IsHunterBow(weapon.m_shared.m_skillType) && staminaUse > 0f) staminaUse *= 1f - HunterTree.Value(state, Bonus.AttackCost);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifyAttack")]
        private static class HunterShotPatch
        {
            /// <summary>
            /// Pets are excluded. A hunter's bow hit is multiplied by 1 plus the Damage value, so
            /// 0.15 turns 40 into 46.
            /// </summary>
            private static void Postfix(Character ___m_character, Skills.SkillType skill, ref HitData hitData)
            {
                var state = IsHunterPet(___m_character) ? null : ActiveState(___m_character, "hunter");
                if (state == null || !IsHunterBow(skill) || hitData.GetTotalDamage() <= 0f) return;
                hitData.m_damage.Modify(1f + HunterTree.Value(state, Bonus.Damage));
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(SEMan), "ModifyStaminaRegen")]
        private static class HunterStaminaPatch
        {
            /// <summary>
            /// With h_share_wind, regen gets a further ×1.25 until _hunterBiteUntil passes. This
            /// stacks with the Regen tree bonus.
            /// </summary>
            private static void Postfix(Character ___m_character, ref float staminaMultiplier)
            {
                var state = ActiveState(___m_character, "hunter");
                if (state == null) return;
                staminaMultiplier *= 1f + HunterTree.Value(state, Bonus.Regen);
                if (state.Has("h_share_wind") && Time.unscaledTime < Instance._hunterBiteUntil) staminaMultiplier *= 1.25f;
            }
        }
    }
}
