/*
 * Runs the local player's class defense each frame and draws its effects, and runs the lifecycle
 * of the dragonsworn whelp companion. TickDefense and ConfirmDefenseStrike feed movement, posture
 * and strike facts into _defense, then ObserveDefenseReady turns readiness changes into throttled
 * broadcast effects. Incoming effects come back through PlayDefenseVfx, which builds short-lived
 * bursts from game prefabs recoloured to the class tint. The dragon methods share the _dragon*
 * fields: LoadDragon resets them and decodes saved data, TickDragon calls, recalls and watches the
 * pet, and StowDragon and DragonFell clear its token and persist state through SaveDragon.
 */
using System;
using System.Linq;
using System.Text;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Managers;
using Jotunn.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Warrior.Core;

namespace Warrior.Mod
{
    public sealed partial class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Per-frame defense update for the local player; _defensePosition, _defensePositionPlayer
        /// and _defensePositionClass are stored at the end, so each call compares against the
        /// previous call's position.
        /// </summary>
        private void TickDefense(Player player)
        {
            // Time.unscaledTime ignores Time.timeScale, so defense timers keep running when the
            // game's time scale changes.
            var now = Time.unscaledTime;
            // Retried every tick because registration returns without registering while ObjectDB
            // or the Staff_shield source is not yet available.
            RegisterDefenseShelter();
            _defense.SetMaximumHealth(player.GetMaxHealth());
            _defense.Tick(_state, now);
            var view = player.GetComponent<ZNetView>();
            // Only the owning client writes its ZDO; the class is published only while the defense
            // rank is above zero, otherwise an empty string clears it.
            if (view != null && view.IsValid() && view.IsOwner())
                view.GetZDO().Set(DefenseClassKey, DefenseTree.Rank(_state) > 0 ? _state.ClassId : "");
            var position = player.transform.position;
            // After a player or class switch the stored position is stale, so that first tick
            // counts neither travel nor standing still.
            var sameClass = _defensePositionPlayer == player && _defensePositionClass == _state.ClassId;
            var delta = position - _defensePosition;
            // Height is dropped so jumping or falling does not count as travel: moving from
            // (0,0,0) to (3,5,4) gives a horizontal distance of 5.
            delta.y = 0;
            var posture = sameClass && !player.IsTeleporting() && !player.InCutscene() && !player.IsDead();
            // Travel counts only on the ground, out of water and outside a dodge, with move input
            // above 0.01 squared (0.1 in length).
            if (posture && player.IsOnGround() && !player.IsSwimming() && !player.InDodge() && player.GetMoveDir().sqrMagnitude > 0.01f)
                _defense.Travel(_state, now, delta.magnitude);
            _defense.Air(_state, now, !player.IsOnGround() && !player.IsSwimming() &&
                !player.IsTeleporting() && !player.InCutscene());
            // Standing still needs under 0.02 horizontal units moved since the last tick and
            // near-zero move input, on top of the posture conditions.
            _defense.Posture(_state, now, posture && delta.magnitude < 0.02f && player.GetMoveDir().sqrMagnitude < 0.01f,
                player.InAttack(), WieldsGreatsword(player));
            ObserveDefenseReady(player);
            _defensePosition = position;
            _defensePositionPlayer = player;
            _defensePositionClass = _state.ClassId;
        }

        /// <summary>
        /// The status label is created on first use and is hidden when the status is empty or the
        /// menu is open.
        /// </summary>
        private void UpdateDefenseHud()
        {
            if (!_progressHud)
                return;
            // When progression is unavailable the status is empty, which hides the label.
            var status = CanProgress ? _defense.Status(_state, Time.unscaledTime) : "";
            if (!_defenseStatus)
                _defenseStatus = Text(_progressHud, "DefenseStatus", "", 320, -26, 390, 24, 14, _progressHudClass, Pale, TextAlignmentOptions.Left);
            _defenseStatus.gameObject.SetActive(status.Length > 0 && !_open);
            _defenseStatus.text = status;
        }

