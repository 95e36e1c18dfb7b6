/*
 * Turns a spawned wolf into a companion bound to one player and driven by network commands checked
 * against that player. Awake strips commanding, unsummoning, eating and breeding. It also
 * registers an RPC that accepts stow, sic and recall only when the caller's ZDOID, token and peer
 * match what the wolf's ZDO stores. A sic command runs SetUpon, which picks a landing spot with
 * Pounce and then hits through Bite using stats read from the owner's ZDO. Update rechecks the
 * binding every half second, despawns the wolf after five seconds of mismatch, and keeps its
 * health, feeding and follow target in line with the owner.
 */
using System;
using System.Globalization;
using UnityEngine;
using Warrior.Core;

namespace Warrior.Mod;

/// <summary>Native shared-hound behavior for a timber wolf.</summary>
public sealed class HunterCompanion : MonoBehaviour
{
    private Character _wolf;
    private ZNetView _view;
    private MonsterAI _ai;
    /// <summary>
    /// _tick is the next unscaled time Update may run. _invalidSince is 0 while the binding holds;
    /// otherwise it is the time the binding first failed.
    /// </summary>
    private float _tick;
    private float _invalidSince;
    internal float RalliedAt;

    private void Awake()
    {
        _wolf = GetComponent<Character>();
        _view = GetComponent<ZNetView>();
        _ai = GetComponent<MonsterAI>();
        _wolf.m_name = "Hunter's Wolf";

        Tameable tameable = GetComponent<Tameable>();
        tameable.m_commandable = false;
        tameable.m_unsummonDistance = 0f;
        tameable.m_unsummonOnOwnerLogoutSeconds = 0f;
        // An empty consumable list leaves the AI no food items to seek.
        _ai.m_consumeItems = new System.Collections.Generic.List<ItemDrop>();
        Procreation breeding = GetComponent<Procreation>();
        if (breeding != null)
        {
            // Destroy only takes effect at the end of the frame, so pending invokes are cancelled
            // and the component is disabled first.
            breeding.CancelInvoke();
            breeding.enabled = false;
            Destroy(breeding);
        }

        _view.Register<ZDOID, string, string, Vector3>(
            "Oathbound_HunterCommand_1",
            (sender, id, token, command, point) =>
            {
                // Only the wolf's owning peer acts, and only for the player ZDOID and token stored
                // on the wolf. A mismatched token is ignored.
                if (!_view.IsOwner() ||
                    _view.GetZDO().GetZDOID("oathbound.hunter.owner") != id ||
                    _view.GetZDO().GetString("oathbound.hunter.token", "") != token)
                    return;
                Player owner = ZNetScene.instance.FindInstance(id)?.GetComponent<Player>();
                // The sender must be the peer that owns the player's ZDO, so naming another
                // player's ZDOID is not enough to command that player's wolf.
                if (owner == null || owner.GetComponent<ZNetView>().GetZDO().GetOwner() != sender)
                    return;
                // stow despawns the wolf, and sic:… goes to SetUpon. recall teleports the wolf
                // only when owner and wolf are alive and the point is finite and within 5 m of the
                // owner.
                if (command == "stow")
                    ZNetScene.instance.Destroy(gameObject);
                else if (command.StartsWith("sic:", StringComparison.Ordinal))
                    SetUpon(owner, command);
                else if (command == "recall" &&
                         !owner.IsDead() &&
                         _wolf.GetHealth() > 0f &&
                         float.IsFinite(point.x) &&
                         float.IsFinite(point.y) &&
                         float.IsFinite(point.z) &&
                         Vector3.Distance(point, owner.transform.position) <= 5f)
                {
                    // Both the transform and the rigidbody are moved and velocity is zeroed, so
                    // physics does not carry the wolf on. The AI then drops its patrol point and
                    // follows the owner.
                    transform.position = point;
                    Rigidbody body = GetComponent<Rigidbody>();
                    body.position = point;
                    body.linearVelocity = Vector3.zero;
                    _ai.ResetPatrolPoint();
                    _ai.SetFollowTarget(owner.gameObject);
                }
            });
    }

