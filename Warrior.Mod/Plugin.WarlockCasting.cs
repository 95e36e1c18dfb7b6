/*
 * Runs the Warlock's blood-magic casting and holds many shared fields of the partial Plugin class.
 * ReleaseBlood takes one of three paths by spell kind: it raises tamed sword or bow summons, lays
 * blood wards on the caster or nearby allies, or curses or siphons an aimed enemy through
 * BloodTargetRpc. Each summon's ZDO is stamped with its owner, a strictly increasing birth value
 * and its power, and OwnedBloodSummons sorts by that birth value to find the oldest summon to
 * evict or to order recall spots. Recall and dismiss commands run on the summon's network owner,
 * either directly or over RPC, and that side checks the caster again first. TickWarlock
 * republishes summon stats to the player's ZDO on each call and settles expired curse marks kept
 * in _cursed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BepInEx;
using Jotunn;
using Jotunn.Managers;
using Jotunn.Utils;
using Warrior.Core;

namespace Warrior.Mod
{
    public sealed partial class Plugin : BaseUnityPlugin
    {
        private readonly System.Collections.Generic.List<Plugin.VfxBeat> _pendingVfx = new System.Collections.Generic.List<Plugin.VfxBeat>();
        private readonly System.Collections.Generic.Dictionary<long, Plugin.VfxSpend> _vfxSpend = new System.Collections.Generic.Dictionary<long, Plugin.VfxSpend>();
        private int _bloodMoonRisen = int.MinValue;
        private int _bloodMoonWarned = int.MinValue;
        private int _bloodMoonRaidNight = int.MinValue;
        private int _bloodMoonRaidPending = int.MinValue;
        private float _bloodMoonSenseNow = 1f;
        private float _bloodMoonStarNow = 1f;
        private string _bloodMoonEnvSource = "";
        private readonly static Color HuscarlGlow = new UnityEngine.Color(1f, 0.72f, 0.35f);
        private readonly static Color ShieldGlow = new UnityEngine.Color(0.72f, 0.86f, 1f);
        private readonly static Color RangerGlow = new UnityEngine.Color(0.72f, 1f, 0.8f);
        private readonly static Color RogueGlow = new UnityEngine.Color(0.6f, 0.62f, 0.75f);
        private readonly static Color MonkGlow = new UnityEngine.Color(1f, 0.96f, 0.8f);
        private readonly static Color BerserkerGlow = new UnityEngine.Color(1f, 0.45f, 0.25f);
        private readonly static Color BreakerGlow = new UnityEngine.Color(0.85f, 0.68f, 0.42f);
        private readonly static Color HunterGlow = new UnityEngine.Color(0.85f, 1f, 0.85f);
        private readonly static Color DragonGlow = new UnityEngine.Color(0.72f, 0.92f, 1f);
        private readonly System.Collections.Generic.Dictionary<ZDOID, Plugin.Bleed> _bleeds = new System.Collections.Generic.Dictionary<ZDOID, Plugin.Bleed>();
        private readonly System.Collections.Generic.Dictionary<ZDOID, System.Single> _rendDeaths = new System.Collections.Generic.Dictionary<ZDOID, System.Single>();
        /// <summary>
        /// Starts as the full Classes.All list.
        /// </summary>
        private System.Collections.Generic.IReadOnlyList<Warrior.Core.ClassDefinition> _classCatalogue = Classes.All;
        private System.Collections.Generic.List<Warrior.Core.ClassDefinition> _classMatches = new System.Collections.Generic.List<Warrior.Core.ClassDefinition>();
        private string _classQuery = "";
        private string _classPreview = "";
        private readonly System.Collections.Generic.List<Plugin.ClassRow> _classRows = new System.Collections.Generic.List<Plugin.ClassRow>();
        private readonly System.Collections.Generic.List<Button> _classFilters = new System.Collections.Generic.List<Button>();
        private float _lastClassHealth = -1f;
        private float _lastClassStamina = -1f;
        private Warrior.Core.WarriorCombat _combat = new Warrior.Core.WarriorCombat();
        private readonly static System.Collections.Generic.HashSet<Player> LoadingEquipment = new System.Collections.Generic.HashSet<Player>();
        /// <summary>
        /// Keyed weakly, so an entry drops out once its Player object is collected.
        /// </summary>
        private readonly System.Runtime.CompilerServices.ConditionalWeakTable<Player, Plugin.DeathMarker> _penalizedDeaths = new System.Runtime.CompilerServices.ConditionalWeakTable<Player, Plugin.DeathMarker>();
        private readonly Warrior.Core.DefenseCombat _defense = new Warrior.Core.DefenseCombat(0f);
        /// <summary>
        /// Reflection handles to non-public game members, looked up once when the class is
        /// initialised.
        /// </summary>
        private readonly static MethodInfo FoodTotals = AccessTools.Method(typeof(Player), "GetTotalFoodValue");
        private System.String _defensePositionClass = "";
        private readonly static MethodInfo SetEitrMaximum = AccessTools.Method(typeof(Player), "SetMaxEitr");
        private System.String _defenseVisualClass = "";
        private readonly System.Collections.Generic.List<UnityEngine.GameObject> _defenseBursts = new System.Collections.Generic.List<UnityEngine.GameObject>();
        private readonly static MethodInfo DefenseUseEitr = AccessTools.Method(typeof(Player), "RPC_UseEitr");
        private readonly System.Collections.Generic.Dictionary<ZDOID, System.Single> _mageCharged = new System.Collections.Generic.Dictionary<ZDOID, System.Single>();
        private readonly System.Collections.Generic.Dictionary<ZDOID, System.Single> _mageFrozen = new System.Collections.Generic.Dictionary<ZDOID, System.Single>();
        private readonly System.Collections.Generic.Dictionary<ZDOID, System.ValueTuple<System.Int32, System.Single>> _mageChill = new System.Collections.Generic.Dictionary<ZDOID, System.ValueTuple<System.Int32, System.Single>>();
        private readonly System.Collections.Generic.List<Plugin.FirePatch> _mageFires = new System.Collections.Generic.List<Plugin.FirePatch>();
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Character, Plugin.DefenseStaggerStamp> DefenseStaggers = new System.Runtime.CompilerServices.ConditionalWeakTable<Character, Plugin.DefenseStaggerStamp>();
        private Warrior.Core.DragonBond _dragon = new Warrior.Core.DragonBond();
        private readonly static Color SpearGlowColor = new UnityEngine.Color(1f, 0.86f, 0.55f);
        private readonly Warrior.Core.DragonFlight _dragonFlight = new Warrior.Core.DragonFlight();
        private System.String _dragonToken = "";
        private static readonly System.Collections.Generic.Dictionary<ZDOID, System.Single> RecentRaiders = new System.Collections.Generic.Dictionary<ZDOID, System.Single>();
        private ZDOID _dragonPet = ZDOID.None;
        private static readonly FieldInfo RightHand = AccessTools.Field(typeof(Humanoid), "m_rightItem");
        private ZDOID _dragonMark = ZDOID.None;
        private readonly static FieldInfo LeftHand = AccessTools.Field(typeof(Humanoid), "m_leftItem");
        private ZDOID _dragonQuarry = ZDOID.None;
        private static readonly FieldInfo SettingsKeyRows = AccessTools.Field(typeof(Valheim.SettingsGui.KeyboardMouseSettings), "m_keys");
        private Warrior.Core.HunterBond _hunter = new Warrior.Core.HunterBond();
        private static readonly MethodInfo SettingsOpenBind = AccessTools.Method(typeof(Valheim.SettingsGui.KeyboardMouseSettings), "OpenBindDialog");
        private System.String _hunterToken = "";
        private ZDOID _hunterPet = ZDOID.None;
        private ZDOID _hunterMark = ZDOID.None;
        private ZDOID _hunterQuarry = ZDOID.None;
        private static readonly MethodInfo SettingsRefreshBindings = AccessTools.Method(typeof(Valheim.SettingsGui.KeyboardMouseSettings), "UpdateBindings");
        /// <summary>
        /// Built by BuildNativeKeyPaths on first access, not at class load.
        /// </summary>
        private static readonly Lazy<Dictionary<string, KeyCode>> NativeKeysByPath = new Lazy<Dictionary<string, KeyCode>>(BuildNativeKeyPaths);
        private readonly Dictionary<ZDOID, GameObject> _remoteHandSpears = new Dictionary<ZDOID, GameObject>();
        private static readonly FieldInfo WorldGlobalKeys = AccessTools.Field(typeof(ZoneSystem), "m_globalKeys");
        private static readonly ConditionalWeakTable<Projectile, HashSet<ZDOID>> MageChainHits = new ConditionalWeakTable<Projectile, HashSet<ZDOID>>();
        private static readonly ConditionalWeakTable<Projectile, Progression> SpearsInFlight = new ConditionalWeakTable<Projectile, Progression>();
        private static readonly MethodInfo AddStagger = AccessTools.Method(typeof(Character), "AddStaggerDamage", new[] { typeof(float), typeof(Vector3), typeof(HitData) });
        private static readonly MethodInfo SetAlerted = AccessTools.Method(typeof(BaseAI), "SetAlerted", new[] { typeof(bool) });
        private static readonly FieldInfo TargetCreature = AccessTools.Field(typeof(MonsterAI), "m_targetCreature");
        private static readonly FieldInfo TargetStatic = AccessTools.Field(typeof(MonsterAI), "m_targetStatic");
        private static readonly Color Amber = new UnityEngine.Color(1f, 0.718f, 0.36f);
        private static readonly Color Pale = new UnityEngine.Color(0.87f, 0.82f, 0.73f);
        private static readonly FieldInfo SecondaryAttack = AccessTools.Field(typeof(Humanoid), "m_currentAttackIsSecondary");

        /// <summary>
        /// Heals every live blood summon whose ZDO this client owns and whose SummonOwner is this
        /// player back to full health. Summons owned by other peers are skipped, not healed by RPC.
        /// The character list is copied with ToArray before the loop.
        /// </summary>
        private void RestoreBloodSummons(Player player)
        {
            foreach (var character in Character.GetAllCharacters().Where(IsBloodSummon).ToArray())
            {
                var net = character.GetComponent<ZNetView>();
                if (net == null || !net.IsValid() || !net.IsOwner() || character.GetHealth() <= 0f || net.GetZDO().GetZDOID(SummonOwner) != player.GetZDOID()) continue;
                character.Heal(character.GetMaxHealth(), false);
            }
        }

        /// <summary>
        /// Dispatches on spell kind: Guardian and Archer raise summons, Ward and Pact apply
        /// BloodWard, Wither curses, and any other kind siphons. Both trigger effects play at the
        /// caster first, even when the cast then finds no ground or no target.
        /// </summary>
        private void ReleaseBlood(Player player, ClassSpell spell, ItemDrop.ItemData item)
        {
            var tune = new WarlockTuning(this._state);
            var blood = player.GetSkillLevel(Skills.SkillType.BloodMagic);
            item.m_shared.m_attack.m_triggerEffect.Create(player.GetCenterPoint(), player.transform.rotation, null, 1f, -1, player.GetZDOID());
            item.m_shared.m_triggerEffect.Create(player.GetCenterPoint(), player.transform.rotation, null, 1f, -1, player.GetZDOID());
            if (spell.Kind == SpellKind.Guardian || spell.Kind == SpellKind.Archer)
            {
                var summon = item.m_shared.m_attack.m_attackProjectile.GetComponent<SpawnAbility>();
                if (tune.EndlessRites) this.RestoreBloodSummons(player);
                // Twin raising needs room for two more. With 3 slots and 1 summon, 1 + 1 < 3 gives
                // two casts. With 2 summons, 3 < 3 fails and gives one.
                var count = spell.Kind == SpellKind.Archer && tune.TwinRaising && BloodSummons(player) + 1 < tune.SummonSlots ? 2 : 1;
                for (var cast = 0; cast < count; cast++)
                {
                    // When no clear point is found, only a failure on the first cast shows a
                    // notice. A failed second twin cast returns silently and keeps the first unit.
                    if (!BloodSpawnPoint(player, out var at))
                    {
                        if (cast == 0) CastNotice("No clear ground nearby: the summon could not rise.");
                        return;
                    }
                    var released = OwnedBloodSummons(player);
                    // The list is ordered oldest first, so a full roster marks the oldest summon.
                    // It is dismissed only after the new unit exists.
                    var evicted = released.Length >= tune.SummonSlots ? released[0] : null;
                    var unit = UnityEngine.Object.Instantiate(summon.m_spawnPrefab[0], at, player.transform.rotation);
                    var humanoid = unit.GetComponent<Humanoid>();
                    var summonNet = unit.GetComponent<ZNetView>();
                    summonNet.GetZDO().Set(SummonOwner, player.GetZDOID());
                    // Keeps birth stamps strictly increasing even for two summons raised within
                    // one tick. If the last value was 500 and the clock also reads 500, the new
                    // stamp is 501.
                    this._lastSummonBirth = Math.Max(this._lastSummonBirth + 1, ZNet.instance.GetTime().Ticks);
                    summonNet.GetZDO().Set(SummonBorn, this._lastSummonBirth);
                    summonNet.GetZDO().Set("oathbound.summonrole", spell.Kind == SpellKind.Archer ? "bow" : "sword");
                    summonNet.GetZDO().Set(ZDOVars.s_maxInstances, 0);
                    summonNet.GetZDO().Set(SummonPower, WarlockTree.SummonDamage(this._state, blood));
                    summonNet.GetZDO().Set(SummonGuard, tune.SummonGuard);
                    summonNet.GetZDO().Set(SummonRegen, tune.SummonRegen);
                    summonNet.GetZDO().Set(ZDOVars.s_randomSkillFactor, 1f);
                    // Narrows the prefab's weapon pool to the first entry whose name contains
                    // "bow" or "sword". LINQ First throws if no entry matches.
                    humanoid.m_randomWeapon = new[] { humanoid.m_randomWeapon.First(w => w.name.Contains(spell.Kind == SpellKind.Archer ? "bow" : "sword")) };
                    // Archers take their health base from tuning, while guardians use the spell's
                    // Damage value as theirs.
                    var summonHealth = spell.Kind == SpellKind.Archer ? tune.ArcherHealth : spell.Damage;
                    unit.GetComponent<Character>().SetMaxHealth(WarlockTree.SummonHealth(this._state, summonHealth));
                    unit.GetComponent<Character>().SetHealth(unit.GetComponent<Character>().GetMaxHealth());
                    unit.GetComponent<Character>().SetTamed(true);
                    var tame = unit.GetComponent<Tameable>();
                    tame.m_unsummonOnOwnerLogoutSeconds = 1f;
                    tame.Command(player, false);
                    summon.m_spawnEffects.Create(at, Quaternion.identity);
                    if (evicted != null) SendSummonCommand(player, evicted, "dismiss");
                }
                return;
            }
            if (spell.Kind == SpellKind.Ward || spell.Kind == SpellKind.Pact)
            {
                // A Pact reaches friendly players and tamed non-enemies within PactRange. A Ward
                // reaches only the caster, using a fixed 6 m check against the caster's own
                // centre.
                var pact = spell.Kind == SpellKind.Pact;
                var warded = WarlockTree.Ward(this._state, blood, pact);
                var pactRange = pact ? tune.PactRange : 6f;
                var wardId = tune.WardMends ? BloodWard.MendingHash : BloodWard.Hash;
                var bystanders = 0;
                foreach (var who in Character.GetAllCharacters().ToArray())
                {
                    // The caster's own ward is skipped when no clear path is found unless the
                    // spell is a Pact with PactUnbroken. Anyone already holding an SE_Shield is
                    // skipped entirely.
                    if (who == null || who.IsDead() || who != player && !(pact && (who.IsPlayer() || who.IsTamed()) && !BaseAI.IsEnemy(player, who)) || Vector3.Distance(player.GetCenterPoint(), who.GetCenterPoint()) > pactRange || !(pact && tune.PactUnbroken) && !ClearPath(player.GetCenterPoint(), who) || who.GetSEMan().GetStatusEffects().Any(e => e is SE_Shield)) continue;
                    // Existing BloodWard effects are removed first so a recast replaces the ward
                    // instead of stacking a second one.
                    foreach (var ward in who.GetSEMan().GetStatusEffects().Where(e => e is BloodWard).ToArray())
                    {
                        who.GetSEMan().RemoveStatusEffect(ward, true);
                    }
                    // WardSeconds is truncated to whole seconds by the int cast.
                    who.GetSEMan().AddStatusEffect(wardId, true, (int)tune.WardSeconds, warded);
                    if (pact && tune.PactHeals) who.Heal(10f, false);
                    // The caster is warded but never counted, so only allies add to the pact
                    // return.
                    if (who != player) bystanders++;
                }
                // The caster's heal scales with allies reached: with PactReturn 4 and three warded
                // allies, the caster heals 12.
                if (pact && tune.PactReturn > 0 && bystanders > 0) player.Heal(tune.PactReturn * bystanders, false);
                return;
            }
            var reach = BloodReach(tune, spell);
            // Falls back to the locked target when nothing is aimed at. The aim lock is cleared
            // whether or not a target was found.
            var target = BloodTarget(player, reach) ?? LockedBloodTarget(player, reach);
            this._bloodAimed = ZDOID.None;
            if (target == null)
            {
                CastNotice(spell.Name + $" found no enemy: aim at a visible enemy within {reach:0} metres.");
                return;
            }
            var siphon = item.m_shared.m_attack.m_attackProjectile.GetComponent<Projectile>();
            siphon?.m_hitEffects.Create(target.GetCenterPoint(), Quaternion.identity, null, 1f, -1, player.GetZDOID());
            if (spell.Kind == SpellKind.Wither)
            {
                this.CurseEnemy(player, target, tune);
                if (tune.CurseSpreads)
                {
                    // Spreads the curse to the single nearest other enemy within 8 m of the first
                    // target with a clear path from it, ranked by squared distance.
                    var second = Character.GetAllCharacters().Where(c => c != null && c != target && c.GetHealth() > 0 && EnemyHit(player, c) && Vector3.Distance(target.GetCenterPoint(), c.GetCenterPoint()) <= 8f && ClearPath(target.GetCenterPoint(), c)).OrderBy(c => (c.GetCenterPoint() - target.GetCenterPoint()).sqrMagnitude).FirstOrDefault();
                    if (second != null)
                    {
                        siphon?.m_hitEffects.Create(second.GetCenterPoint(), Quaternion.identity, null, 1f, -1, player.GetZDOID());
                        this.CurseEnemy(player, second, tune);
                    }
                }
                return;
            }
            // Scales base spell damage by 5% per live summon and by up to 25% at Blood Magic 100.
            // Base 40 with 2 summons at skill 60 gives 40 × 1.1 × 1.15 = 50.6.
            var damage = ClassMagic.Damage(this._state, spell) * (1 + 0.05f * BloodSummons(player)) * (1 + 0.25f * blood / 100f);
            var cap = tune.SiphonCap;
            // Below half health the cap doubles. An uncapped float.MaxValue is left alone, since
            // doubling it would overflow to infinity.
            if (tune.SiphonThirsts && player.GetHealthPercentage() < 0.5f && cap < float.MaxValue) cap *= 2f;
            // Damage and cap are applied by whoever owns the target, through the RPC carrying
            // caster, spell id, damage and cap.
            target.GetComponent<ZNetView>().InvokeRPC(BloodTargetRpc, player.GetZDOID(), spell.Id, damage, cap);
            if (tune.SiphonWounds) BeginBleed(target, damage, "w_sip_wound", 12f, 3);
            if (tune.SiphonDrains) player.AddEitr(6f);
        }

        /// <summary>
        /// Bosses use their own curse strength from tuning. With CurseRepays, the mark lasts 2
        /// seconds past the curse so a death right at expiry is still caught by TickWarlock.
        /// </summary>
        private void CurseEnemy(Player player, Character target, WarlockTuning tune)
        {
            target.GetComponent<ZNetView>().InvokeRPC(BloodTargetRpc, player.GetZDOID(), "w_wither", tune.CurseSeconds, WarlockTree.CurseStrength(this._state, target.IsBoss() ? tune.CurseBossStrength : tune.CurseStrength, target.IsBoss()));
            if (tune.CurseRepays) this._cursed[target.GetZDOID()] = new Cursed { Target = target, Until = Time.unscaledTime + tune.CurseSeconds + 2f };
        }

        /// <summary>
        /// Clears only the curse marks. Summons and published ZDO values are untouched.
        /// </summary>
        internal void ClearWarlockState() => this._cursed.Clear();

        /// <summary>
        /// Writes current summon damage, guardian and archer health, guard and regen onto the
        /// player's own ZDO. Values are recomputed on every call, so newly learned nodes show at
        /// once. Guardian health falls back to a base of 80 when "w_guardian" is not found.
        /// </summary>
        private void PublishWarlockPower(Player player)
        {
            if (!this.CanProgress || this._state.ClassId != "warlock") return;
            var zdo = player.GetComponent<ZNetView>()?.GetZDO();
            if (zdo == null) return;
            var tune = new WarlockTuning(this._state);
            zdo.Set(SummonPower, WarlockTree.SummonDamage(this._state, player.GetSkillLevel(Skills.SkillType.BloodMagic)));
            zdo.Set(SummonGuardianHealth, WarlockTree.SummonHealth(this._state, WarlockTree.Find("w_guardian")?.Damage ?? 80f));
            zdo.Set(SummonArcherHealth, WarlockTree.SummonHealth(this._state, tune.ArcherHealth));
            zdo.Set(SummonGuard, tune.SummonGuard);
            zdo.Set(SummonRegen, tune.SummonRegen);
        }

        /// <summary>
        /// Publishes power first on every tick, even with no curses pending. Leaving the Warlock
        /// class or losing progression drops all marks unrewarded.
        /// </summary>
        private void TickWarlock(Player player)
        {
            this.PublishWarlockPower(player);
            if (this._cursed.Count == 0) return;
            if (!this.CanProgress || this._state.ClassId != "warlock")
            {
                this._cursed.Clear();
                return;
            }
            // Iterates over a copy so marks can be removed inside the loop.
            foreach (var mark in this._cursed.ToArray())
            {
                // A target that is gone, destroyed (Unity null) or at zero health counts as
                // killed.
                var done = mark.Value.Target == null || mark.Value.Target.GetHealth() <= 0f;
                if (!done && Time.unscaledTime <= mark.Value.Until) continue;
                this._cursed.Remove(mark.Key);
                // A mark is removed once its target dies or its time runs out. Only a kill, with
                // "w_wit_veil" learned, pays 10 eitr and 5 health; a mark that simply expires pays
                // nothing.
                if (!done || !this._state.Has("w_wit_veil")) continue;
                player.AddEitr(10f);
                player.Heal(5f, false);
            }
        }

        /// <summary>
        /// Lists this player's live blood summons oldest first by SummonBorn, with 0 when missing.
        /// Ties are broken by the ordinal ZDOID string, so the same set of summons always sorts the
        /// same way.
        /// </summary>
        private static Character[] OwnedBloodSummons(Player player) => Character.GetAllCharacters().Where(c => IsBloodSummon(c) && c.GetHealth() > 0 && c.GetComponent<ZNetView>().GetZDO().GetZDOID(SummonOwner) == player.GetZDOID()).OrderBy(c => c.GetComponent<ZNetView>().GetZDO().GetLong(SummonBorn, 0L)).ThenBy(c => c.GetZDOID().ToString(), StringComparer.Ordinal).ToArray();

        /// <summary>
        /// Returns false without starting the spell when there are no summons, when a recall has no
        /// clear ground, or when _spells.Begin refuses. Unsummon dismisses every summon and any
        /// other kind recalls them. The spell is then selected and progress is saved.
        /// </summary>
        private bool CastSummonCommand(Player player, ClassSpell spell)
        {
            var summons = OwnedBloodSummons(player);
            if (summons.Length == 0)
            {
                CastNotice("You have no Warlock summons.");
                return false;
            }
            if (spell.Kind == SpellKind.RecallSummons && !BloodSpawnPoint(player, out _))
            {
                CastNotice("Find clear ground nearby to recall your summons.");
                return false;
            }
            if (!_spells.Begin(this._state, spell.Id, Time.unscaledTime, 0f)) return false;
            foreach (var summon in summons) SendSummonCommand(player, summon, spell.Kind == SpellKind.Unsummon ? "dismiss" : "recall");
            this._spellSelected = spell.Id;
            Persist();
            return true;
        }

        /// <summary>
        /// Acts locally when this client owns the summon, otherwise asks the owner by RPC. The
        /// sender passed locally is the peer that owns the caster's ZDO, matching the check in
        /// HandleSummonCommand.
        /// </summary>
        private static void SendSummonCommand(Player player, Character summon, string command)
        {
            var net = summon.GetComponent<ZNetView>();
            if (net == null || !net.IsValid()) return;
            if (net.IsOwner()) HandleSummonCommand(summon, player.GetComponent<ZNetView>().GetZDO().GetOwner(), player.GetZDOID(), command);
            else net.InvokeRPC(SummonCommandRpc, player.GetZDOID(), command);
        }

        /// <summary>
        /// Runs only on the summon's owner and ignores commands for dead summons, for summons bound
        /// to another caster, or from a peer that does not own the caster's ZDO. The caster must
        /// also be alive, active as "warlock" and have the summon flag set on its ZDO.
        /// </summary>
        private static void HandleSummonCommand(Character summon, long sender, ZDOID casterId, string command)
        {
            var net = summon.GetComponent<ZNetView>();
            if (net == null || !net.IsValid() || !net.IsOwner() || summon.GetHealth() <= 0f || casterId.IsNone() || net.GetZDO().GetZDOID(SummonOwner) != casterId) return;
            var caster = ZNetScene.instance.FindInstance(casterId)?.GetComponent<Player>();
            var owner = caster?.GetComponent<ZNetView>()?.GetZDO();
            if (caster == null || caster.IsDead() || owner == null || owner.GetOwner() != sender || owner.GetString("oathbound.activeclass") != "warlock" || !owner.GetBool("oathbound.summonlearned", false)) return;
            if (command == "dismiss") ZNetScene.instance.Destroy(summon.gameObject);
            else if (command == "recall" && FindBloodSpawnPoint(caster, out var at, Math.Max(0, Array.IndexOf(OwnedBloodSummons(caster), summon))))
            {
                summon.transform.position = at;
                var body = summon.GetComponent<Rigidbody>();
                if (body != null)
                {
                    // Rigidbody position and both velocities are reset too, so physics does not
                    // carry the summon back or keep its old momentum.
                    body.position = at;
                    body.linearVelocity = Vector3.zero;
                    body.angularVelocity = Vector3.zero;
                }
                var ai = summon.GetComponent<MonsterAI>();
                if (ai != null)
                {
                    ai.ResetPatrolPoint();
                    ai.SetFollowTarget(caster.gameObject);
                }
                // Pushes the teleported transform into the physics scene at once instead of
                // waiting for the next simulation step.
                Physics.SyncTransforms();
            }
        }

        /// <summary>
        /// Warlock spells cost 15% less eitr with "w_arc_tithe" learned and at least two summons,
        /// so 40 becomes 34. Any other case, or no local player, pays the base cost.
        /// </summary>
        internal float SpellEitrCost(ClassSpell spell)
        {
            var cost = ClassMagic.EitrCost(this._state, spell);
            if (spell.ClassId != "warlock" || !this._state.Has("w_arc_tithe") || this._player == null) return cost;
            if (BloodSummons(_player) < 2) return cost;
            return cost * 0.85f;
        }

        /// <summary>
        /// Non-Warlock spells use the plain health-based offering. For Warlocks, any active
        /// BloodWard waives the cost when Bloodstone is learned. A Pact is halved when at least one
        /// friendly player or tame is in PactRange with a clear path.
        /// </summary>
        internal float WarlockOffering(Player player, ClassSpell spell)
        {
            if (spell.ClassId != "warlock") return ClassMagic.Offering(spell, player.GetHealth());
            var tune = new WarlockTuning(this._state);
            var waived = tune.BloodstoneWaives && player.GetSEMan().GetStatusEffects().Any(s => s is BloodWard);
            var halved = tune.PactHalves && spell.Kind == SpellKind.Pact && Character.GetAllCharacters().Any(c => c != null && c != player && !c.IsDead() && (c.IsPlayer() || c.IsTamed()) && !BaseAI.IsEnemy(player, c) && Vector3.Distance(player.GetCenterPoint(), c.GetCenterPoint()) <= tune.PactRange && ClearPath(player.GetCenterPoint(), c));
            return ClassMagic.Offering(this._state, spell, player.GetHealth(), waived, halved);
        }

        private MartialCombat _martial = new MartialCombat();
        private readonly HashSet<ZDOID> _serverDeaths = new HashSet<ZDOID>();
        private readonly HashSet<ZDOID> _receivedDeaths = new HashSet<ZDOID>();
        private RangerCombat _ranger = new RangerCombat();

        private float _classAccessWaitSince = -1f;
        private Progression _state = new Progression();
        private readonly MomentumCooldown _momentum = new MomentumCooldown();
        private readonly ConditionalWeakTable<Character, DeathMarker> _rewarded = new ConditionalWeakTable<Character, DeathMarker>();
        /// <summary>
        /// A one-character NUL string, which no real class id such as "warlock" equals.
        /// </summary>
        private string _progressHudClassId = "\0";
        private int _progressHudXp = -1;
        private readonly Vector3[] _progressHudCorners = new Vector3[4];
        private readonly SiegeNotices _siegeNotices = new SiegeNotices();
        private SpellCombat _spells = new SpellCombat();
        private string _spellSelected = "";
        private float _spellLastEitr = -1f;
        private string _castNotice = "";
        private string _spellUiStamp = "";
        private string _treeStamp = "";
        private VikingCombat _vikings = new VikingCombat();
        private readonly Dictionary<ZDOID, double> _weakened = new Dictionary<ZDOID, double>();
        /// <summary>
        /// Curse marks by target, filled by CurseEnemy and settled by TickWarlock.
        /// </summary>
        private readonly Dictionary<ZDOID, Cursed> _cursed = new Dictionary<ZDOID, Cursed>();

        private sealed partial class Vfx
        {
            private readonly EffectList _list;
            private readonly float _scale;
        }
    }
}