        /// <summary>
        /// Registers the shelter effect at most once, borrowing icon and start, hit and break
        /// effects from the game's Staff_shield. If that effect is missing, nothing is registered
        /// and later calls try again.
        /// </summary>
        private void RegisterDefenseShelter()
        {
            var objects = ObjectDB.instance;
            if (objects == null || objects.GetStatusEffect(DefenseShelter.Hash) != null)
                return;
            if (!(objects.GetStatusEffect(StringExtensionMethods.GetStableHashCode("Staff_shield")) is SE_Shield source))
                return;
            var effect = ScriptableObject.CreateInstance<DefenseShelter>();
            effect.name = "Oathbound_DefenseShelter";
            effect.m_name = "Shield Shelter";
            // Six seconds, the same duration GrantDefenseShelter passes when adding the effect.
            effect.m_ttl = 6;
            effect.m_icon = source.m_icon;
            effect.m_startEffects = source.m_startEffects;
            effect.HitEffects = source.m_hitEffects;
            effect.BreakEffects = source.m_breakEffects;
            objects.m_StatusEffects.Add(effect);
        }

        /// <summary>
        /// The shelter never stacks: a dead target, or one already holding any shelter, ward or
        /// shield effect, gets nothing, whatever the amount.
        /// </summary>
        private void GrantDefenseShelter(Player target, float amount)
        {
            RegisterDefenseShelter();
            if (target.IsDead() ||
                target.GetSEMan().GetStatusEffects().Any(s =>
                    s is DefenseShelter or OathWard or BloodWard or SE_Shield))
                return;
            target.GetSEMan().AddStatusEffect(DefenseShelter.Hash, false, 6, amount, -1);
        }

        /// <summary>
        /// Forwards a confirmed hit on an enemy to the defense model. Only monk, berserker and
        /// breaker get a weapon check (fists, paired axes, two-handed axe); for every other class
        /// the last branch yields false.
        /// </summary>
        private void ConfirmDefenseStrike(Character victim, float lost, bool staggered)
        {
            var player = Player.m_localPlayer;
            if (player == null || ActiveState(player, _state.ClassId) == null || !EnemyHit(player, victim))
                return;
            var ready = _state.ClassId == "monk" ? Fists(player) :
                _state.ClassId == "berserker" ? WieldsPairedAxes(player) :
                _state.ClassId == "breaker" && WieldsTwoHandedAxe(player);
            // Maximum health is refreshed before Strike because it may have changed since the last
            // tick.
            _defense.SetMaximumHealth(player.GetMaxHealth());
            _defense.Strike(_state, Time.unscaledTime, lost, staggered, ready);
            ObserveDefenseReady(player);
        }

        // The same owner, token, carried state, and range check as sanctioned mark access;
        // neither the creature name nor an entry tag alone can receive another shelter.
        private bool DefenseCompanionNear(Player player, Character pet, string ownerKey, string tokenKey, string token, float range)
        {
            // An empty token always fails, so once the player's token is cleared (as StowDragon
            // and DragonFell do), no companion qualifies.
            var view = pet?.GetComponent<ZNetView>();
            var zdo = pet != null && view != null && view.IsValid() ? view.GetZDO() : null;
            return pet != null && !pet.IsDead() && pet.GetHealth() > 0 && zdo != null &&
                token.Length > 0 && zdo.GetZDOID(ownerKey) == player.GetZDOID() &&
                zdo.GetString(tokenKey, "") == token &&
                player.GetComponent<ZNetView>().GetZDO().GetString(tokenKey, "") == token &&
                Vector3.Distance(player.transform.position, pet.transform.position) <= range;
        }

        /// <summary>
        /// Used when the class changes, so the previous class's effect cooldowns do not delay the
        /// new class's first effects.
        /// </summary>
        private void ResetDefenseVfxState()
        {
            _defenseVisualReady = false;
            _defenseVisualClass = "";
            _defenseReadyVfxAt = _defenseHitVfxAt = _defenseBreakVfxAt = 0;
        }

        /// <summary>
        /// Plays the ready effect only when readiness turns from false to true, and at most once
        /// per 0.7 seconds. Mage readiness is any eitr, warlock a remaining ward, breaker stagger
        /// prevention, and every other class a remaining guard.
        /// </summary>
        private void ObserveDefenseReady(Player player)
        {
            if (_defenseVisualClass != _state.ClassId) { ResetDefenseVfxState(); _defenseVisualClass = _state.ClassId; }
            var ready = DefenseTree.Rank(_state) > 0 &&
                (_state.ClassId == "mage" ? player.GetEitr() > 0 :
                _state.ClassId == "warlock" ? _defense.WardRemaining > 0 :
                _state.ClassId == "breaker" ? _defense.PreventStagger(_state, Time.unscaledTime, WieldsTwoHandedAxe(player)) :
                _defense.GuardRemaining > 0);
            // Example: ready at 10.0 sends a burst and blocks until 10.7; if readiness drops at
            // 10.2 and returns at 10.5, no burst plays, and _defenseVisualReady is already true at
            // 10.7, so none plays then either.
            if (ready && !_defenseVisualReady && Time.unscaledTime >= _defenseReadyVfxAt)
            {
                _defenseReadyVfxAt = Time.unscaledTime + 0.7f;
                SendDefenseVfx(VfxKind.DefenseReady, player, ZDOID.None);
            }
            _defenseVisualReady = ready;
        }

