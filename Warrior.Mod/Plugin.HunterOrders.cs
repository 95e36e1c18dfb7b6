/*
 * Sends the hunter's pet after a chosen quarry, points a monster AI at a target, and works out
 * which player owns a kill made by a hunter pet. SetUponHunter records the quarry for four
 * seconds, so a bite that follows in that time is handled as ordered. It then sends the pet an RPC
 * whose "sic:" payload is built from the quarry's ZDO id. HunterKillOwner returns an owner only if
 * that player is alive, has hunter as the active class in their ZDO, and carries the same token as
 * the pet.
 */
using System;
using System.Globalization;
using BepInEx.Logging;
using UnityEngine;

namespace Warrior.Mod;

public sealed partial class Plugin
{
    private bool SetUponHunter(
        Player player,
        Character pet,
        Character quarry,
        Warrior.Core.HunterTuning tune,
        bool announce)
    {
        // With no token, no pet is linked, so no order is sent and no cooldown is spent.
        if (_hunterToken.Length == 0) return false;
        // A false Trigger is treated as the command still cooling down; the remaining seconds are
        // shown only when announce is set.
        if (!_hunter.Trigger("command", HunterNow, (int)tune.CommandCooldown))
        {
            if (announce)
                Notify("Set Upon: " + _hunter.Cooldown(
                    "command",
                    HunterNow) + "s");
            return false;
        }

        _hunterQuarry = quarry.GetZDOID();
        _hunterQuarryUntil = Time.unscaledTime + 4f;
        if (tune.CommandChases)
            _hunterChaseUntil = Time.unscaledTime + 5f;
        pet.GetComponent<ZNetView>().InvokeRPC(HunterCommand,
            player.GetZDOID(),
            _hunterToken,
            "sic:" + quarry.GetZDOID().UserID.ToString(CultureInfo.InvariantCulture) +
                ":" + quarry.GetZDOID().ID.ToString(CultureInfo.InvariantCulture),
            quarry.transform.position);
        if (announce)
            HunterArrivalVfx(player, quarry.transform.position);
        SaveHunter();
        return true;
    }

    internal void AimHound(MonsterAI ai, Character quarry)
    {
        try
        {
            // Each reflected member may be unresolved, and the null-conditional calls then skip
            // that step; a throw from any of them is logged, not raised.
            SetAlerted?.Invoke(ai, new object[] { true });
            TargetCreature?.SetValue(ai, quarry);
            TargetStatic?.SetValue(ai, null);
        }
        catch (Exception ex)
        {
            Logger.LogError(
                "The companion could not be pointed at a target: " + ex);
        }
    }

    private static Player HunterKillOwner(Character attacker)
    {
        if (!IsHunterPet(attacker)) return null;
        var pet = attacker.GetComponent<ZNetView>().GetZDO();
        var owner = ZNetScene.instance
            .FindInstance(pet.GetZDOID(HunterOwner))
            ?.GetComponent<Player>();
        var zdo = owner?.GetComponent<ZNetView>()?.GetZDO();
        if (owner == null || owner.IsDead() || zdo == null ||
            zdo.GetString("oathbound.activeclass", "") !=
                "hunter" ||
            zdo.GetString(HunterToken, "") !=
                pet.GetString(HunterToken, ""))
            return null;
        return owner;
    }
}
