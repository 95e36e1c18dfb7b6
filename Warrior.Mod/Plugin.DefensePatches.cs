/*
 * Hooks the game's combat, movement, sleep, spawn and death methods through Harmony so that each
 * player's class progression changes native behaviour. Most patches look up the progression with
 * ActiveState, pass the event to a core system (_combat, _defense, _martial, _vikings), and write
 * the returned multiplier, refund or heal back into the native arguments or results. When a hit is
 * credited to an attacker owned by another client, it is sent to that client through named RPCs.
 * Those RPCs are registered in Character.Awake postfixes, and their handlers first check that the
 * sender owns the target. Incoming damage is routed by a transpiler on ApplyDamage into Resolve,
 * which lets the defense system absorb the hit, share it with a pet or redirect it. Blood moon
 * patches scale AI sight, player noise and star chance while the plugin flags the event as active.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using BepInEx;
using Jotunn.Managers;
using Jotunn.Utils;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Warrior.Core;

namespace Warrior.Mod
{
    public sealed partial class Plugin : BaseUnityPlugin
    {
        private sealed partial class Vfx
        {
            internal Vfx(float scale, params string[] names)
            {
                // The scale is kept so that Play passes Create the same scale that EffectListOf
                // was built with.
                _scale = scale;
                _list = EffectListOf(scale, names);
            }
            internal bool Ready
            {
                get { return Resolved(_list); }
            }
            /// <summary>
            /// Spawns the effects with no parent, the stored scale and variant -1; the owner's
            /// ZDOID is attached when a player is given, otherwise ZDOID.None.
            /// </summary>
            internal void Play(Vector3 position, Quaternion rotation, Player owner = null)
            {
                _list.Create(position, rotation, null, _scale, -1,
                    owner != null ? owner.GetZDOID() : ZDOID.None);
            }
        }
        /// <summary>
        /// A temporary point light that destroys its own GameObject when its time runs out, dimming
        /// linearly over the last _fade seconds; it uses unscaled time, so time scaling neither
        /// stretches nor shortens it.
        /// </summary>
        private sealed class AbilityGlow : MonoBehaviour
        {
            private Light _light;
            private float _until, _peak, _fade;
            /// <summary>
            /// Must be called once right after the component is added: until then _light is null,
            /// and the first Update destroys the object.
            /// </summary>
            internal void Configure(float seconds, float range, float intensity, Color color, float fade)
            {
                _light = gameObject.AddComponent<Light>();
                _light.type = LightType.Point;
                _light.color = color;
                _light.range = range;
                _light.shadows = LightShadows.None;
                _light.intensity = intensity;
                _peak = intensity;
                // When fade is zero or less it falls back to half the duration, then it is clamped
                // to between 0.05 and the duration. Example: seconds 2 with fade 0 gives 1;
                // seconds 2 with fade 5 gives 2; seconds 0.02 gives 0.05.
                _fade = Mathf.Clamp(fade > 0f ? fade : seconds * 0.5f, 0.05f, Mathf.Max(0.05f, seconds));
                _until = Time.unscaledTime + seconds;
            }
            void Update()
            {
                // If the light was removed or Configure never ran, the glow cleans up instead of
                // throwing.
                if (_light == null) { Destroy(gameObject); return; }
                float left = _until - Time.unscaledTime;
                if (left <= 0f) { Destroy(gameObject); return; }
                // Full brightness holds while at least _fade seconds remain, then falls off.
                // Example: peak 3, fade 1, 0.25 s left gives intensity 0.75.
                _light.intensity = _peak * Mathf.Clamp01(left / _fade);
            }
        }
        private sealed class VfxSpend
        {
            internal float Window;
            internal int Count;
        }

        /// <summary>
        /// Marks a player as loading for the duration of Player.Load. The finalizer runs even when
        /// Load throws, so a player is never left in LoadingEquipment.
        /// </summary>
        [HarmonyPatch(typeof(Player), nameof(Player.Load))]
        private static class EquipmentLoadPatch
        {
            private static void Prefix(Player __instance) { LoadingEquipment.Add(__instance); }
            private static void Finalizer(Player __instance) { LoadingEquipment.Remove(__instance); }
        }
        [HarmonyPatch(typeof(Character), nameof(Character.RPC_Damage))]
        private static class BerserkerBloodPatch
        {
            // Base melee RPCs have no effectiveness return. Keep native damage
            // uninterrupted and bookkeep the already validated HP delta.
            private static void Prefix(Character __instance, out float __state)
            {
                // Health before the native damage is applied; the postfix compares it against the
                // health afterwards.
                __state = __instance.GetHealth();
            }
            private static void Postfix(Character __instance, HitData hit, float __state)
            {
                Player source = hit.GetAttacker() as Player;
                // Counts only a melee Axes hit by a player, on a target this client owns, that
                // lowered health, with the after value clamped at zero, and was an enemy hit.
                // Example: 50 to 38 qualifies, while 50 to 50 (fully blocked) does not.
                if (source == null || !__instance.GetComponent<ZNetView>().IsOwner() ||
                    hit.m_ranged || hit.m_skill != Skills.SkillType.Axes || __state <= Mathf.Max(0f, __instance.GetHealth()) ||
                    !EnemyHit(source, __instance)) return;
                // Sent on the attacker's view, so the client that owns the attacker receives the
                // target id and runs the berserker handler.
                source.GetComponent<ZNetView>().InvokeRPC("Oathbound_BerserkerHit_1", __instance.GetZDOID());
            }
        }
        [HarmonyPatch(typeof(Character), nameof(Character.Awake))]
        private static class BerserkerRpcPatch
        {
            private static void Postfix(Character __instance)
            {
                // Registration happens only on player objects, once per Awake, and the closure
                // keeps this player and its view.
                Player player = __instance as Player;
                if (player == null) return;
                ZNetView view = player.GetComponent<ZNetView>();
                if (view == null || !view.IsValid()) return;
                view.Register("Oathbound_BerserkerHit_1", (long sender, ZDOID id) =>
                {
                    Progression attacker = MartialState(player);
                    Character target = ZNetScene.instance.FindInstance(id)?.GetComponent<Character>();
                    // The heal applies only on the attacker's owning client, for the berserker
                    // class, within 12 m, and only when the sender owns the target ZDO. This means
                    // only the client that actually applied the damage can trigger it.
                    if (!view.IsOwner() || attacker?.ClassId != "berserker" || target == null ||
                        target.GetComponent<ZNetView>().GetZDO().GetOwner() != sender ||
                        !EnemyHit(player, target) || Vector3.Distance(player.transform.position,
                        target.transform.position) > 12f) return;
                    // OnBloodHit decides the heal from the current time and health percentage; a
                    // heal is applied only when it returns a positive amount.
                    float recovered = Instance._martial.OnBloodHit(attacker, Time.unscaledTime,
                        player.GetHealthPercentage());
                    if (recovered > 0f) player.Heal(recovered, false);
                });
            }
        }
        [HarmonyPatch(typeof(BaseAI), nameof(BaseAI.CanSeeTarget), typeof(Transform), typeof(Vector3), typeof(float), typeof(float), typeof(bool), typeof(bool), typeof(Character))]
        private static class BloodMoonSight
        {
            /// <summary>
            /// Runs before the native check and widens the AI's view only when the target is a
            /// player during an active blood moon.
            /// </summary>
            private static void Prefix(ref float viewRange, ref float viewAngle, Character target)
            {
                float sense = Instance != null && Instance._bloodMoonActive &&
                    target != null && target.IsPlayer() ? Instance._bloodMoonSenseNow : 1f;
                // Multipliers of 1 or less are ignored, so the blood moon never narrows sight.
                if (sense <= 1f) return;
                viewRange *= sense;
                // Example: sense 1.5 turns range 20 and angle 90 into 30 and 135; an angle of 150
                // becomes 180 because of the cap.
                viewAngle = Mathf.Min(180f, viewAngle * sense);
            }
        }
        [HarmonyPatch(typeof(Character), nameof(Character.GetNoiseRange))]
        private static class BloodMoonNoise
        {
            private static void Postfix(Character __instance, ref float __result)
            {
                // A silent player (result 0) stays silent; only existing noise from players is
                // amplified.
                if (Instance == null || !Instance._bloodMoonActive || __result <= 0f ||
                    !__instance.IsPlayer()) return;
                __result *= Instance._bloodMoonSenseNow;
            }
        }
        [HarmonyPatch(typeof(SpawnSystem), nameof(SpawnSystem.GetLevelUpChance), typeof(Vector3), typeof(float))]
        private static class BloodMoonStars
        {
            private static void Postfix(ref float __result)
            {
                if (Instance == null || !Instance._bloodMoonActive || __result <= 0f) return;
                // The chance is capped at 100. Example: a 20 chance with multiplier 2 becomes 40,
                // and 70 becomes 100.
                __result = Mathf.Min(100f, __result * Instance._bloodMoonStarNow);
            }
        }
        [HarmonyPatch(typeof(Bed), nameof(Bed.CheckEnemies))]
        private static class BloodMoonSleep
        {
            private static bool Prefix(Player human, ref bool __result)
            {
                // Outside the lock the native enemy check runs unchanged.
                if (!BloodMoonSleepLocked()) return true;
                __result = false;
                if (human != null) human.Message(MessageHud.MessageType.Center,
                    "You cannot sleep while the blood moon is still rising.");
                // Skips the native check, reports enemies as present (false), and shows the player
                // a center message.
                return false;
            }
        }

        /// <summary>
        /// Per-target damage-over-time record. ClassId and Talent default to empty strings rather
        /// than null, and Remaining starts at 3.
        /// </summary>
        private sealed class Bleed
        {
            internal Character Target;
            internal float TickDamage, NextTick;
            internal bool Fire;
            internal string ClassId = "";
            internal string Talent = "";
            internal int Remaining = 3;
        }
        [HarmonyPatch(typeof(Character), nameof(Character.Jump))]
        private static class AirStepPatch
        {
            // Admission is captured on the input jump, not on the first frame
            // after takeoff. Replays the engine's own impulse through ForceJump
            // (no duplicate state machine).
            private static void Prefix(Character __instance, out bool __state)
            {
                // Admission is judged before the native Jump runs: only the local player,
                // airborne, not swimming, dead, encumbered, dodging, attacking, knocked back,
                // staggering, teleporting, in a cutscene, grappling or behind blocking UI.
                __state = __instance == Player.m_localPlayer && !__instance.IsOnGround() &&
                    !__instance.IsSwimming() && !__instance.IsDead() && !__instance.IsEncumbered() &&
                    !__instance.InDodge() && !__instance.InAttack() && !__instance.IsKnockedBack() &&
                    !__instance.IsStaggering() && !__instance.IsTeleporting() && !__instance.InCutscene() && !Plugin.BlocksInput &&
                    !GrapplingPoint.m_localGrappler;
            }
            private static void Postfix(Character __instance, bool __state)
            {
                // Only a valkyrie gets the air step, and TryAirStep decides whether this jump may
                // use it.
                Progression state = __state ? ActiveState(__instance, "valkyrie") : null;
                if (state == null || !Instance._vikings.TryAirStep(state)) return;
                Vector3 velocity = __instance.GetComponent<Rigidbody>().linearVelocity;
                // Keeps horizontal speed and any faster upward speed. Example: with jumpForce 8, a
                // fall at y -4 becomes 8, while y 10 stays 10.
                velocity.y = Mathf.Max(velocity.y, __instance.m_jumpForce);
                // The flag is raised only around ForceJump, so AirStepCostPatch can skip OnJump
                // for this replay; finally clears it even when ForceJump throws.
                Instance._airStepInProgress = true;
                try { __instance.ForceJump(velocity, true); }
                finally { Instance._airStepInProgress = false; }
                // Weightless talents add a 3 second window measured in unscaled time.
                if (Instance._vikings.Weightless(state))
                    Instance._weightlessUntil = Time.unscaledTime + 3f;
            }
        }
        [HarmonyPatch(typeof(Player), nameof(Player.OnJump))]
        private static class AirStepCostPatch
        {
            // OnJump runs for every local jump; only the armed air-step replay skips it.
            private static bool Prefix(Player __instance)
            {
                // Returns false, which skips OnJump, only for the local player while the flag is
                // set; a null Instance yields null, which is not true, so OnJump runs.
                return __instance != Player.m_localPlayer || Instance?._airStepInProgress != true;
            }
        }
        /// <summary>
        /// Holds the UI references for one class entry: its rect, three images, two text fields and
        /// the class definition it shows.
        /// </summary>
        private sealed class ClassRow
        {
            internal RectTransform Rect;
            internal Image Background, Icon, Accent;
            internal TMP_Text Name, Status;
            internal ClassDefinition Definition;
        }
        [HarmonyPatch(typeof(Player), nameof(Player.GetTotalFoodValue))]
        private static class ClassResourceCapacityPatch
        {
            private static void Postfix(Player __instance, ref float hp, ref float stamina)
            {
                // Uses the plugin's current class id, so bonuses apply only to a player whose
                // progression ActiveState resolves for that class.
                Progression state = Instance == null ? null : ActiveState(__instance, Instance._state.ClassId);
                if (state == null) return;
                // Added to the food totals, so class resources raise the same maximums that food
                // does.
                hp += ClassResources.Health(state);
                stamina += ClassResources.Stamina(state);
            }
        }
        [HarmonyPatch(typeof(Humanoid), "BlockAttack")]
        private static class BlockTalentPatch
        {
            /// <summary>
            /// Blockable damage before the block; the postfix treats a smaller value afterwards as
            /// proof that something was actually absorbed.
            /// </summary>
            private static void Prefix(HitData hit, out float __state)
            { __state = hit.GetTotalBlockableDamage(); }
            private static void Postfix(Humanoid __instance, HitData hit, Character attacker, bool __result, float __state)
            {
                Progression state = ActiveState(__instance, "warrior");
                // The refund is given only for a successful warrior block against an enemy, with
                // stamina left, not staggered, and only when the block reduced blockable damage.
                if (state == null || !__result || !EnemyHit(__instance, attacker) ||
                    !__instance.HaveStamina(0.0f) || __instance.IsStaggering() ||
                    hit.GetTotalBlockableDamage() >= __state) return;
                // OnBlock returns the stamina refund for this moment; a positive refund also
                // triggers the shield pulse.
                float refund = Instance._combat.OnBlock(state, Time.unscaledTime);
                if (refund > 0f)
                {
                    __instance.AddStamina(refund);
                    Instance.ShieldPulse((Player)__instance, 4f, 20f);
                }
            }
        }
        [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyAttack))]
        private static class MeleeTalentPatch
        {
            /// <summary>
            /// The order matters. Riposte readiness is read before MeleeDamage and the critical
            /// roll, and the bleed uses the total after both multipliers. Example: 40 base with
            /// MeleeDamage 1.1 gives 44, and a critical makes it 66, which seeds the bleed.
            /// </summary>
            private static void Postfix(Character ___m_character, Skills.SkillType skill, ref HitData hitData)
            {
                Progression state = ActiveState(___m_character, "warrior");
                if (state == null || !IsMelee(skill) || hitData.m_ranged ||
                    hitData.GetTotalDamage() <= 0f) return;
                // The struck character comes from the collider's parents; with no collider there
                // is no target, so no critical and no riposte.
                Character target = hitData.m_hitCollider != null ?
                    hitData.m_hitCollider.GetComponentInParent<Character>() : null;
                bool enemy = target != null && target.GetHealth() > 0f && EnemyHit(___m_character, target);
                bool riposte = Instance._combat.IsRiposteReady(state, Time.unscaledTime);
                hitData.m_damage.Modify(Instance._combat.MeleeDamage(state, Time.unscaledTime));
                // Critical hits are rolled only against living enemy targets, using one random
                // value per hit.
                if (enemy && Instance._combat.IsCritical(state, Time.unscaledTime, UnityEngine.Random.value))
                { hitData.m_damage.Modify(1.5f); Instance.CriticalNotice(); }
                // A riposte does not bleed a target that is invincible while dodging.
                if (enemy && riposte && !target.IsDodgeInvincible())
                    Instance.BeginBleed(target, hitData.GetTotalDamage(), "riposte", 30f, 3);
                // The leverage talent adds 10% to stagger from warrior melee hits, whether or not
                // the target is an enemy.
                if (state.Has("leverage")) hitData.m_staggerMultiplier *= 1.1f;
            }
        }
        [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyRunStaminaDrain))]
        private static class RunTalentPatch
        {
            private static void Postfix(Character ___m_character, ref float drain)
            {
                Progression state = ActiveState(___m_character, "warrior");
                // Only positive drain is scaled, so zero or negative values from other sources
                // pass through unchanged.
                if (state != null && drain > 0f) drain *= Instance._combat.RunCost(state, Time.unscaledTime);
            }
        }
        [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyDodgeStaminaUsage))]
        private static class DodgeTalentPatch
        {
            /// <summary>
            /// The footwork talent makes dodges cost 5% less stamina.
            /// </summary>
            private static void Postfix(Character ___m_character, ref float staminaUse)
            { if (ActiveState(___m_character, "warrior")?.Has("footwork") == true && staminaUse > 0f) staminaUse *= 0.95f; }
        }
        [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyJumpStaminaUsage))]
        private static class JumpTalentPatch
        {
            /// <summary>
            /// The lightstep talent makes jumps cost 10% less stamina.
            /// </summary>
            private static void Postfix(Character ___m_character, ref float staminaUse)
            { if (ActiveState(___m_character, "warrior")?.Has("lightstep") == true && staminaUse > 0f) staminaUse *= 0.9f; }
        }
        [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyStaminaRegen))]
        private static class StaminaRegenTalentPatch
        {
            /// <summary>
            /// The breath talent multiplies stamina regen by 1.03 on top of other modifiers.
            /// </summary>
            private static void Postfix(Character ___m_character, ref float staminaMultiplier)
            { if (ActiveState(___m_character, "warrior")?.Has("breath") == true) staminaMultiplier *= 1.03f; }
        }
        [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyHealthRegen))]
        private static class HealthRegenTalentPatch
        {
            /// <summary>
            /// The recuperation talent multiplies health regen by 1.05 on top of other modifiers.
            /// </summary>
            private static void Postfix(Character ___m_character, ref float regenMultiplier)
            { if (ActiveState(___m_character, "warrior")?.Has("recuperation") == true) regenMultiplier *= 1.05f; }
        }
        [HarmonyPatch(typeof(Character), nameof(Character.AddStaggerDamage))]
        private static class StaggerTalentPatch
        {
            private static void Prefix(Character __instance, ref float damage)
            {
                Progression state = ActiveState(__instance, "warrior");
                // The multiplier is applied before the native stagger logic, so it changes whether
                // the stagger threshold is reached.
                if (state != null && damage > 0f) damage *= Instance._combat.Stagger(state, Time.unscaledTime);
            }
        }
        [HarmonyPatch(typeof(Player), nameof(Player.GetBodyArmor))]
        private static class ArmourTalentPatch
        {
            /// <summary>
            /// The ironhide talent adds a flat 2 to body armor after the native sum.
            /// </summary>
            private static void Postfix(Player __instance, ref float __result)
            { if (ActiveState(__instance, "warrior")?.Has("ironhide") == true) __result += 2f; }
        }
        [HarmonyPatch(typeof(SEMan), nameof(SEMan.OnDamaged))]
        private static class GritTalentPatch
        {
            private static void Prefix(Character ___m_character, HitData hit, Character attacker)
            {
                // The grit talent reduces enemy hits before the native damage handling.
                Progression state = ActiveState(___m_character, "warrior");
                if (state?.Has("grit") != true || !EnemyHit(___m_character, attacker)) return;
                // Only the physical blunt, slash and pierce parts are cut by 2%; elemental and
                // other damage types are untouched.
                hit.m_damage.m_blunt *= 0.98f; hit.m_damage.m_slash *= 0.98f; hit.m_damage.m_pierce *= 0.98f;
            }
        }
        [HarmonyPatch(typeof(Player), nameof(Player.OnDamaged))]
        private static class WoundedTalentPatch
        {
            private static void Postfix(Player __instance, HitData hit)
            {
                Progression state = ActiveState(__instance, "warrior");
                // Only enemy hits that deal damage advance the wounded and retaliation logic.
                if (state == null || hit.GetTotalDamage() <= 0f || !EnemyHit(__instance, hit.GetAttacker())) return;
                // When OnWounded reports a trigger at this health percentage, the player recovers
                // 8 health and 20 stamina.
                if (Instance._combat.OnWounded(state, Time.unscaledTime, __instance.GetHealthPercentage()))
                { __instance.Heal(8f, false); __instance.AddStamina(20f); }
                // Retaliation is computed from the incoming total and returned to the attacker as
                // a bonus hit.
                float retaliation = Instance._combat.Retaliation(state, Time.unscaledTime, hit.GetTotalDamage());
                if (retaliation > 0f) Instance.DealBonusHit(__instance, hit.GetAttacker(), retaliation, false, false, false, false, false);
            }
        }

        [HarmonyPatch(typeof(Player), nameof(Player.OnDeath))]
        private static class PlayerDeathPenaltyPatch
        {
            private static void Prefix(Player __instance)
            {
                // The exception is caught and logged so that the native OnDeath still runs.
                try { Instance?.ApplyPlayerDeath(__instance); }
                catch (Exception ex) { Instance?.Logger.LogError("Warrior death penalty failed: " + ex); }
            }
        }
        [HarmonyPatch(typeof(Player), nameof(Player.OnRespawn))]
        private static class PlayerRespawnPenaltyPatch
        {
            /// <summary>
            /// The player is dropped from the penalized set on respawn, so the next death is
            /// penalized again.
            /// </summary>
            private static void Postfix(Player __instance) { if (Instance != null) Instance._penalizedDeaths.Remove(__instance); }
        }

        /// <summary>
        /// Frame number of the most recent native stagger; -1 means none has been recorded.
        /// </summary>
        private sealed class DefenseStaggerStamp { public int Frame = -1; }
        [HarmonyPatch(typeof(Humanoid), "BlockAttack")]
        private static class DefenseBlockPatch
        {
            private static void Prefix(HitData hit, out float __state)
            { __state = hit.GetTotalBlockableDamage(); }
            /// <summary>
            /// Runs for every class, unlike BlockTalentPatch, which handles only the warrior.
            /// </summary>
            private static void Postfix(Humanoid __instance, HitData hit, Character attacker, bool __result, float __state)
            {
                Plugin mod = Plugin.Instance;
                if (mod == null || !(__instance is Player human)) return;
                Progression state = ActiveState(human, mod._state.ClassId);
                // Example: blockable damage going from 60 to 15 means 45 was blocked.
                float blocked = __state - hit.GetTotalBlockableDamage();
                if (state == null || !__result || blocked <= 0f || !EnemyHit(human, attacker) ||
                    !human.HaveStamina(0f) || human.IsStaggering()) return;
                // The defense system gets the current maximum health before Block, so shelter is
                // computed against it.
                mod._defense.SetMaximumHealth(human.GetMaxHealth());
                float shelter = mod._defense.Block(state, Time.unscaledTime, blocked,
                    HasMeleeWeapon(human), HasShield(human));
                // Called before the shelter check, so readiness is observed even when no shelter
                // results.
                mod.ObserveDefenseReady(human);
                if (shelter <= 0f) return;
                mod.GrantDefenseShelter(human, shelter);
                // Every ally that NearbyVikingAllies returns within 8 m gets the same shelter
                // amount as the blocker.
                foreach (Player ally in mod.NearbyVikingAllies(human, 8f, 2))
                    mod.GrantDefenseShelter(ally, shelter);
            }
        }
        [HarmonyPatch(typeof(Character), nameof(Character.Awake))]
        private static class DefenseStrikeReceiverPatch
        {
            private static void Postfix(Character __instance)
            {
                if (!(__instance is Player player)) return;
                ZNetView view = player.GetComponent<ZNetView>();
                if (view == null || !view.IsValid()) return;
                view.Register(DefenseStrikeRpc, (long sender, ZDOID id, float lost, bool staggered) =>
                {
                    // Only the owning local client accepts the report, and the lost amount must be
                    // positive and finite.
                    if (player != Player.m_localPlayer || !view.IsOwner() || lost <= 0f ||
                        float.IsNaN(lost) || float.IsInfinity(lost)) return;
                    Character target = ZNetScene.instance?.FindInstance(id)?.GetComponent<Character>();
                    ZNetView targetView = target?.GetComponent<ZNetView>();
                    // The sender must own the target ZDO, so only the client that applied the
                    // damage can confirm a strike.
                    if (targetView == null || !targetView.IsValid() ||
                        targetView.GetZDO().GetOwner() != sender) return;
                    // This leads to the same ConfirmDefenseStrike that a local attacker reaches
                    // directly in DefenseStrikePatch.
                    Plugin.Instance?.ConfirmDefenseStrike(target, lost, staggered);
                });
            }
        }
        [HarmonyPatch(typeof(Character), nameof(Character.RPC_Damage))]
        private static class DefenseStrikePatch
        {
            // RPC_Damage has no generic return contract, so the clamped HP delta
            // stands in for the damage dealt.
            private static void Prefix(Character __instance, out float __state)
            { __state = Mathf.Max(0f, __instance.GetHealth()); }
            /// <summary>
            /// Runs on the client that owns the target, after native damage has been applied.
            /// </summary>
            private static void Postfix(Character __instance, HitData hit, float __state)
            {
                ZNetView targetView = __instance.GetComponent<ZNetView>();
                // Only melee Axes or Unarmed hits by an enemy player are considered; the class
                // check comes after the cheaper checks.
                if (targetView == null || !targetView.IsValid() || !targetView.IsOwner() ||
                    hit.m_ranged || (hit.m_skill != Skills.SkillType.Axes &&
                        hit.m_skill != Skills.SkillType.Unarmed) ||
                    !(hit.GetAttacker() is Player human) || !EnemyHit(human, __instance)) return;
                // Example: health going from 30 to -5 is clamped to 0, giving 30 lost.
                float lost = __state - Mathf.Max(0f, __instance.GetHealth());
                if (lost <= 0f) return;
                ZNetView view = human.GetComponent<ZNetView>();
                if (view == null || !view.IsValid()) return;
                // The local player's class comes from plugin state; a remote attacker's class is
                // read from its ZDO under DefenseClassKey, defaulting to empty.
                string classId = human == Player.m_localPlayer ? Instance?._state.ClassId ?? ""
                    : view.GetZDO().GetString(DefenseClassKey, "");
                // A monk needs an Unarmed hit and every other class an Axes hit; a mismatch ends
                // the check here.
                if (hit.m_skill != (classId == "monk" ? Skills.SkillType.Unarmed : Skills.SkillType.Axes)) return;
                // A local attacker is confirmed directly; a remote attacker is notified by RPC,
                // but only for the berserker, breaker and monk classes.
                if (human == Player.m_localPlayer)
                    Plugin.Instance?.ConfirmDefenseStrike(__instance, lost, DefenseStaggered(__instance));
                else if (classId == "berserker" || classId == "breaker" || classId == "monk")
                    view.InvokeRPC(DefenseStrikeRpc, __instance.GetZDOID(), lost, DefenseStaggered(__instance));
            }
        }
        [HarmonyPatch(typeof(Character), nameof(Character.AddStaggerDamage))]
        private static class DefenseStaggerPatch
        {
            // Native true means stagger actually began; only non-player targets
            // get the frame stamped.
            private static void Postfix(Character __instance, bool __result)
            {
                // The frame stamp is created on the first stagger of a non-player and then
                // overwritten on each later stagger.
                if (__result && !__instance.IsPlayer())
                    DefenseStaggers.GetValue(__instance, _ => new DefenseStaggerStamp()).Frame = Time.frameCount;
            }
            /// <summary>
            /// A breaker whose PreventStagger succeeds skips the native stagger entirely; the
            /// postfix then sees false and stamps nothing.
            /// </summary>
            private static bool Prefix(Character __instance, float damage)
            {
                Progression state = ActiveState(__instance, "breaker");
                bool prevented = state != null && Instance._defense.PreventStagger(
                    state, Time.unscaledTime, WieldsTwoHandedAxe(__instance));
                if (prevented && damage > 0f && __instance is Player human)
                    Instance.DefenseImpactVfx(human, false);
                return !prevented;
            }
        }
        [HarmonyPatch(typeof(Character), nameof(Character.ApplyDamage))]
        private static class DefenseDamagePatch
        {
            // Native ApplyDamage has no seam: it reads GetTotalDamage exactly
            // twice, and the second read is routed through Resolve.
            private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
            {
                // Counts GetTotalDamage calls in order; only the second one is followed by the
                // injected call.
                int totals = 0;
                System.Reflection.MethodInfo total = AccessTools.Method(typeof(HitData), "GetTotalDamage");
                System.Reflection.MethodInfo resolve = AccessTools.Method(typeof(DefenseDamagePatch), nameof(Resolve));
                foreach (CodeInstruction instruction in instructions)
                {
                    yield return instruction;
                    // Right after the second call the total is on the stack. Pushing this and the
                    // HitData argument matches Resolve(float, Character, HitData), and its return
                    // value takes the place of the total.
                    if (instruction.Calls(total) && ++totals == 2)
                    {
                        yield return new CodeInstruction(System.Reflection.Emit.OpCodes.Ldarg_0);
                        yield return new CodeInstruction(System.Reflection.Emit.OpCodes.Ldarg_1);
                        yield return new CodeInstruction(System.Reflection.Emit.OpCodes.Call, resolve);
                    }
                }
                // Throwing here makes the patch fail when applied rather than hooking the wrong
                // read.
                if (totals != 2) throw new InvalidOperationException("Native ApplyDamage total reads changed; defense hook requires review.");
            }
            /// <summary>
            /// Returns the damage unchanged unless the target is the owned, active-class player in
            /// normal play; otherwise it rewrites the hit and returns the reduced total.
            /// </summary>
            private static float Resolve(float damage, Character target, HitData hit)
            {
                Plugin mod = Plugin.Instance;
                if (mod == null || !(target is Player human) || ActiveState(human, mod._state.ClassId) == null ||
                    human.IsDebugFlying() || human.IsDead() || human.IsTeleporting() ||
                    human.InCutscene() || CinematicsManager.IsPlaying()) return damage;
                ZNetView view = human.GetComponent<ZNetView>();
                if (view == null || !view.IsValid() || !view.IsOwner()) return damage;
                // Tiny, NaN or infinite amounts are passed through untouched, which also keeps the
                // later division by damage safe.
                if (damage <= 0.1f || float.IsNaN(damage) || float.IsInfinity(damage)) return damage;
                // Rank 0 means no defense tree progress, so no defense applies.
                int rank = DefenseTree.Rank(mod._state);
                if (rank == 0) return damage;
                ItemDrop.ItemData weapon = human.GetCurrentWeapon();
                bool qualified = true;
                // Classes with no case here stay qualified by default.
                switch (mod._state.ClassId)
                {
                    case "huscarl": qualified = HasMeleeWeapon(human); break;
                    case "monk": qualified = weapon == null || weapon.m_shared.m_skillType == Skills.SkillType.Unarmed; break;
                    case "berserker": qualified = WieldsPairedAxes(human); break;
                    case "highlander": qualified = WieldsGreatsword(human); break;
                    case "breaker": qualified = WieldsTwoHandedAxe(human); break;
                }
                // A pet is looked up only for the hunter and dragonsworn classes; the pairing
                // needs it within CompanionRange for the current rank.
                Character pet = mod._state.ClassId == "hunter" ? mod.CurrentHunterPet()
                    : mod._state.ClassId == "dragonsworn" ? mod.CurrentDragonPet() : null;
                bool paired = mod._state.ClassId == "hunter"
                    ? mod.DefenseCompanionNear(human, pet, HunterOwner, HunterToken, mod._hunterToken, DefenseTree.CompanionRange(rank))
                    : mod._state.ClassId == "dragonsworn" && mod.DefenseCompanionNear(
                        human, pet, DragonOwner, DragonToken, mod._dragonToken, DefenseTree.CompanionRange(rank));
                DefenseContext context = new DefenseContext(
                    human.GetHealthPercentage(), human.GetEitr(), human.GetStamina(), human.IsBlocking(),
                    HasShield(human), hit.m_hitType == HitData.HitType.Fall || (!human.IsOnGround() && !human.IsSwimming()),
                    human.InAttack(), human.IsStaggering(), qualified, paired, mod._dragonFlight.Height);
                mod._defense.SetMaximumHealth(human.GetMaxHealth());
                // Max health and Tick are updated before the pre-hit ward or guard is read, so
                // that snapshot reflects any change made by Tick.
                mod._defense.Tick(mod._state, Time.unscaledTime);
                float preWard = mod._state.ClassId == "warlock" ? mod._defense.WardRemaining : mod._defense.GuardRemaining;
                DefenseResult result = mod._defense.Resolve(mod._state, Time.unscaledTime, damage, context);
                if (result.EitrSpent > 0f)
                    DefenseUseEitr.Invoke(human, new object[] { 0L, result.EitrSpent });
                if (result.AltitudeSpent > 0f) mod._dragonFlight.Intercept(result.AltitudeSpent);
                // Every damage type is scaled by the same ratio so that the HitData matches the
                // returned total. Example: 50 reduced to 20 scales by 0.4.
                hit.m_damage.Modify(result.Damage / damage);
                if (damage - result.Damage > 0.1f)
                {
                    float postWard = mod._state.ClassId == "warlock" ? mod._defense.WardRemaining : mod._defense.GuardRemaining;
                    // A mage counts as depleted when eitr was spent and is now empty. Other
                    // classes count as depleted when the ward (warlock) or guard went from
                    // positive to zero during this hit.
                    bool depleted = mod._state.ClassId == "mage"
                        ? result.EitrSpent > 0f && human.GetEitr() <= 0.01f : preWard > 0f && postWard <= 0f;
                    // The pet is passed to the impact effect only when damage was shared or
                    // altitude was spent.
                    mod.DefenseImpactVfx(human, depleted, result.Shared > 0f || result.AltitudeSpent > 0f ? pet : null);
                }
                mod.ObserveDefenseReady(human);
                if (result.Shared > 0f && pet != null)
                {
                    // The shared part reaches the pet as an unblockable, undodgeable hit at its
                    // center point.
                    HitData share = new HitData { m_point = pet.GetCenterPoint(), m_blockable = false, m_dodgeable = false };
                    share.m_damage.m_damage = result.Shared;
                    pet.Damage(share);
                }
                // ApplyDamage uses this value as the result of its second total read.
                return result.Damage;
            }
        }
    }
}