        /// <summary>
        /// Hits and breaks have separate cooldowns, 0.35 and 0.5 seconds, so a recent hit never
        /// suppresses a break effect. A companion's ZDOID is sent as the target.
        /// </summary>
        private void DefenseImpactVfx(Player player, bool broken, Character companion = null)
        {
            var now = Time.unscaledTime;
            if (broken ? now < _defenseBreakVfxAt : now < _defenseHitVfxAt)
                return;
            if (broken) _defenseBreakVfxAt = now + 0.5f;
            else _defenseHitVfxAt = now + 0.35f;
            SendDefenseVfx(broken ? VfxKind.DefenseBreak : VfxKind.DefenseHit, player,
                companion != null ? companion.GetZDOID() : ZDOID.None);
        }

        /// <summary>
        /// Warns once per plugin instance; later effect failures are swallowed without logging.
        /// </summary>
        private void DefenseVfxFailure(Exception ex)
        {
            if (!_defenseVfxWarning)
            {
                _defenseVfxWarning = true;
                Logger.LogWarning("Defense visual unavailable; protection is unchanged: " + ex.Message);
            }
        }

        /// <summary>
        /// Networking or effect errors are contained so a failed visual never interrupts the
        /// defense logic that called it.
        /// </summary>
        private void SendDefenseVfx(VfxKind kind, Player player, ZDOID target)
        {
            try { BroadcastVfx(kind, player.GetCenterPoint(), player.transform.forward, target, _state.ClassId, 0); }
            catch (Exception ex) { DefenseVfxFailure(ex); }
        }

        /// <summary>
        /// Any id not listed, including "dragonsworn", falls through to DragonGlow.
        /// </summary>
        private static Color DefenseColor(string id) => id switch
        {
            "mage" => new Color(0.30f, 0.65f, 1.00f),
            "warlock" => new Color(0.72f, 0.30f, 1.00f),
            "huscarl" => HuscarlGlow,
            "shieldbearer" => ShieldGlow,
            "valkyrie" => SpearGlowColor,
            "ranger" => RangerGlow,
            "rogue" => RogueGlow,
            "monk" => MonkGlow,
            "berserker" => BerserkerGlow,
            "highlander" => new Color(0.78f, 0.85f, 0.95f),
            "breaker" => BreakerGlow,
            "hunter" => HunterGlow,
            _ => DragonGlow
        };

