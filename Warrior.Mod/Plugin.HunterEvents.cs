/*
 * Handles hunter-pet events that arrive over the network, and checks how close the local player's
 * hound is. OnHunterEvent first drops any event that does not match the current player, pet and
 * token. An event with no target reports the pet falling, or getting back up when the damage is
 * negative. An event with a target applies the hunter's talent effects for that bite. An order
 * recorded in _hunterQuarry and _hunterQuarryUntil makes the bite an ordered one: it skips the
 * bite-range check and is used up after one hit. A processed bite ends by saving the hunter state.
 */
using System;
using BepInEx.Logging;
using Jotunn.Managers;
using Jotunn.Utils;
using Warrior.Core;
using UnityEngine;

namespace Warrior.Mod;

public sealed partial class Plugin
{
    private void OnHunterEvent(
        long sender,
        ZDOID petId,
        string token,
        ZDOID targetId,
        float damage)
    {
        // Events are dropped when the local player has changed, the hunter link is marked broken,
        // or the token or pet id differs from the one held now, so a stale or foreign pet cannot
        // trigger effects.
        if (_player != Player.m_localPlayer || _hunterBroken ||
            token != _hunterToken || petId != _hunterPet) return;
        if (targetId.IsNone())
        {
            var pet = ZDOMan.instance.GetZDO(petId);
            // Only the recorded owner or the pet ZDO's current owner may report the pet's state;
            // if the ZDO cannot be found, only the recorded owner is accepted.
            if (sender != _hunterPetOwner &&
                (pet == null || sender != pet.GetOwner())) return;
            // Negative damage with no target means the pet is getting back up; it pays out only
            // when h_ken_again is known and the rally trigger fires with 300 passed as its
            // cooldown argument.
            if (damage < 0f)
            {
                if (_state.Has("h_ken_again") &&
                    _hunter.Trigger("rally", HunterNow, 300))
                {
                    Notify("Your wolf is back on its feet.");
                    SaveHunter();
                }
                return;
            }
            HunterFell();
            return;
        }
        var target = ZNetScene.instance.FindInstance(targetId)
            ?.GetComponent<Character>();
        var near = CurrentHunterPet();
        var tune = new HunterTuning(_state);
        bool ordered = !_hunterQuarry.IsNone() &&
            _hunterQuarry == targetId &&
            Time.unscaledTime < _hunterQuarryUntil;
        // Sanity checks on the bite: the damage must be finite and within (0, 500], so 600 or NaN
        // drops the event. The target must be owned by the sender, count as an enemy for EnemyHit,
        // and be within 12 units of the pet.
        if (!CanProgress || _state.ClassId != "hunter" || near == null ||
            target == null ||
            target.GetComponent<ZNetView>().GetZDO().GetOwner() !=
                sender || float.IsNaN(damage) || float.IsInfinity(damage) ||
            damage <= 0f || damage > 500f || !EnemyHit(_player, target) ||
            Vector3.Distance(near.transform.position,
                target.transform.position) > 12f) return;
        // An unordered bite counts only while the player is within tune.BiteRange of the pet; an
        // ordered strike skips this check, so the pet can be sent away from the player.
        if (!ordered && Vector3.Distance(_player.transform.position,
            near.transform.position) > tune.BiteRange) return;
        // Clearing the quarry makes the order one-shot, so the next bite on the same target counts
        // as unordered.
        if (ordered)
            _hunterQuarry = ZDOID.None;
        _hunterMark = targetId;
        _hunterMarkUntil = Time.unscaledTime + tune.MarkWindow;
        if (tune.SecondWind)
            _hunterBiteUntil = Time.unscaledTime + 6f;
        long now = HunterNow;
        // With RendHunts, a target already bleeding from h_rend takes a quarter of the bite as a
        // bonus hit; a 40 damage bite adds 10.
        if (tune.RendHunts && Bleeding(target, "h_rend"))
            DealBonusHit(_player, target, damage * 0.25f,
                true, false, false, false, false);
        // An ordered bite with CommandWounds starts the bleed even when the rend trigger is not
        // ready.
        if (_state.Has("h_rend") &&
            (_hunter.Trigger("rend", now, (int)tune.RendCooldown) ||
                ordered && tune.CommandWounds))
            BeginBleed(target, damage, "h_rend",
                tune.RendCap, tune.RendTicks);
        if (ordered && tune.CommandWounds)
        {
            try
            {
                // The call is reflective and is skipped if AddStagger was not resolved; a throw is
                // logged so the remaining effects still run.
                AddStagger?.Invoke(target, new object[] {
                    target.GetMaxHealth(),
                    target.GetCenterPoint(),
                    null });
            }
            catch (Exception ex)
            {
                Logger.LogError(
                    "Throatlatch could not stagger a target: " + ex);
            }
        }
        if (_state.Has("h_harry") &&
            _hunter.Trigger("harry", now, (int)tune.HarryCooldown))
        {
            var harry = new HitData
            {
                m_point = target.GetCenterPoint(),
                m_dir = (target.transform.position - near.transform.position)
                    .normalized,
                m_pushForce = tune.HarryPush,
                m_skill = Skills.SkillType.None,
                m_ranged = true,
                m_blockable = false,
                m_dodgeable = false
            };
            harry.SetAttacker(_player);
            target.Damage(harry);
            if (tune.HarrySlows)
                SlowEnemy(target);
        }
        if (_state.Has("h_vigor") &&
            _hunter.Trigger("vigor", now, (int)tune.VigorCooldown))
            _player.AddStamina(tune.VigorStamina);
        if (_state.Has("h_kindred") &&
            _hunter.Trigger("kindred", now, (int)tune.KindredCooldown))
            _player.Heal(tune.KindredHeal, false);
        // An ordered bite heals the player for a tenth of the damage, so a 30 damage bite heals 3.
        if (ordered && tune.CommandHeals)
            _player.Heal(damage * .1f, false);
        if (ordered && tune.CommandHowls)
            BreakContact(_player, 8f, target.GetCenterPoint());
        SaveHunter();
    }

    private bool HoundNear(
        float range)
    {
        var hound = CurrentHunterPet();
        // True only when a living pet exists, a player is set, and the distance between them is no
        // more than range.
        return hound != null && hound.GetHealth() > 0f && _player != null &&
            Vector3.Distance(_player.transform.position,
                hound.transform.position) <= range;
    }

    private static bool IsHunterBow(
        Skills.SkillType skill) =>
        skill == Skills.SkillType.Bows ||
        skill == Skills.SkillType.Crossbows;
}
