/*
 * Runs two class companions, a Dragonsworn whelp and a Hunter wolf, together with a few Highlander
 * and greatsword helpers. Each companion is tied to its player by a fresh GUID token, which is
 * stored on both the player's ZDO and the pet's ZDO. The same token travels in every command RPC,
 * and events are accepted only when their token and pet ZDOID match the local fields. Calls go in
 * a fixed order: a crouched heal, then sending the pet at the aimed enemy, then a recall, then
 * spawning a new pet. Bond state such as health fraction and cooldowns is encoded into the
 * player's custom data. LoadHunter must run before TickHunter, which throttles its upkeep to one
 * pass every half second.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using BepInEx;
using BepInEx.Configuration;
using Jotunn.Configs;
using Jotunn.Utils;
using UnityEngine;
using HarmonyLib;
using Warrior.Core;

namespace Warrior.Mod
{
    public sealed partial class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Handles one whelp call and returns true only when it acted. A request to warm is used up
        /// by the heal branch whether it succeeds or not. Otherwise a living whelp stoops at the
        /// aimed enemy if there is one. Failing that, it is recalled to a nearby spawn point, or a
        /// new whelp is spawned when none exists.
        /// </summary>
        private bool CallDragon(Player player, bool warm)
        {
            // These refusals return false without a message, unlike the later checks.
            if (!CanProgress || _state.ClassId != "dragonsworn" || _dragonBroken || player.IsTeleporting() || player.InCutscene()) return false;
            Character pet = CurrentDragonPet();
            // A whelp that is still found but has zero health is counted as fallen here, so a dead
            // body is never recalled.
            if (pet != null && pet.GetHealth() <= 0f) { DragonFell(); return false; }
            // The tuning is rebuilt from _state on each call, so newly learnt nodes take effect on
            // the next press.
            DragonTuning t = new DragonTuning(_state);
            if (warm && _state.Has("dg_warm"))
            {
                // The whelp must be within WarmRange and have an unobstructed line from the
                // player's centre.
                if (pet == null || Vector3.Distance(player.transform.position, pet.transform.position) > t.WarmRange || !ClearPath(player.GetCenterPoint(), pet)) { Notify(string.Format("Your whelp must be visible within {0:0} metres.", t.WarmRange)); return false; }
                // Full health only refuses the heal when neither the ward nor the climb bonus
                // would still add something.
                if (pet.GetHealth() >= pet.GetMaxHealth() && !t.WarmWards && !t.WarmClimbs) { Notify("Your whelp is already healthy."); return false; }
                // Range and health refusals come before Trigger is called, so they never touch the
                // warm cooldown. When Trigger refuses, the seconds left are shown.
                if (!_dragon.Trigger("warm", DragonNow, (int)t.WarmCooldown)) { Notify(string.Format("Warm the Scales: {0}s", _dragon.Cooldown("warm", DragonNow))); return false; }
                // A fraction of max health is restored: for example, WarmFraction 0.3 on a
                // 200-health whelp heals 60.
                pet.Heal(pet.GetMaxHealth() * t.WarmFraction, true);
                // The ward lasts 8 seconds of unscaled time, so pausing or time scaling does not
                // stretch it.
                if (t.WarmWards) _dragonWardUntil = UnityEngine.Time.unscaledTime + 8f;
                // Refills the flight gauge that StoopDragon checks and spends.
                if (t.WarmClimbs) _dragonFlight.Fill();
                DragonWarmVfx(player, pet); SaveDragon(); return true;
            }
            if (pet != null && pet.GetHealth() > 0f)
            {
                // Aiming at a valid enemy within StoopRange turns the call into a stoop. Aiming at
                // nothing falls through to recall.
                Character quarry = DragonTarget(player, t.StoopRange);
                if (quarry != null) return StoopDragon(player, pet, quarry, t);
            }
            // A fallen whelp blocks both recall and resummon until its saved cooldown runs out.
            if (_dragon.Fallen && _dragon.Remaining(DragonNow) > 0L) { Notify(string.Format("Your whelp can return in {0}s.", _dragon.Remaining(DragonNow))); return false; }
            Vector3 spawn;
            if (!BloodSpawnPoint(player, out spawn)) { Notify("Find clear ground nearby to call your whelp."); return false; }
            if (pet != null)
            {
                // The existing whelp is moved by RPC, which carries the owner's ZDOID and the
                // current token.
                pet.GetComponent<ZNetView>().InvokeRPC(DragonCommand, player.GetZDOID(), _dragonToken, "recall", spawn);
                DragonArrivalVfx(player, spawn); return true;
            }
            // A token with no instance found means a whelp already exists under it. Refusing here
            // stops a second whelp from spawning while the first cannot be found.
            if (_dragonToken.Length > 0) { Notify("Waiting for your whelp."); return false; }
            // The prefab is ticked before Ready is read, and Ready stays null until it can be
            // used.
            DragonWhelpPrefab.Tick();
            GameObject prefab = DragonWhelpPrefab.Ready;
            if (prefab == null) { Notify("Your whelp is not ready to be called yet."); return false; }
            if (prefab.GetComponent<MonsterAI>() == null) { Notify("The brood cannot be led in this game version."); return false; }
            // The bond is revived before the spawn, ending any fallen state.
            _dragon.Revive(DragonNow);
            // Each summon gets a new 32-hex-digit token. A whelp left over from an earlier token
            // then fails the token checks here and in DragonKillOwner.
            _dragonToken = Guid.NewGuid().ToString("N");
            player.GetComponent<ZNetView>().GetZDO().Set(DragonToken, _dragonToken);
            GameObject dragon = UnityEngine.Object.Instantiate(prefab, spawn, player.transform.rotation);
            pet = dragon.GetComponent<Character>();
            ZDO zdo = dragon.GetComponent<ZNetView>().GetZDO();
            zdo.Set(DragonOwner, player.GetZDOID()); zdo.Set(DragonToken, _dragonToken);
            // Starting health comes from the saved fraction with a floor of 1. With max 300, a
            // fraction of 0.5 gives 150 and a fraction of 0 gives 1.
            pet.SetLevel(1); pet.SetMaxHealth(DragonTree.Health(_state)); pet.SetHealth(Mathf.Max(1f, pet.GetMaxHealth() * _dragon.HealthFraction)); pet.SetTamed(true);
            if (dragon.GetComponent<DragonWhelp>() == null) dragon.AddComponent<DragonWhelp>();
            // The ZDO owner recorded here is one of the senders OnDragonEvent accepts for status
            // reports.
            _dragonPet = pet.GetZDOID(); _dragonPetOwner = zdo.GetOwner(); _dragonMissingAt = 0f; _dragonWasActive = true;
            _dragonFlight.Reset(); DragonArrivalVfx(player, spawn); SaveDragon(); return true;
        }

        /// <summary>
        /// Casts along the player's aim and returns the first thing hit, unless that thing is the
        /// player or a whelp. If the first hit is terrain, a wall or a non-enemy, the result is
        /// null, so cover blocks targeting rather than being skipped.
        /// </summary>
        private Character DragonTarget(Player player, float range)
        {
            int mask = LayerMask.GetMask("character", "character_net", "character_ghost", "character_noenv", "hitbox", "Default", "static_solid", "piece", "terrain");
            // The ray starts 0.25 above the body centre.
            Vector3 origin = player.GetCenterPoint() + Vector3.up * 0.25f;
            RaycastHit[] hits = Physics.RaycastAll(origin, player.GetAimDir(origin), range, mask, QueryTriggerInteraction.Ignore);
            // RaycastAll returns hits in no set order, so they are sorted nearest first.
            foreach (RaycastHit hit in hits.OrderBy(h => h.distance))
            {
                Character c = hit.collider.GetComponentInParent<Character>();
                if (c == player || IsDragonWhelp(c)) continue;
                return c != null && c.GetHealth() > 0f && EnemyHit(player, c) ? c : null;
            }
            return null;
        }

        /// <summary>
        /// Sends the whelp diving at the quarry. The dive spends flight height, and the height sets
        /// a damage ratio that the whelp receives in the command string.
        /// </summary>
        private bool StoopDragon(Player player, Character pet, Character quarry, DragonTuning tune)
        {
            // Without a token there is no live summon to command.
            if (_dragonToken.Length == 0) return false;
            // Progress is shown as percentages: Height 0.4 against StoopFloor 0.6 reads "40% of
            // 60% height".
            if (!_dragonFlight.Ready(tune)) { Notify(string.Format("Stoop: {0:0}% of {1:0}% height", _dragonFlight.Height * 100f, tune.StoopFloor * 100f)); return false; }
            float height = _dragonFlight.Spend(tune);
            // The ratio is clamped to between 1 and 2, so a DiveMultiplier of 2.6 becomes 2 and
            // 0.8 becomes 1.
            float ratio = Mathf.Clamp(tune.DiveMultiplier(height), 1f, 2f);
            // Commits to this quarry for 4 seconds. OnDragonEvent treats a hit as the stoop's
            // payoff only when it lands on this target inside that window.
            _dragonQuarry = quarry.GetZDOID(); _dragonQuarryUntil = UnityEngine.Time.unscaledTime + 4f;
            if (tune.DiveChases) _dragonChaseUntil = UnityEngine.Time.unscaledTime + 6f;
            // The command takes the form "stoop:userId:id:ratio". Invariant culture and the
            // round-trip "R" format keep the decimal point and full precision whatever the locale.
            pet.GetComponent<ZNetView>().InvokeRPC(DragonCommand, player.GetZDOID(), _dragonToken, "stoop:" + quarry.GetZDOID().UserID.ToString(CultureInfo.InvariantCulture) + ":" + quarry.GetZDOID().ID.ToString(CultureInfo.InvariantCulture) + ":" + ratio.ToString("R", CultureInfo.InvariantCulture), quarry.transform.position);
            DragonArrivalVfx(player, quarry.transform.position); SaveDragon(); return true;
        }

        /// <summary>
        /// Credits a whelp's kill to its owner only in one case. The owner must be present and
        /// alive, have "dragonsworn" as the active class in its ZDO, and hold the same token as the
        /// whelp. Otherwise the result is null.
        /// </summary>
        private static Player DragonKillOwner(Character attacker)
        {
            if (!IsDragonWhelp(attacker)) return null;
            ZDO petZdo = attacker.GetComponent<ZNetView>().GetZDO();
            Player owner = ZNetScene.instance.FindInstance(petZdo.GetZDOID(DragonOwner))?.GetComponent<Player>(); ZDO ownerZdo = owner?.GetComponent<ZNetView>()?.GetZDO();
            return owner != null && !owner.IsDead() && ownerZdo != null && ownerZdo.GetString("oathbound.activeclass", "") == "dragonsworn" && ownerZdo.GetString(DragonToken, "") == petZdo.GetString(DragonToken, "") ? owner : null;
        }

        /// <summary>
        /// Handles hit and status events reported for the local whelp, and ignores anything with a
        /// stale token or another pet's id. An empty targetId is a status report: negative damage
        /// means the whelp asks to refuse death, and any other value means it fell.
        /// </summary>
        private void OnDragonEvent(long sender, ZDOID petId, string token, ZDOID targetId, float damage)
        {
            if (_player != Player.m_localPlayer || _dragonBroken || token != _dragonToken || petId != _dragonPet) return;
            if (targetId.IsNone())
            {
                ZDO pet = ZDOMan.instance.GetZDO(petId);
                // A status report counts only if it comes from the recorded owner or the pet ZDO's
                // current owner.
                if (sender != _dragonPetOwner && (pet == null || sender != pet.GetOwner())) return;
                // The refusal runs on a 300-second cooldown and needs dg_iron_last. Either way
                // this path returns without marking the whelp fallen.
                if (damage < 0f) { if (_state.Has("dg_iron_last") && _dragon.Trigger("refusal", DragonNow, 300)) { Notify("Your whelp refuses to fall."); SaveDragon(); } return; }
                DragonFell(); return;
            }
            Character target = ZNetScene.instance.FindInstance(targetId)?.GetComponent<Character>(); Character living = CurrentDragonPet(); DragonTuning t = new DragonTuning(_state);
            // Committed means this hit is the payoff of the stoop currently pending.
            bool committed = !_dragonQuarry.IsNone() && _dragonQuarry == targetId && UnityEngine.Time.unscaledTime < _dragonQuarryUntil;
            // Rejects the event unless several checks pass. The sender must own the target's ZDO
            // and the damage must be finite and within (0, 800]. The target must be an enemy
            // within 16 m of the whelp.
            if (!CanProgress || _state.ClassId != "dragonsworn" || living == null || target == null || target.GetComponent<ZNetView>().GetZDO().GetOwner() != sender || float.IsNaN(damage) || float.IsInfinity(damage) || damage <= 0f || damage > 800f || !EnemyHit(_player, target) || Vector3.Distance(living.transform.position, target.transform.position) > 16f) return;
            // Ordinary hits only count while the player is within StrikeRange of the whelp, but a
            // stoop payoff bypasses this leash.
            if (!committed && Vector3.Distance(_player.transform.position, living.transform.position) > t.StrikeRange) return;
            // The commitment is cleared so that a single stoop pays off only once.
            if (committed) _dragonQuarry = ZDOID.None;
            if (_state.Has("dg_mark")) { _dragonMark = targetId; _dragonMarkUntil = UnityEngine.Time.unscaledTime + t.MarkWindow; }
            long now = DragonNow;
            if (_state.Has("dg_hoar") && _dragon.Trigger("rime", now, (int)t.RimeCooldown)) RimeEnemy(target, t);
            // Tithe gives the player health and stamina, and shares no cooldown with rime.
            if (_state.Has("dg_kin_bond") && _dragon.Trigger("tithe", now, (int)t.TitheCooldown)) { _player.Heal(t.TitheHealth, false); _player.AddStamina(t.TitheStamina); }
            if (committed)
            {
                DragonBreath(_player, living, target, damage, t);
                DragonDowndraft(_player, living, t);
                // Returns 10% of the hit to the player, so a 120-damage dive heals 12.
                if (t.DiveHeals) _player.Heal(damage * 0.10f, false);
                if (t.DiveRoars) BreakContact(_player, 10f, target.GetCenterPoint());
            }
            SaveDragon();
        }

        /// <summary>
        /// Sprays bonus damage, a share of the triggering hit, over a horizontal cone from the
        /// whelp toward the struck target. BreathAngle is the full width, so a value of 60 allows
        /// 30 degrees either side.
        /// </summary>
        private void DragonBreath(Player player, Character pet, Character struck, float damage, DragonTuning tune)
        {
            if (tune.BreathShare <= 0f) return;
            Vector3 center = pet.GetCenterPoint(), flat = struck.GetCenterPoint() - center; flat.y = 0f;
            // When the struck target sits almost directly above or below the whelp, the whelp's
            // forward direction is used instead.
            if (flat.sqrMagnitude < 0.01f) flat = pet.transform.forward;
            flat = flat.normalized; float bonus = damage * tune.BreathShare, limit = tune.BreathAngle * 0.5f;
            // The loop walks over a copy, so characters removed while hits land do not disturb it.
            foreach (Character target in Character.GetAllCharacters().ToArray())
            {
                if (target == null || target == struck || target.GetHealth() <= 0f) continue;
                if (!EnemyHit(player, target)) continue;
                Vector3 offset = target.GetCenterPoint() - center;
                // Range is measured in 3D, but the cone angle only on the flattened offset.
                if (offset.magnitude > tune.BreathRange) continue;
                Vector3 flatOffset = offset; flatOffset.y = 0f;
                // Targets almost straight above or below the whelp have no usable direction and
                // are skipped.
                if (flatOffset.sqrMagnitude < 0.01f || Vector3.Angle(flat, flatOffset.normalized) > limit || !ClearPath(center, target)) continue;
                DealBonusHit(player, target, bonus, false, false, false, false, true);
                if (tune.BreathRimes) RimeEnemy(target, tune);
            }
            // The struck target is left out of the loop so it takes no bonus damage, but it is
            // still rimed once here.
            if (tune.BreathRimes) RimeEnemy(struck, tune);
            DragonBreathVfx(player, center, flat);
        }

        /// <summary>
        /// Needs dg_down, and only takes effect on committed stoop hits. Every enemy within
        /// GaleRange that has a clear path is pushed away from the whelp.
        /// </summary>
        private void DragonDowndraft(Player player, Character pet, DragonTuning tune)
        {
            if (!_state.Has("dg_down")) return;
            Vector3 center = pet.GetCenterPoint();
            foreach (Character target in Character.GetAllCharacters().ToArray())
            {
                if (target == null || target.GetHealth() <= 0f || !EnemyHit(player, target)) continue;
                Vector3 offset = target.GetCenterPoint() - center;
                if (offset.magnitude > tune.GaleRange || !ClearPath(center, target)) continue;
                // The hit carries push force, direction and attacker only, with no skill, and
                // cannot be blocked or dodged. An enemy on top of the whelp is pushed along the
                // player's forward.
                HitData hit = new HitData { m_point = target.GetCenterPoint(), m_dir = offset.sqrMagnitude > 0.01f ? offset.normalized : player.transform.forward, m_pushForce = tune.GalePush, m_skill = Skills.SkillType.None, m_ranged = true, m_blockable = false, m_dodgeable = false }; hit.SetAttacker(player); target.Damage(hit);
                if (tune.GaleRimes) RimeEnemy(target, tune);
                if (tune.GaleStaggers) StaggerPulse(player, target, 0f);
            }
            DragonGaleVfx(player, center);
        }

        private static bool IsDragonBow(Skills.SkillType skill) { return skill == Skills.SkillType.Bows || skill == Skills.SkillType.Crossbows; }
        /// <summary>
        /// The 0.9999 threshold tolerates rounding in a gauge that is meant to read as full.
        /// </summary>
        private bool AtCeiling() { return _state.ClassId == "dragonsworn" && _dragonFlight.Height >= 0.9999f && WhelpAlive(); }
        private bool WhelpAlive() { Character pet = CurrentDragonPet(); return pet != null && pet.GetHealth() > 0f; }

        /// <summary>
        /// Makes sure the rime effect is registered first, and does nothing when no ObjectDB exists
        /// yet.
        /// </summary>
        private void RimeEnemy(Character enemy, DragonTuning tune)
        {
            RegisterDragonRime();
            if (_dragonRimeDatabase == null || enemy == null || enemy.IsDead()) return;
            // The duration is truncated to whole seconds, so 4.7 becomes 4.
            enemy.GetSEMan().AddStatusEffect(DragonRime.Hash, true, (int)tune.RimeSeconds, tune.RimeSlow, -1);
        }

        private bool Rimed(Character enemy) { return enemy != null && enemy.GetSEMan().HaveStatusEffect(DragonRime.Hash); }

        /// <summary>
        /// Registers the effect once per ObjectDB instance. The cached reference lets a new
        /// ObjectDB.instance trigger registration again.
        /// </summary>
        private void RegisterDragonRime()
        {
            ObjectDB db = ObjectDB.instance; if (db == null || db == _dragonRimeDatabase) return;
            // Borrows the icon of the first frost effect found, if any.
            StatusEffect defrost = db.m_StatusEffects.FirstOrDefault(delegate (StatusEffect s) { return s is SE_Frost; });
            if (db.GetStatusEffect(DragonRime.Hash) == null)
            {
                DragonRime e = ScriptableObject.CreateInstance<DragonRime>(); e.name = "Oathbound_Rimed"; e.m_name = "Rimed"; e.m_tooltip = "Slowed by a Dragonsworn's whelp, and taking more damage from it.";
                // Only the icon depends on the frost effect being found. The 8-second ttl and the
                // Add always run inside this block.
                if (defrost != null) e.m_icon = defrost.m_icon; e.m_ttl = 8f; db.m_StatusEffects.Add(e);
            }
            _dragonRimeDatabase = db;
        }
        internal static bool IsGreatsword(ItemDrop.ItemData item) { return item != null && item.IsWeapon() && item.IsTwoHanded() && item.m_shared.m_skillType == Skills.SkillType.Swords; }
        /// <summary>
        /// Besides a two-handed sword as the current weapon, an item must be read from at least one
        /// hand.
        /// </summary>
        private static bool WieldsGreatsword(Character c) { Humanoid h = c as Humanoid; return h != null && IsGreatsword(h.GetCurrentWeapon()) && (RightHand.GetValue(h) != null || LeftHand.GetValue(h) != null); }

        /// <summary>
        /// Applies an execution's aftershocks around the executed character. With fear, enemies
        /// within 5 m and in clear line are staggered. With reap, wounded enemies below the health
        /// line take a capped share of the execution damage.
        /// </summary>
        private void HighlanderHarvest(Player player, Character executed, float damage, bool fear, bool reap, float line)
        {
            Vector3 place = executed.GetCenterPoint();
            if (fear)
            {
                foreach (Character target in Character.GetAllCharacters().ToArray())
                {
                    if (target == null || target == executed || target.GetHealth() <= 0f || !EnemyHit(player, target) || Vector3.Distance(target.GetCenterPoint(), place) > 5f || !ClearPath(place, target)) continue;
                    StaggerPulse(player, target, 0f);
                }
            }
            if (!reap) return;
            HighlanderTuning t = MartialCombat.HighTune(_state);
            // For example, 400 damage with a share of 0.25 and a cap of 60 settles at min(60, 100)
            // = 60, and a non-positive result skips the loop.
            float settle = Mathf.Min(t.HarvestCap, damage * t.HarvestShare);
            if (settle <= 0f) return;
            foreach (Character target in Character.GetAllCharacters().ToArray())
            {
                // Only enemies whose health percentage is below line and who are within
                // HarvestReach of the spot take the hit.
                if (target == null || target == executed || target.GetHealth() <= 0f || !EnemyHit(player, target) || target.GetHealthPercentage() >= line || Vector3.Distance(target.GetCenterPoint(), place) > t.HarvestReach || !ClearPath(place, target)) continue;
                DealBonusHit(player, target, settle, false, false, false, false, false);
            }
        }

        /// <summary>
        /// Uses wall-clock Unix seconds, so cooldowns saved in the bond keep counting across
        /// sessions.
        /// </summary>
        internal static long HunterNow { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

        /// <summary>
        /// True for any character whose ZDO has a non-empty HunterOwner, whoever owns it.
        /// HunterTarget therefore skips every player's wolf.
        /// </summary>
        internal static bool IsHunterPet(Character c)
        {
            if (c == null) return false;
            ZDOID? owner = c.GetComponent<ZNetView>()?.GetZDO()?.GetZDOID(HunterOwner);
            return !(owner ?? ZDOID.None).IsNone();
        }

        private Character CurrentHunterPet() { return ZNetScene.instance?.FindInstance(_hunterPet)?.GetComponent<Character>(); }

        private void ConfigureHunter()
        {
            _hunterKey = Config.Bind("Hunter", "CallCompanion", new KeyboardShortcut(KeyCode.H), "Aim at an enemy and press to send your companion at it - the Hunter's wolf, or the Dragonsworn's whelp into a stoop. Aim at nothing to call or recall it, or to resummon it after its death cooldown. Crouch and press to heal it once Field Mending or Warm the Scales is learnt.");
        }

        /// <summary>
        /// Resets all transient companion fields before decoding the saved bond. A FormatException
        /// sets _hunterBroken, which stops SaveHunter from overwriting the saved string.
        /// </summary>
        private void LoadHunter(Player player)
        {
            _hunterToken = ""; _hunterPet = ZDOID.None; _hunterWasActive = false; _hunterMark = ZDOID.None; _hunterBroken = false;
            _hunterQuarry = ZDOID.None; _hunterQuarryUntil = 0f; _hunterChaseUntil = 0f; _hunterBiteUntil = 0f; _hunterWardUntil = 0f;
            try
            {
                string saved;
                _hunter = player.m_customData.TryGetValue(HunterSave, out saved) ? HunterBond.Decode(saved) : new HunterBond();
            }
            catch (FormatException e) { _hunterBroken = true; Logger.LogError("Hunter companion data preserved; companion disabled: " + e.Message); }
        }

        private void SaveHunter()
        {
            // While broken, nothing is written, so undecodable data stays as it was.
            if (_player == null || _hunterBroken) return;
            Character pet = CurrentHunterPet();
            if (pet != null && pet.GetComponent<ZNetView>().IsValid())
            {
                // Stores health as a fraction, so 45 of 150 saves 0.3, and the next summon scales
                // it to the new max health.
                _hunter.HealthFraction = Mathf.Clamp01(pet.GetHealth() / pet.GetMaxHealth());
                if (pet.GetHealth() <= 0f) _hunter.Die(HunterNow);
            }
            _player.m_customData[HunterSave] = _hunter.Encode();
        }

        /// <summary>
        /// Dismisses the wolf. It saves first, while the pet can still be found, so its health
        /// fraction is kept. Then it clears the token on the player's ZDO, tells the pet to stow,
        /// and forgets the local ids.
        /// </summary>
        private void StowHunter()
        {
            if (_hunterToken.Length == 0) return;
            SaveHunter();
            _player?.GetComponent<ZNetView>()?.GetZDO()?.Set(HunterToken, "");
            Character pet = CurrentHunterPet();
            if (pet != null) pet.GetComponent<ZNetView>().InvokeRPC(HunterCommand, _player.GetZDOID(), _hunterToken, "stow", Vector3.zero);
            _hunterToken = ""; _hunterPet = ZDOID.None; _hunterMissingAt = 0f; _hunterMark = ZDOID.None; _hunterQuarry = ZDOID.None;
        }

        /// <summary>
        /// Does the wolf's upkeep on each call. First it publishes the current tuning to the
        /// player's ZDO under "oathbound.hunter" keys, then it handles the hotkey. After that, at
        /// most every half second, it checks on the pet and auto-summons it.
        /// </summary>
        private void TickHunter(Player player)
        {
            // Outside the hunter class, or while teleporting or in a cutscene, the wolf is stowed.
            // Clearing _hunterWasActive lets it be auto-called again later.
            if (!(CanProgress && _state.ClassId == "hunter" && !_hunterBroken) || player.IsTeleporting() || player.InCutscene()) { StowHunter(); _hunterWasActive = false; return; }
            HunterTuning t = new HunterTuning(_state);
            ZDO zdo = player.GetComponent<ZNetView>().GetZDO();
            zdo.Set("oathbound.hunter.health", HunterTree.Health(_state));
            zdo.Set("oathbound.hunter.damage", HunterTree.Damage(_state));
            zdo.Set("oathbound.hunter.stagger", HunterTree.Stagger(_state));
            // Picks the regen value from learnt nodes: 600 with h_ken_rest, else 1200 with h_rest,
            // else 3600.
            zdo.Set("oathbound.hunter.regen", _state.Has("h_ken_rest") ? 600f : _state.Has("h_rest") ? 1200f : 3600f);
            zdo.Set("oathbound.hunter.bite", t.CommandBite);
            // During the ward window the damage the pet takes is halved.
            zdo.Set("oathbound.hunter.guard", UnityEngine.Time.unscaledTime < _hunterWardUntil ? t.PetDamageTaken * 0.5f : t.PetDamageTaken);
            // Without Rallies, -1 is written in place of the remaining cooldown.
            zdo.Set("oathbound.hunter.rally", t.Rallies ? _hunter.Cooldown("rally", HunterNow) : -1f);
            // The hotkey and auto-summon only act when no menu is open and the player is free, not
            // attacking, dodging, staggering, swimming or placing.
            bool free = !_open && !OtherUi() && !Hud.InRadial() && !Hud.IsPieceSelectionVisible() && !player.InPlaceMode() && !player.InAttack() && !player.InDodge() && !player.IsStaggering() && !player.IsSwimming();
            // Crouching turns the press into a mend.
            if (free && ZInput.GetButtonDown(ActionName(CompanionButton))) CallHunter(player, player.IsCrouching());
            if (UnityEngine.Time.unscaledTime >= _hunterQuarryUntil) _hunterQuarry = ZDOID.None;
            // Everything below runs at most once every 0.5 seconds.
            if (UnityEngine.Time.unscaledTime < _hunterAt) return;
            _hunterAt = UnityEngine.Time.unscaledTime + 0.5f;
            Character pet = CurrentHunterPet();
            if (_hunterToken.Length > 0)
            {
                if (pet != null)
                {
                    // The pet's current ZDO owner is refreshed, and the bond is saved on each pass
                    // while the pet is found.
                    _hunterMissingAt = 0f; _hunterPetOwner = pet.GetComponent<ZNetView>().GetZDO().GetOwner(); SaveHunter();
                    Vector3 near;
                    // A living wolf more than 40 m away is pulled back, unless a quarry command is
                    // still pending.
                    if (pet.GetHealth() > 0f && Vector3.Distance(player.transform.position, pet.transform.position) > 40f && _hunterQuarry.IsNone() && BloodSpawnPoint(player, out near))
                        pet.GetComponent<ZNetView>().InvokeRPC(HunterCommand, player.GetZDOID(), _hunterToken, "recall", near);
                }
                else
                {
                    // The pet must stay unfound for more than 3 seconds in a row before it is
                    // counted as fallen.
                    if (_hunterMissingAt == 0f) _hunterMissingAt = UnityEngine.Time.unscaledTime;
                    if (UnityEngine.Time.unscaledTime - _hunterMissingAt > 3f) HunterFell();
                }
            }
            // Tries one auto-summon while the wolf is not active and not fallen, at most every 3
            // seconds. A failed call leaves _hunterWasActive false, so it is retried.
            if (!_hunterWasActive && !_hunter.Fallen && free && UnityEngine.Time.unscaledTime >= _hunterCallAt)
            {
                _hunterCallAt = UnityEngine.Time.unscaledTime + 3f;
                _hunterWasActive = CallHunter(player, false);
            }
        }

        private void HunterFell()
        {
            Logger.LogInfo("Hunter companion fell; resummon cooldown saved.");
            _hunter.Die(HunterNow);
            // Setting _hunterWasActive to true stops TickHunter from trying to auto-summon
            // straight after the death.
            _hunterToken = ""; _hunterPet = ZDOID.None; _hunterWasActive = true;
            _player?.GetComponent<ZNetView>()?.GetZDO()?.Set(HunterToken, "");
            SaveHunter();
            Notify("Your wolf has fallen. Call it again in 2 minutes.");
        }

        /// <summary>
        /// Works like CallDragon, but mend takes the place of warm and SetUponHunter takes the
        /// place of a stoop. It spawns the game's "Wolf" prefab, and the wolf has no flight gauge.
        /// </summary>
        private bool CallHunter(Player player, bool mend)
        {
            if (!CanProgress || _state.ClassId != "hunter" || _hunterBroken || player.IsTeleporting() || player.InCutscene()) return false;
            Character pet = CurrentHunterPet();
            if (pet != null && pet.GetHealth() <= 0f) { HunterFell(); return false; }
            HunterTuning t = new HunterTuning(_state);
            if (mend && _state.Has("h_mend"))
            {
                if (pet == null || Vector3.Distance(player.transform.position, pet.transform.position) > t.MendRange || !ClearPath(player.GetCenterPoint(), pet)) { Notify(string.Format("Your wolf must be visible within {0:0} metres.", t.MendRange)); return false; }
                // Full health only refuses the mend when MendWards is not learnt.
                if (pet.GetHealth() >= pet.GetMaxHealth() && !t.MendWards) { Notify("Your wolf is already healthy."); return false; }
                if (!_hunter.Trigger("mend", HunterNow, (int)t.MendCooldown)) { Notify(string.Format("Field Mending: {0}s", _hunter.Cooldown("mend", HunterNow))); return false; }
                pet.Heal(pet.GetMaxHealth() * t.MendFraction, true);
                if (t.MendWards) _hunterWardUntil = UnityEngine.Time.unscaledTime + 8f;
                HunterMendVfx(player, pet); SaveHunter(); return true;
            }
            if (pet != null && pet.GetHealth() > 0f)
            {
                Character quarry = HunterTarget(player, t.CommandRange);
                // Sends the living wolf at an enemy aimed at within CommandRange.
                if (quarry != null) return SetUponHunter(player, pet, quarry, t, true);
            }
            if (_hunter.Fallen && _hunter.Remaining(HunterNow) > 0L) { Notify(string.Format("Your wolf can return in {0}s.", _hunter.Remaining(HunterNow))); return false; }
            Vector3 spawn;
            if (!BloodSpawnPoint(player, out spawn)) { Notify("Find clear ground nearby to call your wolf."); return false; }
            if (pet != null)
            {
                pet.GetComponent<ZNetView>().InvokeRPC(HunterCommand, player.GetZDOID(), _hunterToken, "recall", spawn);
                HunterArrivalVfx(player, spawn); return true;
            }
            // A token with no instance found means a wolf already exists under it, so no second
            // one is spawned.
            if (_hunterToken.Length > 0) { Notify("Waiting for your companion."); return false; }
            GameObject prefab = ZNetScene.instance.GetPrefab("Wolf");
            if (prefab == null) { Notify("Wolf companion unavailable in this game version."); return false; }
            _hunter.Revive(HunterNow);
            _hunterToken = Guid.NewGuid().ToString("N");
            player.GetComponent<ZNetView>().GetZDO().Set(HunterToken, _hunterToken);
            GameObject wolf = UnityEngine.Object.Instantiate(prefab, spawn, player.transform.rotation);
            pet = wolf.GetComponent<Character>();
            ZDO zdo = wolf.GetComponent<ZNetView>().GetZDO();
            zdo.Set(HunterOwner, player.GetZDOID()); zdo.Set(HunterToken, _hunterToken);
            // The same rule as the whelp applies: saved fraction times max health, with a floor of
            // 1.
            pet.SetLevel(1); pet.SetMaxHealth(HunterTree.Health(_state)); pet.SetHealth(Mathf.Max(1f, pet.GetMaxHealth() * _hunter.HealthFraction)); pet.SetTamed(true);
            if (wolf.GetComponent<HunterCompanion>() == null) wolf.AddComponent<HunterCompanion>();
            _hunterPet = pet.GetZDOID(); _hunterPetOwner = zdo.GetOwner(); _hunterMissingAt = 0f; _hunterWasActive = true;
            HunterArrivalVfx(player, spawn); SaveHunter(); return true;
        }

        /// <summary>
        /// Works like DragonTarget, except that it skips hunter pets instead of whelps.
        /// </summary>
        private Character HunterTarget(Player player, float range)
        {
            int mask = LayerMask.GetMask("character", "character_net", "character_ghost", "character_noenv", "hitbox", "Default", "static_solid", "piece", "terrain");
            Vector3 origin = player.GetCenterPoint() + Vector3.up * 0.25f;
            RaycastHit[] hits = Physics.RaycastAll(origin, player.GetAimDir(origin), range, mask, QueryTriggerInteraction.Ignore);
            foreach (RaycastHit hit in hits.OrderBy(h => h.distance))
            {
                Character c = hit.collider.GetComponentInParent<Character>();
                if (c == player || IsHunterPet(c)) continue;
                return c != null && c.GetHealth() > 0f && EnemyHit(player, c) ? c : null;
            }
            return null;
        }
    }

}