        // Prefabs only donate meshes/materials/particles: copied audio, lights, and colliders are disabled.
        private void DefenseNativeArt(GameObject root, GameObject prefab, Vector3 position,
            float scale, Color tint)
        {
            if (prefab == null)
                return;
            // Cloned under root, so destroying the burst root also removes this art.
            var instance = LocalClone(prefab, root.transform);
            instance.transform.position = position;
            instance.transform.localScale *= scale;
            foreach (var audio in instance.GetComponentsInChildren<AudioSource>(true))
            {
                audio.Stop();
                audio.enabled = false;
            }
            foreach (var light in instance.GetComponentsInChildren<Light>(true))
                light.enabled = false;
            foreach (var collider in instance.GetComponentsInChildren<Collider>(true))
                collider.enabled = false;

            // Keeps only alpha, so over-lifetime colours fade the particles without shifting the
            // hue set by startColor.
            Color Neutral(Color color) => new Color(1, 1, 1, color.a);
            Gradient NeutralGradient(Gradient original)
            {
                var result = new Gradient();
                // Colour keys become white at both ends while the original alpha keys, and so the
                // fade timing, are kept.
                result.SetKeys(new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) }, original.alphaKeys);
                return result;
            }
            foreach (var renderer in instance.GetComponentsInChildren<Renderer>(true))
            {
                var materials = renderer.sharedMaterials;
                for (var index = 0; index < materials.Length; index++)
                {
                    var material = materials[index];
                    if (material == null)
                        continue;
                    // Overrides go into a per-slot property block, so the shared material asset is
                    // never changed; existing overrides are read first and kept.
                    var block = new MaterialPropertyBlock();
                    renderer.GetPropertyBlock(block, index);
                    var shader = material.shader;
                    for (var property = 0; property < shader.GetPropertyCount(); property++)
                    {
                        if (shader.GetPropertyType(property) != UnityEngine.Rendering.ShaderPropertyType.Color)
                            continue;
                        var nameId = shader.GetPropertyNameId(property);
                        var authored = material.GetColor(nameId);
                        var authoredPeak = Mathf.Max(authored.r, authored.g, authored.b);
                        // Colours with no brightness stay as authored.
                        if (authoredPeak <= 0)
                            continue;
                        // The tint is scaled by the authored peak so bright and dim parts keep
                        // their relative strength: authored (0.2,0.8,0.4,0.5) with tint
                        // (0.3,0.65,1.0) gives (0.24,0.52,0.8,0.5).
                        var normalized = tint * authoredPeak;
                        normalized.a = authored.a;
                        block.SetColor(nameId, normalized);
                    }
                    renderer.SetPropertyBlock(block, index);
                }
            }
            foreach (var particle in instance.GetComponentsInChildren<ParticleSystem>(true))
            {
                var main = particle.main;
                main.startColor = tint;
                var colorOverLifetime = particle.colorOverLifetime;
                if (colorOverLifetime.enabled)
                {
                    var gradient = colorOverLifetime.color;
                    if (gradient.mode == ParticleSystemGradientMode.Color)
                        gradient.color = Neutral(gradient.color);
                    else if (gradient.mode == ParticleSystemGradientMode.TwoColors)
                    {
                        gradient.colorMin = Neutral(gradient.colorMin);
                        gradient.colorMax = Neutral(gradient.colorMax);
                    }
                    else if (gradient.mode == ParticleSystemGradientMode.TwoGradients)
                    {
                        gradient.gradientMin = NeutralGradient(gradient.gradientMin);
                        gradient.gradientMax = NeutralGradient(gradient.gradientMax);
                    }
                    else
                        gradient.gradient = NeutralGradient(gradient.gradient);
                    colorOverLifetime.color = gradient;
                }
                // Clearing and restarting makes the particles emit freshly with the new colours.
                particle.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
                particle.Play(false);
            }
        }

        private void PlayDefenseVfx(VfxKind kind, Vector3 position, Vector3 forward, ZDOID owner,
            ZDOID target, string id)
        {
            // Any failure while building the burst goes to the one-time warning.
            try { DrawDefenseVfx(kind, position, forward, owner, target, id); }
            catch (Exception ex) { DefenseVfxFailure(ex); }
        }

        private void DrawDefenseVfx(VfxKind kind, Vector3 position, Vector3 forward, ZDOID owner,
            ZDOID target, string id)
        {
            // Unknown class ids and headless runs with no graphics device draw nothing.
            if (Classes.Find(id) == null || SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Null)
                return;
            // Destroyed bursts are pruned first; then, at 24 live bursts, the oldest is destroyed
            // to make room.
            _defenseBursts.RemoveAll(o => o == null);
            if (_defenseBursts.Count >= 24)
            {
                UnityEngine.Object.Destroy(_defenseBursts[0]);
                _defenseBursts.RemoveAt(0);
            }
            var root = new GameObject("OathboundDefense:" + id + ":" + (kind == VfxKind.DefenseReady ? "ready" : kind == VfxKind.DefenseBreak ? "break" : "hit"));
            root.transform.position = position;
            _defenseBursts.Add(root);
            var ready = kind == VfxKind.DefenseReady;
            var broken = kind == VfxKind.DefenseBreak;
            // Ready bursts last 0.80 s, breaks 0.65 s and hits 0.50 s.
            var duration = ready ? 0.80f : broken ? 0.65f : 0.50f;
            var tint = DefenseColor(id);
            var actor = VfxPlayer(owner);
            var pulse = root.AddComponent<DefenseVisualPulse>();
            // Configured at once with no link target; the final Configure call below adds the
            // monster link when one applies.
            pulse.Configure(duration, actor, null, false, tint, null);
            // Without a resolved actor, the feet are placed one unit below the burst position.
            var feet = actor != null ? actor.transform.position : position - Vector3.up;
            // Ground effects play at the defender's feet, the others where the hit landed.
            void NativeArt(string prefab, float scale, bool grounded) =>
                DefenseNativeArt(root, EffectPrefab(prefab), grounded ? feet : position, scale, tint);
            // Mage and warlock reuse the Staff_shield effect prefabs, taking only those containing
            // a particle system, at 0.7 scale; a plain hit also replays the start effects before
            // the hit effects.
            if (id == "mage" || id == "warlock")
            {
                var staffShield = ObjectDB.instance?.GetStatusEffect(
                        StringExtensionMethods.GetStableHashCode("Staff_shield")) as SE_Shield;
                        if (!ready && !broken && staffShield?.m_startEffects?.m_effectPrefabs != null)
                            foreach (var effect in staffShield.m_startEffects.m_effectPrefabs)
                                if (effect.m_prefab != null && effect.m_prefab.GetComponentInChildren<ParticleSystem>(true) != null)
                                    DefenseNativeArt(root, effect.m_prefab, position, 0.7f, tint);
                var nativeShield = ready ? staffShield?.m_startEffects :
                    broken ? staffShield?.m_breakEffects : staffShield?.m_hitEffects;
                if (nativeShield?.m_effectPrefabs != null)
                    foreach (var effect in nativeShield.m_effectPrefabs)
                        if (effect.m_prefab != null && effect.m_prefab.GetComponentInChildren<ParticleSystem>(true) != null)
                            DefenseNativeArt(root, effect.m_prefab, position, 0.7f, tint);
            }
            else if (id == "rogue" || id == "ranger")
            {
                NativeArt("fx_perfectdodge", ready ? 0.55f : 0.40f, true);
                if (id == "rogue") NativeArt("vfx_spawn_small", 0.20f, false);
            }
            else if (id == "monk")
            {
                NativeArt("fx_perfectdodge", 0.50f, true);
                NativeArt(ready ? "vfx_lootspawn" : "vfx_perfectblock", ready ? 0.25f : 0.45f, false);
            }
            else if (id == "valkyrie")
            {
                NativeArt("fx_perfectdodge", 0.55f, true);
                NativeArt("vfx_HitSparks", 0.40f, false);
            }
            else if (id == "breaker")
            {
                NativeArt("fx_Abomination_attack1", 0.22f, true);
                NativeArt(ready ? "vfx_perfectblock" : "vfx_HitSparks", ready ? 0.35f : 0.45f, false);
            }
            else if (id == "dragonsworn")
            {
                NativeArt("vfx_perfectblock", 0.50f, false);
                NativeArt("vfx_HitSparks", 0.40f, false);
            }
            else if (id == "hunter")
                NativeArt("vfx_perfectblock", 0.45f, false);
            else
                NativeArt(ready ? "vfx_perfectblock" : "vfx_HitSparks", ready ? 0.50f : broken ? 0.75f : 0.45f, false);
            GlowOn(root.transform, duration, 3, ready ? 0.45f : 0.70f, tint, duration);
            // The attacker is linked only for hunter and dragonsworn, and only when it lies within
            // 26 units of the defender.
            var monster = !target.IsNone() ? ZNetScene.instance?.FindInstance(target)?.GetComponent<Character>() : null;
            var shows = (id == "hunter" || id == "dragonsworn") && actor != null && monster != null &&
                Vector3.Distance(actor.transform.position, monster.transform.position) <= 26;
            pulse.Configure(duration, actor, shows ? monster : null, id == "dragonsworn", tint,
                shows ? DefenseLinkMaterial() : null);
        }

        /// <summary>
        /// Created once and cached in a static field; if the shader cannot be found, null is
        /// returned and the next call tries again.
        /// </summary>
        private static Material DefenseLinkMaterial()
        {
            if (_defenseLinkMaterial != null)
                return _defenseLinkMaterial;
            var shader = Shader.Find("Sprites/Default");
            if (shader != null)
                _defenseLinkMaterial = new Material(shader) { name = "OathboundDefenseLink" };
            return _defenseLinkMaterial;
        }

        /// <summary>
        /// Wall-clock Unix seconds, so revive and refusal cooldowns stored in the save keep
        /// counting between sessions.
        /// </summary>
        internal static long DragonNow => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>
        /// A whelp is any character whose ZDO holds a DragonOwner id other than none.
        /// </summary>
        internal static bool IsDragonWhelp(Character? character) =>
            character != null && !(character.GetComponent<ZNetView>()?.GetZDO()?.GetZDOID(DragonOwner) ?? ZDOID.None).IsNone();

        internal static bool IsOathboundCompanion(Character? character) =>
            IsHunterPet(character) || IsDragonWhelp(character);

        /// <summary>
        /// Looked up each time from _dragonPet; null while the pet is not loaded in the scene.
        /// </summary>
        private Character? CurrentDragonPet() => ZNetScene.instance?.FindInstance(_dragonPet)?.GetComponent<Character>();

        /// <summary>
        /// Clears all runtime dragon state before decoding. A FormatException sets _dragonBroken,
        /// which makes SaveDragon skip writing, so the stored data stays untouched, and makes
        /// TickDragon keep the whelp stowed.
        /// </summary>
        private void LoadDragon(Player player)
        {
            _dragonToken = "";
            _dragonPet = ZDOID.None;
            _dragonWasActive = false;
            _dragonMark = ZDOID.None;
            _dragonBroken = false;
            _dragonQuarry = ZDOID.None;
            _dragonQuarryUntil = 0;
            _dragonChaseUntil = 0;
            _dragonWardUntil = 0;
            _dragonFlight.Reset();
            try
            {
                _dragon = player.m_customData.TryGetValue(DragonSave, out var data) ? DragonBond.Decode(data) : new DragonBond();
            }
            catch (FormatException ex)
            {
                _dragonBroken = true;
                Logger.LogError("Dragonsworn companion data preserved; companion disabled: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the bond into the player's custom data. With a live pet, health is saved as a
        /// fraction, for example 30 of 120 gives 0.25; a pet at zero health is recorded as dead
        /// with the revive wait.
        /// </summary>
        private void SaveDragon()
        {
            if (_player == null || _dragonBroken)
                return;
            var pet = CurrentDragonPet();
            if (pet != null && pet.GetComponent<ZNetView>().IsValid())
            {
                _dragon.HealthFraction = Mathf.Clamp01(pet.GetHealth() / pet.GetMaxHealth());
                if (pet.GetHealth() <= 0)
                    _dragon.Die(DragonNow, new DragonTuning(_state).ReviveSeconds);
            }
            _player.m_customData[DragonSave] = _dragon.Encode();
        }

        /// <summary>
        /// Does nothing without a token. Saves first so the pet's health is captured, clears the
        /// token on the player's ZDO, then sends the pet a "stow" command carrying the old token
        /// before the local fields are reset.
        /// </summary>
        private void StowDragon()
        {
            if (_dragonToken.Length == 0)
                return;
            SaveDragon();
            _player?.GetComponent<ZNetView>()?.GetZDO()?.Set(DragonToken, "");
            var pet = CurrentDragonPet();
            if (pet != null)
                pet.GetComponent<ZNetView>()
                    .InvokeRPC(DragonCommand, _player.GetZDOID(), _dragonToken, "stow", Vector3.zero);
            _dragonToken = "";
            _dragonPet = ZDOID.None;
            _dragonMissingAt = 0;
            _dragonMark = ZDOID.None;
            _dragonQuarry = ZDOID.None;
            _dragonFlight.Reset();
        }

        /// <summary>
        /// Leaving dragonsworn, losing progression, broken save data, teleporting or a cutscene
        /// stows the whelp and clears _dragonWasActive, so the automatic call runs again when
        /// conditions return.
        /// </summary>
        private void TickDragon(Player player)
        {
            if (!(CanProgress && _state.ClassId == "dragonsworn" && !_dragonBroken) ||
                player.IsTeleporting() || player.InCutscene())
            {
                StowDragon(); _dragonWasActive = false; return;
            }
            var tuning = new DragonTuning(_state);
            var activePet = CurrentDragonPet();
            var airborne = activePet != null && activePet.GetHealth() > 0 &&
                (activePet.IsFlying() || activePet.transform.position.y - player.transform.position.y > 2);
            // Flight climb advances every frame; the pet counts as airborne when flying or more
            // than two units above the player.
            _dragonFlight.Climb(tuning, Time.unscaledDeltaTime, airborne);
            var zdo = player.GetComponent<ZNetView>().GetZDO();
            // The pet's stats are published on the player's ZDO every frame.
            zdo.Set("oathbound.dragon.health", DragonTree.Health(_state));
            zdo.Set("oathbound.dragon.damage", DragonTree.Damage(_state));
            zdo.Set("oathbound.dragon.stagger", DragonTree.Stagger(_state));
            zdo.Set("oathbound.dragon.regen", tuning.PetRegenSeconds);
            // During the ward window, the damage the pet takes is halved.
            zdo.Set("oathbound.dragon.guard", Time.unscaledTime < _dragonWardUntil
                ? tuning.PetDamageTaken * 0.5f : tuning.PetDamageTaken);
            // -1 marks that this build has no refusal.
            zdo.Set("oathbound.dragon.refusal", tuning.Refuses ? _dragon.Cooldown("refusal", DragonNow) : -1f);
            var canCall = !_open && !OtherUi() && !Hud.InRadial() && !Hud.IsPieceSelectionVisible() &&
                !player.InPlaceMode() &&
                !player.InAttack() && !player.InDodge() && !player.IsStaggering() && !player.IsSwimming();
            if (canCall && ZInput.GetButtonDown(ActionName(CompanionButton)))
                CallDragon(player, player.IsCrouching());
            if (Time.unscaledTime >= _dragonQuarryUntil)
            {
                _dragonQuarry = ZDOID.None;
            }
            // Everything below runs at most every 0.5 seconds.
            if (Time.unscaledTime < _dragonAt)
                return;
            _dragonAt = Time.unscaledTime + 0.5f;
            // Freezing is lifted only while a living pet is within 40 units and the tuning grants
            // it.
            if (tuning.NeverFreezes && activePet != null && activePet.GetHealth() > 0 &&
                Vector3.Distance(player.transform.position, activePet.transform.position) <= 40f)
                LiftFreezing(player);
            if (_dragonToken.Length > 0)
            {
                var pet = activePet;
                if (pet != null)
                {
                    _dragonMissingAt = 0;
                    _dragonPetOwner = pet.GetComponent<ZNetView>().GetZDO().GetOwner();
                    SaveDragon();
                    // A pet more than 60 units away, with no current quarry, is recalled to a
                    // spawn point, but only when BloodSpawnPoint finds one.
                    if (pet.GetHealth() > 0 && Vector3.Distance(player.transform.position, pet.transform.position) > 60 &&
                        _dragonQuarry.IsNone() && BloodSpawnPoint(player, out var safe))
                        pet.GetComponent<ZNetView>()
                            .InvokeRPC(DragonCommand, player.GetZDOID(), _dragonToken, "recall", safe);
                }
                else
                {
                    // A pet unseen for over 3 seconds counts as fallen; with checks every 0.5 s,
                    // one first missed at 100.0 falls at 103.5.
                    if (_dragonMissingAt == 0) _dragonMissingAt = Time.unscaledTime;
                    if (Time.unscaledTime - _dragonMissingAt > 3) DragonFell();
                }
            }
            // The automatic call is retried every 3 seconds until CallDragon reports success; it
            // stops once the bond is marked fallen.
            if (!_dragonWasActive && !_dragon.Fallen && canCall && Time.unscaledTime >= _dragonCallAt)
            {
                _dragonCallAt = Time.unscaledTime + 3;
                _dragonWasActive = CallDragon(player, false);
            }
        }

        /// <summary>
        /// Removes every status effect whose name contains "freez", ignoring case; the list is
        /// copied first because removal changes it.
        /// </summary>
        private static void LiftFreezing(Player player)
        {
            var effects = player.GetSEMan();
            foreach (var effect in effects.GetStatusEffects().ToArray())
                if (effect != null && effect.name.IndexOf("freez", StringComparison.OrdinalIgnoreCase) >= 0)
                    effects.RemoveStatusEffect(effect, true);
        }

        /// <summary>
        /// Records the death with the revive wait and clears the token on both the plugin and the
        /// player's ZDO. _dragonWasActive is set so the automatic call does not fire, then the save
        /// is written and the player is told the wait.
        /// </summary>
        private void DragonFell()
        {
            var wait = new DragonTuning(_state).ReviveSeconds;
            Logger.LogInfo("Dragonsworn whelp fell; resummon cooldown saved.");
            _dragon.Die(DragonNow, wait);
            _dragonToken = ""; _dragonPet = ZDOID.None; _dragonWasActive = true;
            _dragonFlight.Reset();
            _player?.GetComponent<ZNetView>()?.GetZDO()?.Set(DragonToken, "");
            SaveDragon();
            Notify("Your whelp has fallen. Call it again in " + wait + " seconds.");
        }
    }
}