    private void SetUpon(Player owner, string command)
    {
        // Expects exactly three parts, sic:<uid>:<localId>, parsed with the invariant culture into
        // the quarry's ZDOID. Any other shape is ignored.
        string[] parts = command.Split(':');
        if (parts.Length != 3 || owner.IsDead() || _wolf.GetHealth() <= 0f ||
            !long.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out long uid) ||
            !uint.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out uint localId))
            return;
        Character quarry = ZNetScene.instance.FindInstance(new ZDOID(uid, localId))?.GetComponent<Character>();
        // The quarry must be alive, hostile to the wolf, not the wolf itself, and within 60 m.
        if (quarry == null || quarry == _wolf || quarry.GetHealth() <= 0f ||
            !BaseAI.IsEnemy(_wolf, quarry) || Vector3.Distance(transform.position, quarry.transform.position) > 60f)
            return;

        // Following and aiming are set before the pounce, so they still apply when no landing
        // point is found.
        _ai.ResetPatrolPoint();
        _ai.SetFollowTarget(owner.gameObject);
        Plugin.Instance?.AimHound(_ai, quarry);
        if (!Pounce(quarry, out Vector3 position))
            return;

        transform.position = position;
        Rigidbody movedBody = GetComponent<Rigidbody>();
        movedBody.position = position;
        movedBody.linearVelocity = Vector3.zero;
        Bite(owner, quarry);
    }

    private bool Pounce(Character quarry, out Vector3 point)
    {
        point = Vector3.zero;
        Vector3 away = transform.position - quarry.transform.position;
        away.y = 0f;
        // Directions are measured from the quarry toward the wolf. If the two stand almost on the
        // same spot, world forward is used instead.
        away = away.sqrMagnitude < .01f ? Vector3.forward : away.normalized;
        // Tries the wolf's own side first, then fans out in 45° steps to the far side, each spot
        // 1.8 m from the quarry.
        foreach (float angle in new[] { 0f, 45f, -45f, 90f, -90f, 135f, -135f, 180f })
        {
            Vector3 side = Quaternion.Euler(0f, angle, 0f) * away * 1.8f;
            Vector3 origin = quarry.transform.position + side;
            // A ray cast 6 m down from 2 m above must hit terrain, a piece, static or default
            // geometry. The hit point is then lifted 0.1 m.
            if (!Physics.Raycast(origin + Vector3.up * 2f, Vector3.down, out RaycastHit hit, 6f,
                LayerMask.GetMask("terrain", "piece", "static_solid", "Default"), QueryTriggerInteraction.Ignore))
                continue;
            origin = hit.point + Vector3.up * .1f;
            // A normal.y above 0.5 rejects ground steeper than 60°.
            if (hit.normal.y <= .5f)
                continue;
            // The spot is taken only if nothing blocks the line from the quarry's centre to 1 m
            // above it.
            bool clearLine = !Physics.Linecast(quarry.GetCenterPoint(), origin + Vector3.up,
                LayerMask.GetMask("piece", "static_solid", "terrain", "Default"), QueryTriggerInteraction.Ignore);
            if (clearLine)
            {
                point = origin;
                return true;
            }
        }
        return false;
    }

    private void Bite(Player owner, Character quarry)
    {
        ZDO z = owner.GetComponent<ZNetView>().GetZDO();
        // Owner stats are clamped to the tree limits. Damage 20 with bite 1.5 gives 30 slash, and
        // a stored damage of 5 is raised to 10.
        float baseDamage = Mathf.Clamp(
            z.GetFloat("oathbound.hunter.damage", 10f),
            10f, HunterTree.MaxDamage);
        float biteMultiplier = Mathf.Clamp(z.GetFloat("oathbound.hunter.bite", 1f), 1f, 1.5f);
        var hit = new HitData
        {
            // A pounce is an attack wound: ranged and unblockable so a block
            // cannot cancel the hunt, while still honoring quarry resistances.
            m_point = quarry.GetCenterPoint(),
            m_dir = (quarry.transform.position - transform.position).normalized,
            m_ranged = true,
            m_blockable = false,
            m_dodgeable = false,
            m_skill = Skills.SkillType.None,
            m_staggerMultiplier = Mathf.Clamp(
                z.GetFloat("oathbound.hunter.stagger", 1f), 1f,
                HunterTree.MaxStagger),
        };
        hit.m_damage.m_slash = baseDamage * biteMultiplier;
        // Sets the wolf, not the owner, as the hit's attacker.
        hit.SetAttacker(_wolf);
        quarry.Damage(hit);
    }

    private void Update()
    {
        // Runs at most every 0.5 s of unscaled time, so the throttle ignores time scale.
        if (!_view.IsValid() || Time.unscaledTime < _tick) return;
        _tick = Time.unscaledTime + .5f;
        ZDO z = _view.GetZDO();
        Player owner = ZNetScene.instance.FindInstance(z.GetZDOID("oathbound.hunter.owner"))?.GetComponent<Player>();
        ZDO ownerZ = owner?.GetComponent<ZNetView>()?.GetZDO();
        // The binding holds only while the owner is found, alive, has hunter as the active class,
        // and carries the same token as the wolf.
        bool valid = owner != null && !owner.IsDead() && ownerZ != null &&
                     ownerZ.GetString("oathbound.activeclass", "") == "hunter" &&
                     ownerZ.GetString("oathbound.hunter.token", "") == z.GetString("oathbound.hunter.token", "");
        _ai.enabled = valid;
        if (!valid)
        {
            // Every peer disables the AI, but only the owning peer despawns the wolf, and only
            // after 5 s of continuous mismatch.
            if (_invalidSince == 0f) _invalidSince = Time.unscaledTime;
            if (_view.IsOwner() && Time.unscaledTime - _invalidSince > 5f)
                ZNetScene.instance.Destroy(gameObject);
            return;
        }

        _invalidSince = 0f;
        if (!_view.IsOwner()) return;
        _wolf.SetTamed(true);
        _wolf.m_regenAllHPTime = ownerZ.GetFloat("oathbound.hunter.regen", 3600f);
        // Writing the current time as the last feeding on each tick keeps the tame state from
        // lapsing for hunger.
        z.Set(ZDOVars.s_tameLastFeeding, ZNet.instance.GetTime().Ticks);
        float maxHealth = Mathf.Clamp(
            ownerZ.GetFloat("oathbound.hunter.health", 80f),
            80f, HunterTree.MaxHealth);
        if (Mathf.Abs(_wolf.GetMaxHealth() - maxHealth) > .01f)
        {
            // The health fraction is kept across a max-health change: 40/80 under a new max of 120
            // becomes 60.
            float fraction = Mathf.Clamp01(_wolf.GetHealth() / _wolf.GetMaxHealth());
            _wolf.SetMaxHealth(maxHealth);
            _wolf.SetHealth(maxHealth * fraction);
        }
        if (_ai.GetFollowTarget() != owner.gameObject)
        {
            _ai.ResetPatrolPoint();
            _ai.SetFollowTarget(owner.gameObject);
        }
    }
}
