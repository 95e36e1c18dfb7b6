/*
 * Drives class abilities for the local player. TickSpells runs per frame: it cancels casting when
 * UI or player state forbids it, restores the selection, shows the selector while held and casts
 * on a fresh press. TryCastSpell checks learning, cooldown, blockers, Eitr, equipment and stamina,
 * then commits costs and either triggers a gesture and runs CastSpell or releases at once. A token
 * bumped by each cast and by CancelSpell lets a running coroutine see it was superseded. The
 * valkyrie spear path conjures a hand visual, throws tuned projectiles and broadcasts VFX to
 * peers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Jotunn;
using Jotunn.Configs;
using Jotunn.Managers;
using Jotunn.Utils;
using Warrior.Core;

namespace Warrior.Mod
{
    public sealed partial class Plugin
    {
        /// <summary>
        /// Created on first use and recreated whenever Ready rejects the cached instance.
        /// </summary>
        private Vfx SpearFlare => Ready(_spearFlare) ? _spearFlare
            : _spearFlare = new Vfx(1.0f, new[] { ConjureEffect, SparkleEffect });
        private Vfx SpearBurst => Ready(_spearBurst) ? _spearBurst
            : _spearBurst = new Vfx(1.0f, new[] { SparkEffect, BurstEffect });

        // Parents an actual spear — clone of the named spear prefab's "attach"
        // child — to the right-hand attachment. Returns null when any part is missing.
        private GameObject AttachSpearVisual(Player player, string itemName)
        {
            if (player == null) { return null; }
            Transform hand = player.GetVisEquipment()?.m_rightHand;
            GameObject item = ObjectDB.instance != null
                ? ObjectDB.instance.GetItemPrefab(itemName) : null;
            if (hand == null || item == null) { return null; }
            // Prefers the prefab's "attach" child and falls back to "attach_skin"; only that child
            // is cloned, not the whole item prefab.
            Transform attach = item.transform.Find("attach")
                ?? item.transform.Find("attach_skin");
            if (attach == null) { return null; }
            GameObject visual = LocalClone(attach.gameObject, hand);
            visual.name = ConjuredSpearName;
            visual.SetActive(true);
            // Colliders on the clone are disabled so the hand prop has no physical presence.
            foreach (Collider collider in visual.GetComponentsInChildren<Collider>()) { collider.enabled = false; }

            // Pose on the right hand, matching how the vanilla weapon rests there.
            visual.transform.localPosition = Vector3.zero;
            visual.transform.localRotation = Quaternion.identity;
            // An "equipoffset" child, when present, shifts the position and composes its rotation
            // on top of the zeroed pose; without it the spear sits at the hand origin.
            Transform offset = item.transform.Find("equipoffset");
            if (offset != null)
            {
                visual.transform.localPosition += offset.localPosition;
                visual.transform.localRotation *= offset.localRotation;
            }
            GlowOn(visual.transform, HandGlowSeconds, HandGlowRange, HandGlowIntensity, SpearGlowColor, -1f);
            Sparkle(visual.transform, 0.5f);
            return visual;
        }

        private void ConjureSpear(Player player, ClassSpell spell, bool flare)
        {
            // Any previous spear is destroyed first so at most one conjured visual exists.
            ReleaseLocalSpear();
            GameObject spear = AttachSpearVisual(player, spell.Staff);
            if (spear != null)
            {
                _conjuredSpear = spear;
                // The expiry is the cast lock plus 0.4s; e.g. a 1.2s lock keeps the spear until
                // now plus 1.6s.
                _conjuredUntil = Time.unscaledTime + ClassMagic.CastLock(spell) + 0.4f;
            }

            // The hand the spear rides in, and where it points.
            Transform hand = player != null ? player.GetVisEquipment()?.m_rightHand : null;
            // Point falls back from hand, to player centre, to world origin; direction likewise
            // from hand forward, to player forward, to world forward.
            Vector3 point = hand != null ? hand.position
                : player != null ? player.GetCenterPoint() : Vector3.zero;
            Vector3 fwd = hand != null ? hand.rotation * Vector3.forward
                : player != null ? player.transform.forward : Vector3.forward;
            // The HandSpear broadcast is sent whether or not the local visual attached.
            BroadcastVfx(VfxKind.HandSpear, point, fwd, default(ZDOID), spell.Staff, 0);
            if (flare)
            {
                // Only the first grip of a cast passes flare true; later volleys re-conjure
                // without the flare.
                BroadcastVfx(VfxKind.SpearConjure, point, fwd, default(ZDOID), "", 0);
            }
        }

        private void ReleaseConjuredSpear()
        {
            // HandSpearGone is broadcast only when a local spear was actually held, so repeated
            // releases send nothing.
            if (!ReleaseLocalSpear())
            {
                return;
            }
            Player player = Player.m_localPlayer;
            BroadcastVfx(VfxKind.HandSpearGone,
                player != null ? player.GetCenterPoint() : Vector3.zero, Vector3.forward,
                default(ZDOID), "", 0);
        }

        private bool ReleaseLocalSpear()
        {
            // Clears the spear and its expiry without broadcasting; returns whether a spear
            // existed.
            bool held = _conjuredSpear != null;
            if (held) { UnityEngine.Object.Destroy(_conjuredSpear); }
            _conjuredSpear = null;
            _conjuredUntil = 0f;
            return held;
        }

        // A thrown spear carries a sparkle field and a glow for its flight.
        private void DressSpear(GameObject instance, float seconds)
        {
            Sparkle(instance.transform, 0.7f);
            GlowOn(instance.transform, seconds, FlightGlowRange, FlightGlowIntensity,
                SpearGlowColor, -1f);
            // The flight broadcast carries the projectile's network id rather than an empty ZDOID.
            BroadcastVfx(VfxKind.SpearFlight, instance.transform.position,
                instance.transform.forward, NetworkId(instance), "", 0);
        }

        private void SpearImpact(Player player, Vector3 point, Vector3 travel)
        {
            // Every peer plays the impact at the struck point.
            BroadcastVfx(VfxKind.SpearStrike, point, travel, default(ZDOID), "", 0);
        }

        private void Sparkle(Transform parent, float scale)
        {
            // Does nothing when the effect prefab is unavailable; otherwise the clone sits zeroed
            // on the parent at a uniform scale.
            GameObject effect = EffectPrefab(SparkleEffect);
            if (effect == null) { return; }
            GameObject instance = LocalClone(effect, parent);
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = Vector3.one * scale;
        }

        private void ConfigureSpells()
        {
            // Binds the selector (default B) and cast (default H) shortcuts under the Mage
            // section.
            _spellSelectKey = Config.Bind("Mage", "SpellSelector",
                new KeyboardShortcut(KeyCode.B), "Shared Mage/Warlock selector. Hold to choose a spell; release to return to the game.");
            _spellCastKey = Config.Bind("Mage", "CastSpell",
                new KeyboardShortcut(KeyCode.H), "Cast the active class's selected unlocked spell. Does not replace weapon attacks.");
        }

        private void CancelSpell()
        {
            // Bumping the token makes a running CastSpell stop at its next volley check; clearing
            // _spellCastingUntil ends the action lock at once.
            _spellCastToken++;
            _spellCastingUntil = 0f;
            ReleaseConjuredSpear();
            _spellSelecting = false;
            if (_spellUi != null) { _spellUi.SetActive(false); }
        }

        private void TickSpells(Player player)
        {
            if (!CanProgress || ClassMagic.Spells(_state.ClassId).Count == 0 ||
                _open || OtherUi() ||
                Hud.InRadial() || Hud.IsPieceSelectionVisible() ||
                player.InCutscene() || player.IsTeleporting() || player.InPlaceMode())
            {
                // Any blocking condition closes an open selector or stops a cast still inside its
                // lock, and hides the hint.
                if (_spellSelecting || _spellCastingUntil > Time.unscaledTime) { CancelSpell(); }
                UpdateSpellHint(false);
                return;
            }

            // When the selection is not learned (the empty default included), the per-class choice
            // saved in player custom data is restored if learned, else the class's first learned
            // spell, else empty.
            if (!_spells.Learned(_state, _spellSelected))
            {
                player.m_customData.TryGetValue("oathbound." + _state.ClassId + ".spell", out string saved);
                _spellSelected = saved != null && _spells.Learned(_state, saved) ? saved
                    : ClassMagic.Spells(_state.ClassId).FirstOrDefault(s => _spells.Learned(_state, s.Id))?.Id ?? "";
            }

            // The selector stays shut during an attack or a cast.
            if (!ClassMagic.Single(_state.ClassId) && ZInput.GetButton(ActionName(SpellSelectorButton)) && !player.InAttack() && Time.unscaledTime >= _spellCastingUntil)
            {
                // Reached only for classes that ClassMagic.Single reports false, while the
                // selector button is held, outside an attack and past the cast lock.
                _spellSelecting = true;
                ShowSpellSelector();
            }
            else if (_spellSelecting)
            {
                // The selector's own release is not a cast, and blocking input
                // for a moment stops the next hold-through from firing one.
                _spellSelecting = false;
                if (_spellUi != null) { _spellUi.SetActive(false); }
                _blockInputUntil = Time.unscaledTime + 0.15f;
            }
            // Casting needs the selector closed, the post-selector block elapsed and a fresh press
            // from GetButtonDown, so holding the key casts once.
            if (!_spellSelecting && Time.unscaledTime >= _blockInputUntil && ZInput.GetButtonDown(ActionName(CastButton)))
            {
                TryCastSpell(_spellSelected);
            }
            UpdateSpellHint(true);
        }

        internal string LastCastNotice => _castNotice;

        private void CastNotice(string message)
        {
            // The same notice is not repeated within 0.75s.
            if (message == _castNotice && Time.unscaledTime < _castNoticeAt)
            {
                return;
            }
            _castNotice = message;
            // Only an identical message is suppressed; a different one replaces it at once and
            // restarts the 0.75s window.
            _castNoticeAt = Time.unscaledTime + 0.75f;
            // Cast notices reach the game log too.
            Logger.LogInfo("Cast notice: " + message);
            Notify(message);
        }

        private string CastBlock(Player player)
        {
            // Three-way result: null means castable, an empty string means a silent refusal (UI or
            // selector open, or the post-selector input block), and other text is a reason shown
            // to the player. Checks run in order, so the first match wins.
            if (!CanProgress) { return ""; }
            if (_open || _spellSelecting || OtherUi() || Hud.InRadial() || Hud.IsPieceSelectionVisible()) { return ""; }
            if (Time.unscaledTime < _blockInputUntil) { return ""; }
            if (player.InCutscene()) { return "Casting is unavailable in a cutscene."; }
            if (player.IsTeleporting()) { return "Casting is unavailable while teleporting."; }
            if (player.InPlaceMode()) { return "Leave build mode to cast."; }
            if (player.InAttack()) { return "Finish the attack before casting."; }
            if (player.InDodge()) { return "Finish the dodge before casting."; }
            if (player.IsStaggering()) { return "A stagger stopped the cast. Try again once you recover."; }
            if (player.IsBlocking()) { return "Lower your block to cast."; }
            if (player.IsSwimming()) { return "You cannot cast while swimming."; }
            return null;
        }

        private bool TryCastSpell(string id)
        {
            Player player = Player.m_localPlayer;
            ClassSpell spell = ClassMagic.Find(id);
            if (player == null) { return false; }
            // An unknown id and an unlearned spell give the same notice.
            if (spell == null || !_spells.Learned(_state, id)) { CastNotice("Learn a spell capstone " + ClassAccessDestination + " first."); return false; }
            float remaining = _spells.Remaining(id, Time.unscaledTime);
            // The remaining time is rounded up, so 0.2s left reads as 1s.
            if (remaining > 0f) { CastNotice(spell.Name + " is ready again in " + Math.Ceiling(remaining) + "s."); return false; }
            string blocked = CastBlock(player);
            // An empty block text refuses without a notice.
            if (blocked != null) { if (blocked.Length > 0) { CastNotice(blocked); } return false; }
            // Summon commands leave here, before any Eitr, equipment or stamina check.
            if (spell.SummonCommand) { return CastSummonCommand(player, spell); }

            // Eitr is spent like stamina. A double cast is free; Overcharge
            // pays what Eitr is missing in health.
            float eitr = Game.m_eitrRate > 0f ? player.GetEitr() / Game.m_eitrRate : float.MaxValue;
            // eitr is current Eitr divided by the game's Eitr rate, or unlimited when the rate is
            // not positive; e.g. 60 Eitr at rate 2 gives 30 to compare with need.
            float need = SpellEitrCost(spell);
            bool doubleCast = MageDoubleCast(spell);
            if (doubleCast) { need = 0f; }
            float overcharge = 0f;
            if (eitr < need)
            {
                // Overcharge is asked about the shortfall only; e.g. need 40 with 30 available
                // asks about 10. A non-positive answer refuses the cast with an empty-bar flash.
                overcharge = MageOvercharge(player, spell, need - eitr);
                if (overcharge <= 0f)
                {
                    Hud.instance?.EitrBarEmptyFlash();
                    CastNotice(spell.Name + " needs " + need.ToString("0.#") + " Eitr.");
                    return false;
                }
            }
            // Equipment is checked after Eitr, so an Eitr shortage is reported before a
            // wrong-weapon error.
            string error = ClassMagic.EquipmentError(spell, HasShield(player), WieldsPairedAxes(player), Fists(player), WieldsGreatsword(player), WieldsTwoHandedAxe(player));
            if (error != null)
            {
                CastNotice(error);
                return false;
            }
            float stamina = ClassMagic.StaminaCost(_state, spell);
            // Stamina is only tested here; it is spent after the cooldown begins.
            if (stamina > 0f && !player.HaveStamina(stamina))
            {
                Hud.instance?.StaminaBarEmptyFlash();
                CastNotice(spell.Name + " needs " + stamina + " stamina.");
                return false;
            }

            // The release source: the held weapon for weapon abilities,
            // otherwise the spell's named item, cloned below as a probe.
            GameObject gesture = null;
            ItemDrop.ItemData weapon;
            if (spell.Kind == SpellKind.Whirl || spell.Kind == SpellKind.Behead || spell.Kind == SpellKind.Sunder)
            {
                weapon = player.GetCurrentWeapon();  // no separate item: the held weapon acts
            }
            else
            {
                gesture = ObjectDB.instance.GetItemPrefab(spell.Staff);
                weapon = gesture?.GetComponent<ItemDrop>()?.m_itemData;
            }
            // A missing prefab, a prefab without ItemDrop, or empty hands all end here.
            if (weapon == null) { CastNotice(spell.Name + " is unavailable in this game version: no source item."); return false; }
            // Valkyrie spells read the source's secondary attack, every other class its primary.
            Attack attack = spell.ClassId == "valkyrie" ? weapon.m_shared.m_secondaryAttack : weapon.m_shared.m_attack;
            // A spell that releases a projectile needs an attack that carries one.
            if (ClassMagic.NeedsProjectile(spell) && attack?.m_attackProjectile == null)
            {
                    CastNotice(spell.Name + " is unavailable in this game version: its release carries no projectile.");
                    return false;
            }

            // Gestures play their vanilla attack animations. Probes do not run
            // the attack state machine, so the animation is played directly as
            // a trigger before the release fires.
            string trigger = "";
            // For animated spells the attack becomes the gesture source: the StaffFireball primary
            // for mages, the BowHuntsman primary for Pierce, the held weapon's secondary or
            // primary for the melee kinds; other kinds keep the attack chosen above.
            if (ClassMagic.Animated(spell))
            {
                if (spell.ClassId == "mage")
                {
                    attack = ObjectDB.instance.GetItemPrefab("StaffFireball")?.GetComponent<ItemDrop>()?.m_itemData.m_shared.m_attack;
                }
                else if (spell.Kind == SpellKind.Pierce)
                {
                    attack = ObjectDB.instance.GetItemPrefab("BowHuntsman")?.GetComponent<ItemDrop>()?.m_itemData.m_shared.m_attack;
                }
                else if (spell.Kind == SpellKind.Whirl)
                {
                    // The secondary where it has an animation; otherwise the primary.
                    attack = weapon.m_shared.m_secondaryAttack is { m_attackAnimation: { Length: > 0 } }
                        ? weapon.m_shared.m_secondaryAttack : weapon.m_shared.m_attack;
                }
                else if (spell.Kind == SpellKind.Behead || spell.Kind == SpellKind.Sunder)
                {
                    // The primary where it has an animation; otherwise the secondary.
                    attack = weapon.m_shared.m_attack is { m_attackAnimation: { Length: > 0 } }
                        ? weapon.m_shared.m_attack : weapon.m_shared.m_secondaryAttack;
                }
                if (attack == null) { CastNotice(spell.Name + " has no casting gesture in this game version."); return false; }
                // Chained or randomised attacks name their first step with a trailing 0.
                trigger = attack.m_attackAnimation + (attack.m_attackChainLevels > 1 || attack.m_attackRandomAnimations > 1 ? "0" : "");
                // E.g. an animation "swing" with 3 chain levels gives the trigger "swing0"; a
                // single, unrandomised animation keeps its bare name.
                Animator animator = player.GetComponentInChildren<Animator>();
                // The trigger must exist as a Trigger parameter on the player's animator, or the
                // cast stops before any cost is paid.
                if (animator == null || !animator.parameters.Any(p => p.type == AnimatorControllerParameterType.Trigger && p.name == trigger))
                {
                    CastNotice(spell.Name + " has no casting gesture named \"" + trigger + "\" in this game version.");
                    return false;
                }
            }
            // Warlock blood checks are the last refusal before the cooldown; no notice is added
            // here.
            if (spell.ClassId == "warlock" && !CheckBloodCast(player, spell))
            {
                return false;
            }

            // Begin starts the cooldown and gets the larger of available and needed Eitr;
            // everything after this commits the cast.
            if (!_spells.Begin(_state, id, Time.unscaledTime, Math.Max(eitr, need), ClassMagic.Cooldown(_state, spell))) { CastNotice(spell.Name + " is not ready yet."); return false; }

            // The probe is weapon.Clone() with the gesture prefab as its drop prefab, which stays
            // null for held-weapon kinds.
            ItemDrop.ItemData probeItem = weapon.Clone();
            probeItem.m_dropPrefab = gesture;
            // Probes release at item level 1.
            probeItem.m_quality = 1;
            MageCommitCast(spell);
            // At most the available Eitr is drawn; any shortfall was priced as overcharge health
            // just below.
            player.UseEitr(Math.Min(eitr, need));
            if (overcharge > 0f)
            {
                player.UseHealth(overcharge);
                CastNotice("Overcharged: " + overcharge.ToString("0") + " health.");
            }
            if (doubleCast)
            {
                CastNotice("Double cast.");
            }
            if (stamina > 0f) { player.UseStamina(stamina); }
            // The warlock's health offering.
            player.UseHealth(WarlockOffering(player, spell));
            // The cast spell becomes the selection and is persisted.
            _spellSelected = id;
            Persist();

            // The gesture's own duration gates every other action.
            _spellCastingUntil = Time.unscaledTime + ClassMagic.CastLock(spell);
            // A mage cast from a full Eitr pool surges.
            _mageSurged = _state.ClassId == "mage"
                && new MageTuning(_state).SurgeBonus > 0f
                && Game.m_eitrRate > 0f && player.GetMaxEitr() > 0f
                && eitr >= player.GetMaxEitr() / Game.m_eitrRate - 0.01f;
            // _mageDoubled is read by CastSpell to size the volley count.
            _mageDoubled = doubleCast;
            // The coroutine compares against this token; a later cast or CancelSpell bumps it and
            // stops this one.
            int token = ++_spellCastToken;

            // The conjured spear shows from the start of the gesture, not at release.
            if (spell.Id == "v_spear") { ConjureSpear(player, spell, true); }

            // Face the look direction before the gesture.
            player.transform.rotation = ((Character)player).GetLookYaw();
            // The rig body rides the rigidbody; without this the turn waits for
            // the next physics sync and the release reads facing an instant back.
            player.GetComponent<Rigidbody>().rotation = player.transform.rotation;
            // With a trigger, the release is deferred to CastSpell and the animation is sent
            // through ZSyncAnimation.
            if (trigger.Length > 0)
            {
                player.GetComponent<ZSyncAnimation>().SetTrigger(trigger);
                StartCoroutine(CastSpell(player, spell, probeItem, token));
            }
            else
            {
                // Gestureless abilities release at once.
                try
                {
                    // An exception is logged and the method still returns true, since costs and
                    // cooldown are already committed.
                    ReleaseInstant(player, spell);
                }
                catch (Exception failure)
                {
                    Logger.LogError("Class ability release failed: " + failure);
                }
            }
            return true;
        }

        private IEnumerator CastSpell(Player player, ClassSpell spell, ItemDrop.ItemData item, int token)
        {
            yield return new WaitForSeconds(0.4f);  // run-up
            // Volleys follow a 0.4s run-up, each re-checking that the player, token, progression
            // and learned spell still hold and that no stagger, dodge, cutscene or teleport is
            // under way.
            int volleys = ClassMagic.Volleys(_state, spell, _mageDoubled);
            // Barrage spaces its volleys by its tuning; Frost never spaces them
            // wider than the default.
            float gap = spell.Id == "m_barrage" ? new MageTuning(_state).BarrageDelay
                : spell.Id == "m_frost" ? Mathf.Min(0.18f, 1f / Mathf.Max(1, volleys))
                : 0.18f;
            // E.g. m_frost with 10 volleys spaces them 0.1s apart, while with 4 volleys 0.25 is
            // capped to 0.18s.
            for (int burst = 0; burst < volleys; burst++)
            {
                // Only an interruption before the first volley shows a notice; a spear spell drops
                // its conjured grip on any interruption.
                if (player == null || player != Player.m_localPlayer || token != _spellCastToken || !CanProgress ||
                    !_spells.Learned(_state, spell.Id) || player.IsStaggering() || player.InDodge() ||
                    player.InCutscene() || player.IsTeleporting()) { if (burst == 0 && player != null && player == Player.m_localPlayer) { CastNotice(spell.Name + " was interrupted before it landed."); } if (spell.Id == "v_spear") { ReleaseConjuredSpear(); } yield break; }
                // Each spear after the first gets a fresh conjured grip.
                if (burst > 0 && spell.Id == "v_spear") { ConjureSpear(player, spell, false); }
                try
                {
                    // The release is chosen by class first, then by kind, with the mage release as
                    // the fallback; an exception ends the remaining volleys.
                    if (spell.ClassId == "warlock") { ReleaseBlood(player, spell, item); }
                    else if (spell.ClassId == "valkyrie") { ReleaseSpear(player, spell, item); }
                    else if (spell.Kind == SpellKind.Pierce) { ReleasePierce(player, spell, item); }
                    else if (spell.Kind == SpellKind.Whirl) { ReleaseWhirlwind(player, spell, item); }
                    else if (spell.Kind == SpellKind.Behead) { ReleaseBehead(player, spell, item); }
                    else if (spell.Kind == SpellKind.Sunder) { ReleaseSunder(player, spell, item); }
                    else { ReleaseMage(player, spell, item); }
                }
                catch (Exception error)
                {
                    Logger.LogError("Class spell release failed: " + error);
                    yield break;
                }
                // No wait follows the last volley.
                if (burst + 1 < volleys) { yield return new WaitForSeconds(gap); }
            }
        }

        private void ReleaseSpear(Player player, ClassSpell spell, ItemDrop.ItemData item)
        {
            // The grip is spent by the throw: the conjured spear leaves the hand.
            ReleaseConjuredSpear();
            ValkyrieTuning tune = VikingCombat.ValkTuning(_state);
            // The origin starts 0.25 above centre and is then pushed 0.45 along the aim so spears
            // spawn ahead of the body.
            Vector3 origin = player.GetCenterPoint() + Vector3.up * 0.25f;
            Vector3 direction = player.GetAimDir(origin).normalized;
            origin = origin + direction * 0.45f;

            // The probe's secondary attack supplies the projectile and the trigger effect.
            Attack attack = item.m_shared.m_secondaryAttack;
            // Without a projectile nothing is thrown, and the grip is already gone.
            if (attack?.m_attackProjectile == null) { return; }
            attack.m_triggerEffect.Create(origin, Quaternion.LookRotation(direction), null, 1f, -1, player.GetZDOID());  // release flash

            for (int i = 0; i < tune.SpearCount; i++)
            {
                // E.g. 3 spears get -4, 0 and +4 degrees, and 2 spears -2 and +2.
                Vector3 shotDir = Quaternion.AngleAxis(tune.SpearCount == 1 ? 0f : ((i - (tune.SpearCount - 1) / 2f) * 4f), Vector3.up) * direction;  // several spears fan about the aim
                GameObject instance = UnityEngine.Object.Instantiate(attack.m_attackProjectile, origin, Quaternion.LookRotation(shotDir));
                Projectile projectile = instance.GetComponent<Projectile>();
                // A spawned object without a Projectile is discarded and that spear skipped.
                if (projectile == null) { DiscardSpawned(instance); continue; }
                // The following fields strip splash, friendly hits, spawns and adrenaline, and set
                // lifetime and gravity before Setup.
                projectile.m_aoe = 0f;
                projectile.m_hitFriendly = false;
                projectile.m_noDamageFriendly = true;
                projectile.m_hitOwner = false;
                projectile.m_adrenaline = 0f;
                projectile.m_spawnOnHit = null;
                projectile.m_randomSpawnOnHit = new List<GameObject>();
                projectile.m_spawnOnTtl = false;
                projectile.m_respawnItemOnHit = false;  // the spear is never recoverable: it is not an item
                projectile.m_onHit = null;
                projectile.m_ttl = tune.SpearTtl;
                projectile.m_gravity = 1f;
                projectile.m_doOwnerRaytest = true;
                projectile.Setup(player, shotDir * tune.SpearSpeed, 20f, SpearHit(player, SkillScaled(player, spell, Skills.SkillType.Spears)), item, null);
                // m_onHit is set after Setup, replacing the null cleared above, so each impact
                // broadcasts the strike VFX.
                projectile.m_onHit = (Collider collider, Vector3 point, bool water) =>
                {
                    SpearImpact(player, point, instance.transform.forward);
                };
                DressSpear(instance, tune.SpearTtl);
                // Each spear is registered with the current class state.
                SpearsInFlight.Add(projectile, _state);
            }
            player.RaiseSkill(Skills.SkillType.Spears, 0.5f);
        }

        /// <summary>
        /// E.g. base damage 40 at skill factor 0.5 gives 40 times 1.25, so 50.
        /// </summary>
        private float SkillScaled(Player player, ClassSpell spell, Skills.SkillType skill) { return ClassMagic.Damage(_state, spell) * (1f + 0.5f * player.GetSkillFactor(skill)); }
        /// <summary>
        /// Pierce-only, item-level-1, ranged hit attributed to the player; blockable, dodgeable,
        /// push force 20.
        /// </summary>
        private static HitData SpearHit(Player player, float damage) { HitData hit = new() { m_skill = Skills.SkillType.Spears, m_skillLevel = player.GetSkillLevel(Skills.SkillType.Spears), m_skillRaiseAmount = 0.25f, m_itemLevel = 1, m_ranged = true, m_blockable = true, m_dodgeable = true, m_pushForce = 20f, m_backstabBonus = 1f, m_hitType = HitData.HitType.PlayerHit }; hit.m_damage.m_pierce = damage; hit.SetAttacker(player); return hit; }

        private void ReleaseInstant(Player player, ClassSpell spell)
        {
            // The cast VFX plays before the kind-specific release; an unknown kind is only logged.
            AbilityCastVfx(player, spell);
            switch (spell.Kind)
            {
                case SpellKind.Warcry: ReleaseWarcry(player, spell); break;
                case SpellKind.Guard: ReleaseStandFast(player, spell); break;
                case SpellKind.Vanish: ReleaseVanish(player, spell); break;
                case SpellKind.Focus: _martial.BeginFocus(Time.unscaledTime, ClassMagic.Duration(_state, spell)); break;
                default:
                    Logger.LogError("Gestureless ability " + spell.Name + " has no instant release: it would cost the player its stamina and do nothing.");
                    break;
            }
        }

        private void ReleaseWarcry(Player player, ClassSpell spell)
        {
            Vector3 from = player.GetCenterPoint();
            float reach = ClassMagic.Reach(_state, spell);
            // Expired weakenings are pruned first.
            foreach (ZDOID id in _weakened.Where(w => w.Value <= Time.unscaledTime).Select(w => w.Key).ToArray()) { _weakened.Remove(id); }
            // Targets are taken in GetAllCharacters order until spell.Count are struck; each must
            // be alive, an enemy per EnemyHit, within reach and with a clear path.
            int struck = 0;
            // Iterate a snapshot of the characters.
            foreach (Character character in Character.GetAllCharacters().ToArray())
            {
                if (struck >= spell.Count) { break; }
                if (character == null || character.GetHealth() <= 0f || !EnemyHit(player, character)) { continue; }
                Vector3 toTarget = character.GetCenterPoint() - from;
                // Squared distances avoid a square root.
                if (toTarget.sqrMagnitude > reach * reach) { continue; }
                if (!ClearPath(from, character)) { continue; }

                // The stagger is sized from the target's own max health and
                // stagger factor.
                float stagger = character.GetMaxHealth() * character.m_staggerDamageFactor;
                // E.g. 500 max health with factor 0.4 gives 200 stagger. When AddStagger is null
                // the target is still weakened and counted.
                if (stagger > 0f && AddStagger != null)
                {
                    AddStagger.Invoke(character, new object[] { stagger, toTarget.normalized, null });
                }
                // A weakening lasts 5s; striking the same target again resets it.
                _weakened[character.GetZDOID()] = Time.unscaledTime + 5f;
                StrikeSpark(player, character);
                struck++;
            }
            // Polearms rises only when at least one target was struck.
            if (struck > 0)
            {
                player.RaiseSkill(Skills.SkillType.Polearms, 0.5f);
            }
        }

        private void ReleaseStandFast(Player player, ClassSpell spell)
        {
            // The caster's Stand Fast lasts 8s; allies are then gathered within 6 units with
            // spell.Count passed along.
            _vikings.BeginStandFast(Time.unscaledTime, 8.0);

            // Nearby allies share the resolve.
            foreach (Player ally in NearbyVikingAllies(player, 6f, spell.Count))
            {
                GrantResolve(ally);
                StandFastAllyVfx(ally);
            }
        }

        private void ReleaseVanish(Player player, ClassSpell spell)
        {
            // Vanish runs for the spell's duration with the class's opening count, then contact is
            // broken within 30 units.
            _martial.BeginVanish(Time.unscaledTime, ClassMagic.Duration(_state, spell), ClassMagic.Openings(_state));
            // Vanish also breaks off enemy contact.
            BreakContact(player, 30f, null);
        }
    }
}
