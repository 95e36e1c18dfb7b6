/*
 * Drives a summoned whelp that stays bound to one player through values on networked objects. On
 * spawn it defuses itself, removes breeding and registers one command RPC. The copy that owns the
 * object checks the sender against the stored owner id and token. It then destroys the whelp on
 * stow, teleports it beside the player on recall, or on stoop lands it beside an enemy and strikes
 * once. Every half second Update checks the bond and removes an unbonded whelp after five seconds.
 * While the bond holds, it keeps the whelp tamed, following, and synced to the owner's health and
 * regen values.
 */
using System;
using System.Globalization;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;
using Warrior.Core;

namespace Warrior.Mod;

public sealed class DragonWhelp : MonoBehaviour
{
    private Character _whelp;
    private ZNetView _view;
    private MonsterAI _ai;
    private float _tick, _invalidSince;
    internal float RefusedAt;

    private void Awake()
    {
        _whelp = GetComponent<Character>(); _view = GetComponent<ZNetView>(); _ai = GetComponent<MonsterAI>();
        // Defuse is applied again on each spawned instance, not only on the cloned prefab.
        DragonWhelpPrefab.Defuse(gameObject);
        Procreation breeding = GetComponent<Procreation>();
        if (breeding != null) Destroy(breeding);
        // The handler receives the sender's peer id, the claimed owner ZDOID, the bond token, a
        // command string and a point. If any check below fails, the command is dropped without
        // effect.
        _view.Register<ZDOID, string, string, Vector3>("Oathbound_DragonCommand_1", (sender, id, token, command, point) =>
        {
            // Only the owning copy acts, and only when both the owner id and the token match those
            // stored on the whelp's ZDO.
            if (!_view.IsOwner() || _view.GetZDO().GetZDOID("oathbound.dragon.owner") != id || _view.GetZDO().GetString("oathbound.dragon.token", "") != token) return;
            Player player = ZNetScene.instance.FindInstance(id)?.GetComponent<Player>();
            // The command counts only when it comes from the peer that owns the named player's
            // object.
            if (player == null || player.GetComponent<ZNetView>().GetZDO().GetOwner() != sender) return;
            if (command == "stow") { ZNetScene.instance.Destroy(gameObject); return; }
            // Stoop commands have the form stoop:userId:objectId:dive and are parsed in Stoop.
            if (command.StartsWith("stoop:", StringComparison.Ordinal)) { Stoop(player, command); return; }
            // Recall needs a living player, a living whelp, and a finite point within 5 units of
            // the player.
            if (command != "recall" || player.IsDead() || !float.IsFinite(point.x) || !float.IsFinite(point.y) ||
                !float.IsFinite(point.z) || Vector3.Distance(point, player.transform.position) > 5f || _whelp.GetHealth() <= 0f) return;
            transform.position = point;
            Rigidbody body = GetComponent<Rigidbody>();
            // The transform and the rigidbody are both moved and the velocity is zeroed, so the
            // whelp arrives at rest.
            if (body != null) { body.position = point; body.linearVelocity = Vector3.zero; }
            if (_ai != null) { _ai.ResetPatrolPoint(); _ai.SetFollowTarget(player.gameObject); }
        });
    }

    private void Start()
    {
        // Keeps the whelp from being handled as a day-despawning or event creature.
        if (_ai != null) { _ai.SetDespawnInDay(false); _ai.SetEventCreature(false); }
    }

