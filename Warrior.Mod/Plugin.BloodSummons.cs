/*
 * Builds the clickable talent-tree nodes and their hover tooltips, and runs the per-tick upkeep
 * for the Viking and blood-magic classes. Both class paths first register their custom status
 * effects into the current ObjectDB, using the game's Staff_shield effect as a template, and skip
 * their work while that registration has not happened. Viking handling reacts to landing, dodging,
 * kills and shield loss through the shared `_vikings` tracker and `_state` talents. Blood handling
 * keeps owned summons in sync with stats published on their owner's ZDO, picks and locks aimed
 * targets, and finds clear ground for new summons.
 */
using System;
using System.Linq;
using System.ComponentModel;
using BepInEx;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Managers;
using Jotunn.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Warrior.Core;

namespace Warrior.Mod;

public sealed partial class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Draws one talent as a centred square button at NodePosition: 86 units for capstones and
    /// forks, 68 otherwise. `learned` and `available` are read once here, so the border and icon
    /// colours only change when the node is built again.
    /// </summary>
    private void CreateNode(RectTransform content, Talent talent)
    {
        bool learned = _state.Has(talent.Id);
        bool available = _state.PurchaseError(talent.Id) == null;
        float size = talent.Capstone || talent.Fork ? 86 : 68;
        RectTransform button = Rect(content, talent.Id, 0, 0, size, size);
        button.pivot = new Vector2(.5f, .5f);
        button.anchorMin = button.anchorMax = new Vector2(.5f, .5f);
        button.anchoredPosition = NodePosition(talent);
        var panel = Skin(button, null,
            new Color(.08f, .065f, .05f, .98f));
        panel.raycastTarget = true;
        var action = button.gameObject.AddComponent<Button>();
        action.targetGraphic = panel;
        var colours = action.colors;
        colours.normalColor = Color.white;
        // Unity multiplies the tint into the graphic's colour, so components above 1 lighten the
        // dark panel on hover instead of darkening it.
        colours.highlightedColor = new Color(1.8f, 1.6f, 1.3f);
        action.colors = colours;
        // A click only attempts a purchase while the tree is open and progression is allowed, and
        // Persist runs only when Purchase reports success.
        action.onClick.AddListener(() => { if (_open && CanProgress && _state.Purchase(talent.Id)) Persist(); });
        Color border = learned ? new Color(.95f, .62f, .22f)
            : available ? Amber : new Color(.38f, .35f, .29f);
        Border(button, size, border, 0);
        // The second border, 5 units further out, gives capstones and forks a double ring.
        if (talent.Capstone || talent.Fork) Border(button, size, border, 5);
        GameObject item = ObjectDB.instance.GetItemPrefab(talent.Icon);
        // The icon is taken from a game item prefab. A missing prefab or icon throws rather than
        // leaving an empty node.
        Sprite native = item?.GetComponent<ItemDrop>()?.m_itemData.GetIcon();
        if (native == null)
            throw new InvalidOperationException(
                "Native talent icon missing: " + talent.Icon);
        // The icon is inset 9 units on every side, so a 68-unit node shows a 50×50 icon.
        var icon = Skin(Rect(button, "Icon", 9, 9, size - 18, size - 18),
            null, learned || available ? Color.white
                : new Color(.58f, .58f, .58f, .9f));
        icon.sprite = native;
        icon.preserveAspect = true;
        // The check mark sits in the bottom-right corner, at (46, 42) on a 68-unit node.
        if (learned)
            Text(button, "Learned", "✓", size - 22, size - 26, 22,
                26, 21, _detailSkin, Amber,
                TextAlignmentOptions.Center);
        // The 160-wide label is centred under the node: for an 86-unit node, x = -(160 - 86) / 2 =
        // -37, and it starts 8 units below the bottom edge.
        if (talent.Capstone || talent.Fork)
            Text(button, "Name", talent.Name, -(160 - size) / 2,
                size + 8, 160, 28, 19, _bodySkin,
                talent.Capstone ? Amber : Pale,
                TextAlignmentOptions.Center);
        var hover = button.gameObject.AddComponent<TalentHover>();
        hover.Entered = point => ShowTooltip(talent.Id, point);
        // Exit only hides the tooltip when it still belongs to this talent, so a late exit from
        // the previous node does not close the tooltip just opened for another node.
        hover.Exited = () => { if (_hoverTalent == talent.Id) HideTooltip(); };
    }
    /// <summary>
    /// The tooltip is destroyed rather than reused. Deactivating it first hides it at once, because
    /// Destroy only takes effect at the end of the frame.
    /// </summary>
    private void HideTooltip()
    {
        _hoverTalent = null;
        if (_tooltip != null)
        {
            _tooltip.gameObject.SetActive(false);
            Destroy(_tooltip.gameObject);
            _tooltip = null;
        }
    }
    /// <summary>
    /// Only one tooltip exists at a time, because the old one is removed first. Nothing is shown
    /// while the tree is closed or being dragged, and in that case `_hoverTalent` stays null.
    /// </summary>
    private void ShowTooltip(string id, Vector2 point)
    {
        HideTooltip();
        if (!_open || _navigation == null || _navigation.Dragging) return;
        Talent talent = _state.Definition.Find(id);
        _hoverTalent = id;
        _hoverPoint = point;
        _tooltip = Rect(_treePanel, "TalentTooltip", 0, 0, 350, 330);
        Skin(_tooltip, _panelSkin, Color.white);
        Text(_tooltip, "Title", talent.Name, 20, 13, 310, 35, 25,
            _bodySkin, Amber, TextAlignmentOptions.Left);
        // Lane text wins when it is present. A negative branch index means the foundation row;
        // otherwise the index selects the branch name.
        string branch = talent.Lane.Length > 0
            ? talent.Lane.ToUpperInvariant()
            : talent.Branch < 0
                ? "FOUNDATION"
                : _state.Definition.Branches[talent.Branch];
        string kind = talent.Capstone ? " CAPSTONE" :
            talent.Fork ? " FORK" : " TALENT";
        Text(_tooltip, "Type", branch + kind + "  ·  1 POINT", 20, 49,
            310, 24, 15, _detailSkin, Pale,
            TextAlignmentOptions.Left);
        Text(_tooltip, "Effect", DefenseTree.Description(_state, talent), 20,
            82, 310, 186, 18, _bodySkin, Pale, TextAlignmentOptions.TopLeft);
        // Shows "Learned" first, then any purchase error, and only then the click prompt.
        string status = _state.Has(id) ? "Learned"
            : _state.PurchaseError(id) ?? "Click to learn";
        Text(_tooltip, "Status", status, 20, 282, 310, 36, 17, _detailSkin,
            Amber, TextAlignmentOptions.Left);
        Vector2 local;
        // A null camera converts the screen point for an overlay canvas. Adding half the panel
        // width turns the local x into a distance from the left edge, and y is flipped into a
        // distance down from the top, each offset 18 units from the cursor.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            _treePanel, point, null, out local);
        float x = local.x + _treePanel.rect.width / 2 + 18;
        float y = _treePanel.rect.height / 2 - local.y + 18;
        // A 350-wide tooltip that would pass 1020 moves to the cursor's left side, 386 = 350 + 36,
        // so it ends 18 units before the cursor. For example, a cursor at x 900 gives 918, and 918
        // + 350 > 1020, so x becomes 532. The later clamp of x to 670 keeps the right edge at 1020
        // or less.
        if (x + 350 > 1020) x -= 386;
        _tooltip.anchoredPosition = new Vector2(
            Mathf.Clamp(x, 20, 670), -Mathf.Clamp(y,
                20, 724 - _tooltip.rect.height));
    }

    /// <summary>
    /// Reads the left-hand item through LeftHand. Non-humanoids and an empty left hand count as
    /// having no shield.
    /// </summary>
    private static bool HasShield(Character c)
    {
        if (!(c is Humanoid player) ||
            LeftHand.GetValue(player) is not ItemDrop.ItemData item)
            return false;
        return item.m_shared.m_itemType ==
            ItemDrop.ItemData.ItemType.Shield;
    }

    private static bool HasMeleeWeapon(Character c)
    {
        var item = (c as Humanoid)?.GetCurrentWeapon();
        // Bows are excluded explicitly before IsMelee is consulted.
        return item != null && item.m_shared.m_skillType != Skills.SkillType.Bows
            && IsMelee(item.m_shared.m_skillType);
    }

    /// <summary>
    /// Returns null unless the plugin exists and the selected class is a Viking class. A
    /// shieldbearer state is also dropped while no shield is held, which switches off every
    /// shieldbearer bonus.
    /// </summary>
    private static Progression VikingState(Character c)
    {
        if (Instance == null || !VikingTrees.IsViking(Instance._state.ClassId)) return null;
        var active = ActiveState(c, Instance._state.ClassId);
        return active?.ClassId == "shieldbearer" && !HasShield(c) ? null : active;
    }

    private static float VikingBonus(Character c, Bonus bonus)
    {
        var state = VikingState(c);
        // Without an active Viking state, every bonus is 0.
        return state == null ? 0f : VikingTrees.Value(state, bonus);
    }

    /// <summary>
    /// Registers the four Viking status effects once per ObjectDB instance. A new ObjectDB runs
    /// this again, and the per-hash checks stop duplicates. Without the Staff_shield template,
    /// `_vikingDatabase` stays unset, so every Grant/Slow helper does nothing.
    /// </summary>
    private void RegisterVikingWard()
    {
        ObjectDB db = ObjectDB.instance;
        if (db == null || db == _vikingDatabase) return;
        var template = db.GetStatusEffect("Staff_shield".GetStableHashCode()) as SE_Shield;
        if (template == null) return;
        if (db.GetStatusEffect(OathWard.Hash) == null)
        {
            var ward = ScriptableObject.CreateInstance<OathWard>();
            ward.name = "Oathbound_OathWard";
            ward.m_name = "Oathward"; ward.m_tooltip = "15 damage protection for 6 seconds. Does not stack with magic barriers.";
            ward.m_icon = template.m_icon; ward.m_ttl = 6f; ward.m_startEffects = template.m_startEffects;
            ward.HitEffects = template.m_hitEffects; ward.BreakEffects = template.m_breakEffects;
            db.m_StatusEffects.Add(ward);
        }
        if (db.GetStatusEffect(OathWard.MendingHash) == null)
        {
            var ward = ScriptableObject.CreateInstance<OathWard>();
            ward.name = "Oathbound_OathWardMending";
            ward.m_name = "Oathward"; ward.m_tooltip = "Damage protection that mends its bearer when it breaks.";
            ward.m_icon = template.m_icon; ward.m_ttl = 6f; ward.m_startEffects = template.m_startEffects;
            // The mending variant differs only by its Mend value of 6.
            ward.HitEffects = template.m_hitEffects; ward.BreakEffects = template.m_breakEffects; ward.Mend = 6f;
            db.m_StatusEffects.Add(ward);
        }
        if (db.GetStatusEffect(OathResolve.Hash) == null)
        {
            var resolve = ScriptableObject.CreateInstance<OathResolve>();
            resolve.name = "Oathbound_OathResolve"; resolve.m_name = "Hold the Line";
            resolve.m_tooltip = "Taking 15% less enemy damage."; resolve.m_icon = template.m_icon; resolve.m_ttl = 5f;
            db.m_StatusEffects.Add(resolve);
        }
        if (db.GetStatusEffect(HuscarlSlow.Hash) == null)
        {
            var slow = ScriptableObject.CreateInstance<HuscarlSlow>();
            slow.name = "Oathbound_RunThemDown"; slow.m_name = "Run Down";
            slow.m_tooltip = "Movement slowed by a Huscarl's pursuit."; slow.m_icon = template.m_icon; slow.m_ttl = 3f;
            db.m_StatusEffects.Add(slow);
        }
        // Recorded only after every effect is present, so a failed template lookup retries on the
        // next call.
        _vikingDatabase = db;
    }
    private void GrantCoverWard(Player target, float amount, float duration, bool mend)
    {
        RegisterVikingWard();
        if (_vikingDatabase == null || target.IsDead()) return;
        // The duration is truncated to an int and passed, together with amount, as the extra level
        // arguments the ward receives.
        target.GetSEMan().AddStatusEffect(mend ? OathWard.MendingHash : OathWard.Hash, true, (int)duration, amount);
    }
    private void GrantResolve(Player target) {
        RegisterVikingWard();
        if (_vikingDatabase == null || target.IsDead()) return;
        target.GetSEMan().AddStatusEffect(OathResolve.Hash, true);
    }
    private void SlowEnemy(Character enemy) {
        RegisterVikingWard();
        if (_vikingDatabase == null || enemy == null || enemy.IsDead()) return;
        enemy.GetSEMan().AddStatusEffect(HuscarlSlow.Hash, true);
    }
    /// <summary>
    /// Picks other living, non-teleporting, non-hostile players within range and in clear line. The
    /// most wounded by health percentage come first, then the nearest, up to `limit`.
    /// </summary>
    private Player[] NearbyVikingAllies(Player player, float range, int limit)
        => Character.GetAllCharacters().OfType<Player>().Where(p => p != player && !p.IsDead() &&
                !p.IsTeleporting() && !BaseAI.IsEnemy(player, p) && Vector3.Distance(
                p.GetCenterPoint(), player.GetCenterPoint()) <= range &&
                ClearPath(player.GetCenterPoint(), p)).OrderBy(
                p => p.GetHealthPercentage()).ThenBy(p => Vector3.SqrMagnitude(
                p.transform.position - player.transform.position)).Take(limit).ToArray();
    private void TickVikings(Player player, bool dodgeStarted)
    {
        // The migration notice also clears the ability notice, so a migrated player sees only one
        // message. Persist stores the cleared flags.
        if (_migrationNoticePending) { _migrationNoticePending = false; _abilityNoticePending = false; Persist();
            Notify("Warrior is now Huscarl. Your EXP and level are preserved; spent talent points were refunded for the new tree."); }
        if (_abilityNoticePending) { _abilityNoticePending = false; Persist();
            Notify("Every class gained an active ability. Your EXP and levels are preserved; spent talent points were refunded so you can spend them on the new trees."); }
        if (!HasShield(player)) _vikings.LoseShield();
        bool grounded = player.IsOnGround();
        // Airborne fall damping while the weightless window is open and the talent applies.
        // Because the vertical speed is negative, max(v, 0.6v) cuts it to 60% on each tick: -10
        // becomes -6.
        if (!grounded && Time.unscaledTime < _weightlessUntil && !player.IsSwimming() && _vikings.Weightless(_state))
        {
            Rigidbody body = player.GetComponent<Rigidbody>();
            if (body != null && body.linearVelocity.y < 0f)
            { Vector3 velocity = body.linearVelocity; velocity.y = Mathf.Max(velocity.y, velocity.y * .6f); body.linearVelocity = velocity; }
        }
        // Teleports, cutscenes and swimming end any running Viking buffs.
        if (player.IsTeleporting() || player.InCutscene() || player.IsSwimming()) _vikings.CancelBuffs();
        // Land is called on every grounded tick. The descent fires only on the air-to-ground
        // transition, because `_vikingWasGrounded` must still be false from the previous tick.
        if (grounded && _vikings.Land(_state, Time.unscaledTime) && !_vikingWasGrounded &&
            !player.IsTeleporting() && !player.InCutscene() && !player.IsSwimming()) HeraldDescent(player);
        _vikingWasGrounded = grounded;
        // During a respite window, heals 2 HP every 2 seconds.
        if (_respiteUntil > Time.unscaledTime && Time.unscaledTime >= _respiteNext && !player.IsDead())
        { _respiteNext = Time.unscaledTime + 2f; player.Heal(2f, false); }
        if (dodgeStarted) _vikings.Dodge(_state, Time.unscaledTime);
    }
    /// <summary>
    /// Hits the nearest living enemies within the tuned reach and with a clear path, up to
    /// DescentTargets. The list is copied before damage is dealt. The horn talent, on a 25-second
    /// cooldown, grants resolve to the player and up to 4 allies within 6 m.
    /// </summary>
    private void HeraldDescent(Player player)
    {
        ValkyrieTuning tuning = VikingCombat.ValkTuning(_state);
        foreach (Character enemy in Character.GetAllCharacters().Where(c => c != null && c.GetHealth() > 0f &&
            EnemyHit(player, c) && Vector3.Distance(player.GetCenterPoint(), c.GetCenterPoint()) <=
            tuning.DescentReach && ClearPath(player.GetCenterPoint(), c)).OrderBy(
            c => (c.transform.position - player.transform.position).sqrMagnitude).Take(tuning.DescentTargets).ToArray())
        { DealVikingImpact(player, enemy, tuning.DescentDamage, 12f); if (_state.Has("v_clap_shock")) SlowEnemy(enemy); }
        if (_vikings.Trigger(_state, "v_call_horn", Time.unscaledTime, 25.0)) { GrantResolve(player); foreach (Player ally in NearbyVikingAllies(player, 6f, 4)) GrantResolve(ally); }
    }
    /// <summary>
    /// Builds a hit that cannot be blocked or dodged and uses no skill, aimed from the player
    /// toward the enemy. Damage of 0 still applies the push.
    /// </summary>
    private static void DealVikingImpact(Player player, Character enemy, float damage, float push)
    {
        if (enemy == null || enemy.IsDead() || !EnemyHit(player, enemy)) return;
        var hit = new HitData { m_point = enemy.GetCenterPoint(), m_dir = (enemy.transform.position - player.transform.position).normalized,
            m_pushForce = push, m_ranged = true, m_skill = Skills.SkillType.None, m_blockable = false, m_dodgeable = false };
        // Only positive damage is written, so a zero value gives a push-only hit.
        if (damage > 0f) hit.m_damage.m_blunt = damage;
        hit.SetAttacker(player);
        enemy.Damage(hit);
    }
    private void VikingKill(Player player, bool melee)
    {
        // Only melee kills made with a melee weapon while a Viking state is active count.
        if (!melee || !HasMeleeWeapon(player) || VikingState(player) == null) return;
        double now = Time.unscaledTime;
        // The kill is recorded first, so the recovery, stamina and respite checks below see it.
        _vikings.Kill(_state, now, true);
        if (_vikings.KillRecovery(_state, now)) player.Heal(3f, false);
        float refund = _vikings.KillStamina(_state, now, _lastVictimStaggered);
        if (refund > 0f) player.AddStamina(refund);
        // A respite lasts 6 seconds, and its first heal comes 2 seconds after the kill.
        if (_vikings.Respite(_state, now)) { _respiteUntil = now + 6.0; _respiteNext = now + 2.0; }
        _lastVictimStaggered = false;
        ValkyrieTuning tuning = VikingCombat.ValkTuning(_state);
        // Mercy heals the player and the most wounded nearby allies. Stamina is granted only when
        // the tuning gives a positive amount.
        if (_vikings.Trigger(_state, "v_mercy", now, tuning.MercyCooldown)) {
            player.Heal(tuning.MercySelf, false);
            if (tuning.MercyStamina > 0f) player.AddStamina(tuning.MercyStamina);
            foreach (Player ally in NearbyVikingAllies(player, tuning.MercyReach, tuning.MercyAllies)) {
                ally.Heal(tuning.MercyAlly, false);
                if (tuning.MercyStamina > 0f) ally.AddStamina(tuning.MercyStamina);
            }
        }
    }

    /// <summary>
    /// Network time in whole seconds.
    /// </summary>
    internal static long BloodTime => ZNet.instance.GetTime().Ticks / TimeSpan.TicksPerSecond;
    /// <summary>
    /// A character counts as a summon when its ZDO carries an owner ID that is not none. A missing
    /// view or ZDO gives false.
    /// </summary>
    internal static bool IsBloodSummon(Character c) =>
        c != null && c.GetComponent<ZNetView>()?.GetZDO()?.GetZDOID(SummonOwner).IsNone() == false;
    /// <summary>
    /// Players are credited directly. A summon's kill goes to its owner only when that owner is
    /// loaded, alive and currently a warlock; otherwise null.
    /// </summary>
    private static Player BloodKillOwner(Character attacker)
    {
        if (attacker is Player player) return player;
        if (!IsBloodSummon(attacker)) return null;
        ZDOID owner = attacker.GetComponent<ZNetView>().GetZDO().GetZDOID(SummonOwner);
        var instance = ZNetScene.instance.FindInstance(owner)?.GetComponent<Player>();
        return instance != null && !instance.IsDead() && instance.GetComponent<ZNetView>().GetZDO()
            .GetString("oathbound.activeclass", "") == "warlock" ? instance : null;
    }
    /// <summary>
    /// Same once-per-ObjectDB pattern as the Viking effects, with 20-second wards. The mending
    /// variant mends 15.
    /// </summary>
    private void RegisterBloodEffects()
    {
        ObjectDB db = ObjectDB.instance;
        if (db == null || db == _bloodDatabase) return;
        var template = db.GetStatusEffect("Staff_shield".GetStableHashCode()) as SE_Shield;
        if (template == null) return;
        if (db.GetStatusEffect(BloodWard.Hash) == null)
        {
            var ward = ScriptableObject.CreateInstance<BloodWard>();
            ward.name = "Oathbound_BloodWard";
            ward.m_name = "Blood Ward";
            ward.m_tooltip = "A temporary blood barrier. Does not stack with native shields.";
            ward.m_icon = template.m_icon;
            ward.m_ttl = 20;
            ward.m_startEffects = template.m_startEffects;
            ward.HitEffects = template.m_hitEffects;
            ward.BreakEffects = template.m_breakEffects;
            db.m_StatusEffects.Add(ward);
        }
        if (db.GetStatusEffect(BloodWard.MendingHash) == null)
        {
            var ward = ScriptableObject.CreateInstance<BloodWard>();
            ward.name = "Oathbound_BloodWardMending";
            ward.m_name = "Blood Ward";
            ward.m_tooltip = "A temporary blood barrier that mends its bearer when it breaks.";
            ward.m_icon = template.m_icon;
            ward.m_ttl = 20f;
            ward.Mend = 15f;
            ward.m_startEffects = template.m_startEffects;
            ward.HitEffects = template.m_hitEffects;
            ward.BreakEffects = template.m_breakEffects;
            db.m_StatusEffects.Add(ward);
        }
        _bloodDatabase = db;
    }
    /// <summary>
    /// RegisterBloodEffects runs on every call, while the summon upkeep is throttled to twice per
    /// unscaled second.
    /// </summary>
    private void TickBloodWorld()
    {
        RegisterBloodEffects();
        if (ZNetScene.instance == null || ZNet.instance == null ||
            Time.unscaledTime < _bloodWorldAt) return;
        _bloodWorldAt = Time.unscaledTime + .5f;
        // The list is copied because summons may be destroyed while it is walked.
        foreach (Character summon in Character.GetAllCharacters().Where(IsBloodSummon).ToArray())
        {
            ZNetView view = summon.GetComponent<ZNetView>();
            // Only the client that owns a summon's ZDO manages it.
            if (!view.IsOwner()) continue;
            ZDO zdo = view.GetZDO();
            var owner = ZNetScene.instance.FindInstance(
                zdo.GetZDOID(SummonOwner))?.GetComponent<Player>();
            ZDO ownerZdo = owner?.GetComponent<ZNetView>()?.GetZDO();
            // Despawns the summon when its owner is missing, dead, no longer a warlock, no longer
            // has the summon talent, or more than 100 m away.
            if (owner == null || owner.IsDead() ||
                ownerZdo == null ||
                ownerZdo.GetString("oathbound.activeclass", "") != "warlock" ||
                !ownerZdo.GetBool("oathbound.summonlearned", false) ||
                Vector3.Distance(
                    owner.transform.position, summon.transform.position) > 100)
                ZNetScene.instance.Destroy(summon.gameObject);
            else
            {
                string role = zdo.GetString("oathbound.summonrole", "");
                // The owner publishes a target max health per role; "bow" uses the archer key and
                // every other role uses the guardian key.
                float health = ownerZdo.GetFloat(
                    role == "bow" ? SummonArcherHealth : SummonGuardianHealth,
                    summon.GetMaxHealth());
                // Keeps the health fraction: 50/100 HP with a new max of 200 becomes 100/200. The
                // clamp to at least 1 keeps a resync from killing the summon.
                if (health > 0f && Mathf.Abs(health - summon.GetMaxHealth()) > .01f)
                {
                    float ratio = summon.GetMaxHealth() > 0f ? summon.GetHealth() / summon.GetMaxHealth() : 1f;
                    summon.SetMaxHealth(health);
                    summon.SetHealth(Mathf.Clamp(health * ratio, 1f, health));
                }
                // Each stat comes from the owner's ZDO, falling back to the summon's stored value
                // and then to the defaults 0.2, 1 and 0.
                zdo.Set(SummonPower, ownerZdo.GetFloat(
                    SummonPower, zdo.GetFloat(SummonPower, .2f)));
                zdo.Set(SummonGuard, ownerZdo.GetFloat(SummonGuard, zdo.GetFloat(SummonGuard, 1f)));
                zdo.Set(SummonRegen, ownerZdo.GetFloat(SummonRegen, zdo.GetFloat(SummonRegen, 0f)));
                float regen = zdo.GetFloat(SummonRegen, 0f);
                // Half the regen is applied per half-second tick, so regen is a per-second rate.
                if (regen > 0f && summon.GetHealth() > 0f && summon.GetHealth() < summon.GetMaxHealth())
                    summon.Heal(regen * .5f, false);
            }
        }
    }

    /// <summary>
    /// Casts from just above the body centre along the aim direction. Only the nearest hit that is
    /// not the player decides the result: a living enemy is returned, while terrain, a piece or a
    /// friendly character blocks the shot and gives null.
    /// </summary>
    private Character BloodTarget(Player player, float range = 20)
    {
        Vector3 eye = player.GetCenterPoint() + Vector3.up * .25f;
        foreach (RaycastHit hit in Physics.RaycastAll(eye, player.GetAimDir(eye), range,
            LayerMask.GetMask("character", "character_net", "character_ghost",
                "character_noenv", "hitbox", "Default", "static_solid", "piece", "terrain"),
            QueryTriggerInteraction.Ignore).OrderBy(h => h.distance))
        {
            Character c = hit.collider.GetComponentInParent<Character>();
            if (c == player) continue;
            return c != null && c.GetHealth() > 0 && EnemyHit(player, c) ? c : null;
        }
        return null;
    }
    /// <summary>
    /// Resolves the target locked by CheckBloodCast and allows 2 m of extra reach. It still
    /// requires the target to be alive, hostile and in clear line.
    /// </summary>
    private Character LockedBloodTarget(Player player, float range = 20)
    {
        if (_bloodAimed.IsNone()) return null;
        var c = ZNetScene.instance.FindInstance(_bloodAimed)?.GetComponent<Character>();
        return c != null && c.GetHealth() > 0 && EnemyHit(player, c) &&
            Vector3.Distance(player.GetCenterPoint(), c.GetCenterPoint()) <= range + 2 &&
            ClearPath(player.GetCenterPoint(), c) ? c : null;
    }
    /// <summary>
    /// Counts this player's summons that are still alive.
    /// </summary>
    internal int BloodSummons(Player player) =>
        Character.GetAllCharacters().Count(c => IsBloodSummon(c) &&
            c.GetComponent<ZNetView>().GetZDO().GetZDOID(SummonOwner) ==
                player.GetZDOID() && c.GetHealth() > 0);
    /// <summary>
    /// Siphon and Wither use their tuned ranges; every other kind uses 20 m.
    /// </summary>
    private static float BloodReach(WarlockTuning tune, ClassSpell spell) => spell.Kind switch
    { SpellKind.Siphon => tune.SiphonRange, SpellKind.Wither => tune.CurseRange, _ => 20f };
    /// <summary>
    /// Pre-cast checks, each of which notifies the player and returns false on failure. A summon
    /// needs a spawn point, and Siphon and Wither lock the aimed enemy into `_bloodAimed` for later
    /// use. A ward is refused while any shield effect is active.
    /// </summary>
    private bool CheckBloodCast(Player player, ClassSpell spell)
    {
        RegisterBloodEffects();
        if (_bloodDatabase == null) {
            Notify("Blood magic is unavailable in this game version.");
            return false;
        }
        var tune = new WarlockTuning(_state);
        if (spell.Kind is SpellKind.Guardian or SpellKind.Archer &&
            !BloodSpawnPoint(player, out _)) { Notify("Find clear ground nearby to summon."); return false; }
        if (spell.Kind is SpellKind.Siphon or SpellKind.Wither)
        {
            float reach = BloodReach(tune, spell);
            Character target = BloodTarget(player, reach);
            if (target == null) { Notify($"Aim at a visible enemy within {reach:0} metres."); return false; }
            _bloodAimed = target.GetZDOID();
        }
        if (spell.Kind == SpellKind.Ward && player.GetSEMan().GetStatusEffects().Any(
            s => s is SE_Shield)) { Notify("Your existing magic barrier already protects you."); return false; }
        return true;
    }
    private static bool BloodSpawnPoint(Player player, out Vector3 point)
        => FindBloodSpawnPoint(player, out point, 0);
    /// <summary>
    /// Tries six directions 2.5 m out around the facing, with the whole set turned by slot × 60°.
    /// The first candidate that passes wins, and `point` stays zero when none does.
    /// </summary>
    private static bool FindBloodSpawnPoint(Player player, out Vector3 point, int slot)
    {
        point = Vector3.zero;
        foreach (float angle in new[] { 0f, 60f, -60f, 120f, -120f, 180f })
        {
            Vector3 candidate = player.transform.position + Quaternion.Euler(
                0, angle + slot * 60, 0) * player.transform.forward * 2.5f;
            // Drops a ray from 2 m above the candidate down 5 m, so ground from 2 m above to 3 m
            // below the player's height is accepted.
            if (!Physics.Raycast(candidate + Vector3.up * 2f, Vector3.down, out RaycastHit ground,
                5f, LayerMask.GetMask("terrain", "piece", "static_solid", "Default"),
                QueryTriggerInteraction.Ignore)) continue;
            // The point is set 0.1 m above the hit surface.
            candidate = ground.point + Vector3.up * .1f;
            // Rejects slopes with normal.y of 0.6 or less, space taken in a 0.3 m capsule from 0.4
            // to 1.5 m up, and spots the player cannot see from its centre.
            if (ground.normal.y <= .6f || Physics.CheckCapsule(
                candidate + Vector3.up * .4f, candidate + Vector3.up * 1.5f, .3f,
                LayerMask.GetMask("piece", "static_solid", "Default", "character",
                    "character_net", "character_noenv"), QueryTriggerInteraction.Ignore) ||
                Physics.Linecast(player.GetCenterPoint(), candidate + Vector3.up, LayerMask.GetMask(
                    "piece", "static_solid", "terrain", "Default"), QueryTriggerInteraction.Ignore))
                continue;
            point = candidate;
            return true;
        }
        return false;
    }
}