    private void Stoop(Player owner, string command)
    {
        // For example, "stoop:123:45:1.5" splits into four parts: the tag, the two ZDOID halves
        // and the dive factor.
        string[] parts = command.Split(':');
        long userId; uint objectId;
        if (parts.Length != 4 || _ai == null || owner.IsDead() || _whelp.GetHealth() <= 0f ||
            !long.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out userId) ||
            !uint.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out objectId) ||
            !float.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float dive) ||
            float.IsNaN(dive) || float.IsInfinity(dive)) return;
        // The dive factor is clamped to [1, 2], so 3.5 becomes 2.
        dive = Mathf.Clamp(dive, 1f, 2f);
        Character quarry = ZNetScene.instance.FindInstance(new ZDOID(userId, objectId))?.GetComponent<Character>();
        // The quarry must be alive, hostile to the whelp, not the whelp itself, and within 70
        // units.
        if (quarry == null || quarry == _whelp || quarry.GetHealth() <= 0f || !BaseAI.IsEnemy(_whelp, quarry) ||
            Vector3.Distance(transform.position, quarry.transform.position) > 70f) return;
        _ai.ResetPatrolPoint(); _ai.SetFollowTarget(owner.gameObject);
        Plugin.Instance?.AimHound(_ai, quarry);
        // If no landing spot is found, the stoop ends after retargeting, with no teleport and no
        // hit.
        if (!Landing(quarry, out Vector3 point)) return;
        transform.position = point;
        Rigidbody body = GetComponent<Rigidbody>();
        if (body != null) { body.position = point; body.linearVelocity = Vector3.zero; }
        Breathe(owner, quarry, dive);
    }

    private bool Landing(Character quarry, out Vector3 point)
    {
        point = Vector3.zero;
        // Candidates start on the quarry's side that faces the whelp. When the two stand on the
        // same spot, world forward is used instead.
        Vector3 away = transform.position - quarry.transform.position; away.y = 0f;
        away = away.sqrMagnitude < .01f ? Vector3.forward : away.normalized;
        // Tried in order: straight toward the whelp first, then fanning out 45° at a time on each
        // side, up to directly behind.
        float[] angles = {0f, 45f, -45f, 90f, -90f, 135f, -135f, 180f};
        foreach (float angle in angles)
        {
            Vector3 candidate = quarry.transform.position + Quaternion.Euler(0f, angle, 0f) * away * 2.6f;
            // The ray starts 2 units above the candidate and casts 6 units down, so ground from 2
            // above to 4 below qualifies.
            if (Physics.Raycast(candidate + Vector3.up * 2f, Vector3.down, out RaycastHit hit, 6f,
                    LayerMask.GetMask("terrain", "piece", "static_solid", "Default"), QueryTriggerInteraction.Ignore))
            {
                candidate = hit.point + Vector3.up * .1f;
                // Rejects slopes steeper than 60° (normal.y at most 0.5). Also rejects spots where
                // geometry blocks the line from the quarry's center to 1 unit above the landing
                // point.
                if (hit.normal.y <= .5f || Physics.Linecast(quarry.GetCenterPoint(), candidate + Vector3.up,
                        LayerMask.GetMask("piece", "static_solid", "terrain", "Default"), QueryTriggerInteraction.Ignore))
                    continue;
                point = candidate; return true;
            }
        }
        return false;
    }

    private void Breathe(Player owner, Character quarry, float dive)
    {
        ZDO zdo = owner.GetComponent<ZNetView>().GetZDO();
        // Damage comes from the owner's ZDO, defaulting to and floored at 12 and capped at
        // DragonTree.MaxDamage, then multiplied by dive. For example, 20 at dive 1.5 gives 30,
        // split into 15 slash and 15 frost.
        float damage = Mathf.Clamp(zdo.GetFloat("oathbound.dragon.damage", 12f), 12f, DragonTree.MaxDamage) * dive;
        HitData hit = new() { m_point = quarry.GetCenterPoint(), m_dir = (quarry.transform.position - transform.position).normalized,
            m_ranged = true, m_blockable = false, m_dodgeable = false, m_skill = Skills.SkillType.None,
            m_staggerMultiplier = Mathf.Clamp(zdo.GetFloat("oathbound.dragon.stagger", 1f), 1f, DragonTree.MaxStagger) };
        hit.m_damage.m_slash = damage * .5f; hit.m_damage.m_frost = damage * .5f;
        // The hit is credited to the whelp, not to the player.
        hit.SetAttacker(_whelp);
        quarry.Damage(hit);
    }

    private void Update()
    {
        // Throttled to twice a second. It runs on every copy, but only the owning copy changes the
        // whelp's state.
        if (!_view.IsValid() || Time.unscaledTime < _tick) return;
        _tick = Time.unscaledTime + .5f;
        ZDO zdo = _view.GetZDO();
        Player owner = ZNetScene.instance.FindInstance(zdo.GetZDOID("oathbound.dragon.owner"))?.GetComponent<Player>();
        ZDO ownerZdo = owner?.GetComponent<ZNetView>()?.GetZDO();
        // Bonded means the owner resolves, is alive, has dragonsworn as the active class, and
        // holds the same token as the whelp.
        bool bonded = owner != null && !owner.IsDead() && ownerZdo != null &&
            ownerZdo.GetString("oathbound.activeclass", "") == "dragonsworn" && ownerZdo.GetString("oathbound.dragon.token", "") == zdo.GetString("oathbound.dragon.token", "");
        // The AI is switched on or off on every copy, so an unbonded whelp stops acting
        // everywhere.
        if (_ai != null) _ai.enabled = bonded;
        if (!bonded)
        {
            // Records when the bond first failed; zero means currently bonded.
            if (_invalidSince == 0f) _invalidSince = Time.unscaledTime;
            // Only the owning copy destroys the whelp, and only after more than 5 seconds
            // unbonded, so a shorter lapse does not remove it.
            if (_view.IsOwner() && Time.unscaledTime - _invalidSince > 5f) ZNetScene.instance.Destroy(gameObject);
            return;
        }
        _invalidSince = 0f;
        if (!_view.IsOwner()) return;
        _whelp.SetTamed(true);
        _whelp.m_regenAllHPTime = ownerZdo.GetFloat("oathbound.dragon.regen", 3600f);
        // Stamps the last-feeding time with the current game time on each tick.
        if (GetComponent<Tameable>() != null) zdo.Set(ZDOVars.s_tameLastFeeding, ZNet.instance.GetTime().Ticks);
        // Max health follows the owner's value, clamped to [100, DragonTree.MaxHealth].
        float health = Mathf.Clamp(ownerZdo.GetFloat("oathbound.dragon.health", 100f), 100f, DragonTree.MaxHealth);
        if (Mathf.Abs(_whelp.GetMaxHealth() - health) > .01f)
        {
            // Keeps the health percentage when the max changes. For example, 60 of 100 becoming
            // max 200 gives 120.
            float ratio = Mathf.Clamp01(_whelp.GetHealth() / _whelp.GetMaxHealth());
            _whelp.SetMaxHealth(health); _whelp.SetHealth(health * ratio);
        }
        if (_ai != null && _ai.GetFollowTarget() != owner.gameObject) { _ai.ResetPatrolPoint(); _ai.SetFollowTarget(owner.gameObject); }
    }
}
