/*
 * Declares the plugin's shared fields and implements the ability visual-effect layer that every
 * client draws. Ability code calls small helpers such as AbilityCastVfx or WhirlwindVfx. Each
 * helper reduces its event to a VfxKind with a position, a facing, an optional network id, an item
 * string and an amount, and passes these to BroadcastVfx. PlayVfx turns a kind back into prefab
 * effects and point lights, using cached Vfx objects that are rebuilt on each access until they
 * report Ready. Glow helpers either attach a light object to a transform so it follows it, or
 * leave it at a fixed world point. RegisterAbilityVfx has to succeed on the current ZRoutedRpc
 * before ReceiveAbilityVfx can get any routed message.
 */
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Managers;
using Jotunn.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Warrior.Core;

namespace Warrior.Mod
{
    [BepInPlugin(Id, "Oathbound", Release)]
    [BepInDependency(Jotunn.Main.ModGuid, BepInDependency.DependencyFlags.HardDependency)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
    public sealed partial class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Used as the BepInEx plugin GUID; the progression save key below begins with the same
        /// text.
        /// </summary>
        public const string Id = "local.warrior.rpg";
        /// <summary>
        /// Used as the plugin version in the BepInPlugin attribute. The Jotunn NetworkCompatibility
        /// attribute above requires every peer to have the mod, with major and minor parts of this
        /// string matching.
        /// </summary>
        public const string Release = "0.21.6";
        internal const string SaveKey = "local.warrior.rpg.progression";
        /// <summary>
        /// Routed RPC names are matched by string between peers, so changing one stops this build
        /// from talking to peers that still use the old name.
        /// </summary>
        private const string DeathRpc = "Warrior_Death_1";
        private const string RewardRpc = "Warrior_Reward_1";
        internal static Plugin Instance;
        private Harmony _harmony;
        private ZNet _network;
        private Player _player;
        private string _loadError;
        private bool _open;
        private float _blockInputUntil;
        private bool _confirmRespec;
        private bool _choosingClass;
        private int _pendingExperienceNotice;
        private float _experienceNoticeAt;
        private Oathstone _openStone;
        private ConfigEntry<float> _xpMultiplier;
        private RectTransform _progressHud;
        private RectTransform _progressHudParent;
        private RectTransform _progressHudHealth;
        private TMP_Text _progressHudClass;
        private TMP_Text _progressHudExperience;
        private Image _progressHudFill;
        private Hud _progressHudOwner;
        private float _progressHudRetryAt;
        private int _progressHudFailures;
        private const float ProgressHudWidth = 300f;
        private const float ProgressHudHeight = 34f;

        private SiegeOutpost _noticeOutpost;

        internal const string SiegeSave = "oathbound.siege.state";
        internal const string SiegeAnchor = "oathbound.siege.anchor";
        internal const string SiegeRun = "oathbound.siege.run";
        internal const string SiegeSlot = "oathbound.siege.slot";

        internal const float ObjectiveRadius = 90f;

        private ConfigEntry<bool> _siegesEnabled;
        private float _siegeScan;
        /// <summary>
        /// Backing fields for the lazily built effect properties further down. Each stays null
        /// until its property is first read, and is replaced on each read while it does not report
        /// Ready.
        /// </summary>
        private Plugin.Vfx _warcryShock;
        private Plugin.Vfx _warcryFlare;
        private Plugin.Vfx _standFastWard;
        private Plugin.Vfx _standFastPulse;
        private Plugin.Vfx _standFastAlly;

        private Plugin.Vfx _vanishRing;
        private Plugin.Vfx _vanishPuff;
        private Plugin.Vfx _focusRing;
        private Plugin.Vfx _focusBloom;
        /// <summary>
        /// Prefab names shared by more than one effect property, each of which passes its own first
        /// constructor argument.
        /// </summary>
        private const string ConjureEffect = "vfx_spawn_small";
        private const string SparkleEffect = "vfx_lootspawn";

        private Plugin.Vfx _whirlRing;
        private Plugin.Vfx _whirlArc;
        private Plugin.Vfx _sunderShock;
        private Plugin.Vfx _sunderDebris;
        /// <summary>
        /// Also shared: SparkEffect feeds both PierceImpact and AbilitySpark, and BurstEffect feeds
        /// DragonGale.
        /// </summary>
        private const string SparkEffect = "vfx_HitSparks";
        private const string BurstEffect = "vfx_ProjectileHit";

        private Plugin.Vfx _pierceLaunch;
        private Plugin.Vfx _pierceImpact;

        private Plugin.Vfx _hunterCall;
        private Plugin.Vfx _hunterMend;
        private Plugin.Vfx _dragonCallVfx;
        private Plugin.Vfx _dragonWarmVfx;

        private Plugin.Vfx _dragonBreathVfx;
        private Plugin.Vfx _dragonGaleVfx;
        private Plugin.Vfx _abilitySpark;

        /// <summary>
        /// The single routed RPC name that carries every ability visual kind, registered in
        /// RegisterAbilityVfx.
        /// </summary>
        private const string VfxRpc = "Oathbound_AbilityVfx_1";
        private const int VfxBudget = 40;
        private const float VfxWindow = 5f;
        private const float VfxReach = 80f;
        private const float VfxBeatTtl = 2f;
        /// <summary>
        /// Holds the ZRoutedRpc instance the handler was last registered on. It is compared by
        /// reference, so a new instance from a later session triggers registration again.
        /// </summary>
        private ZRoutedRpc _vfxRpcRegistered;

        private ConfigEntry<bool> _bloodMoonEnabled;
        private ConfigEntry<int> _bloodMoonInterval;
        private ConfigEntry<float> _bloodMoonSenses;
        private ConfigEntry<float> _bloodMoonStars;

        private int _sessionBloodMoonInterval;
        private float _bloodMoonRaidScan;
        private bool _bloodMoonActive;
        private EnvSetup _bloodMoonEnv;

        public const string BloodMoonEnvName = "Oathbound_BloodMoon";
        private float _crowdScan;
        private int _nearEnemies;
        private float _criticalNoticeAt;
        private bool _airStepInProgress;

        private const float ClassRowHeight = 72f;
        private const float ClassListHeight = 432f;

        private int _classFilter;
        private ScrollRect _classScroll;
        private RectTransform _classContent;
        private RectTransform _classDetails;
        private RectTransform _classAction;
        private TMP_Text _classCount;
        private TMP_Text _classEmpty;

        private bool _wasDodging;

        private const string DeathNoticeKey = "local.warrior.rpg.progression.death-notice";

        private const string DefenseStrikeRpc = "Oathbound_DefenseStrike_1";
        private const string DefenseClassKey = "oathbound.defense.class";
        private Vector3 _defensePosition;
        private Player _defensePositionPlayer;

        private TMP_Text _defenseStatus;

        private bool _defenseVisualReady;
        private bool _defenseVfxWarning;
        private float _defenseReadyVfxAt;
        private float _defenseHitVfxAt;
        private float _defenseBreakVfxAt;
        /// <summary>
        /// Static, so one material is shared by every Plugin instance rather than held per
        /// instance.
        /// </summary>
        private static Material _defenseLinkMaterial;

        internal const string DragonOwner = "oathbound.dragon.owner";
        internal const string DragonToken = "oathbound.dragon.token";
        private const string DragonSave = "oathbound.dragon.bond";
        private const string DragonEvent = "Oathbound_DragonEvent_1";
        private const string DragonCommand = "Oathbound_DragonCommand_1";
        private bool _dragonBroken;
        private bool _dragonWasActive;
        private long _dragonPetOwner;
        private float _dragonAt;
        private float _dragonMissingAt;
        private float _dragonCallAt;
        private float _dragonMarkUntil;
        private float _dragonQuarryUntil;
        private float _dragonChaseUntil;
        private float _dragonWardUntil;

        private ObjectDB _dragonRimeDatabase;
        internal const string HunterOwner = "oathbound.hunter.owner";
        internal const string HunterToken = "oathbound.hunter.token";
        private const string HunterSave = "oathbound.hunter.bond";
        private const string HunterEvent = "Oathbound_HunterEvent_1";
        private const string HunterCommand = "Oathbound_HunterCommand_1";
        private bool _hunterBroken;
        private bool _hunterWasActive;
        private long _hunterPetOwner;
        private float _hunterAt;
        private float _hunterMissingAt;
        private float _hunterCallAt;
        private float _hunterMarkUntil;
        private float _hunterQuarryUntil;
        private float _hunterChaseUntil;
        private float _hunterBiteUntil;
        private float _hunterWardUntil;
        private ConfigEntry<KeyboardShortcut> _hunterKey;
        internal const string SpellSelectorButton = "OathboundSpellSelector";
        internal const string CastButton = "OathboundCast";
        internal const string CompanionButton = "OathboundCompanion";
        private const string RowPrefix = "OathboundKey_";

        private Keybind[] _keybinds;

        private bool _mageSurged;
        private bool _mageDoubled;
        private int _mageCasts;
        private ObjectDB _mageDatabase;
        private bool _mageArcing;
        private Plugin.Vfx _spearFlare;
        private Plugin.Vfx _spearBurst;
        private ConfigEntry<ClassAccessMode> _classAccess;
        private ClassAccessMode _sessionClassAccess;
        private bool _sessionSiegesEnabled;
        private bool _clientConfigSynced;
        private Button _classMenuButton;
        private InventoryGui _classButtonOwner;
        private float _classButtonRetryAt;
        private int _classButtonFailures;
        private const float GatherSkill = 0.25f;
        internal const float ClassAccessGraceSeconds = 30f;
        private const float StoneTickSeconds = 2f;
        private bool _classAccessStalled;
        private bool _classAccessNoticeShown;
        private bool _menuAccessNoticeShown;
        private float _stoneTickAt;
        private float _stoneFallbackAt;
        private int _stoneAuthorityFailures;
        private int _stoneFallbackFailures;
        private bool _stoneAuthorityReported;
        private bool _networkedStoneSeen;
        private Oathstone _localFallback;

        private const string ConjuredSpearName = "OathboundConjuredSpear";
        private const float HandGlowSeconds = 1.2f;
        private const float HandGlowRange = 6f;
        private const float HandGlowIntensity = 1f;
        private const float FlightGlowRange = 8f;
        private const float FlightGlowIntensity = 1.1f;
        /// <summary>
        /// Spear impact light values. The SpearStrike case in PlayVfx passes them to GlowAt and
        /// leaves the fade at its default.
        /// </summary>
        private const float ImpactGlowSeconds = 0.45f;
        private const float ImpactGlowRange = 9f;
        private const float ImpactGlowIntensity = 2.2f;
        private GameObject _conjuredSpear;
        private float _conjuredUntil;

        private ConfigEntry<KeyboardShortcut> _spellSelectKey;
        private ConfigEntry<KeyboardShortcut> _spellCastKey;
        private float _spellCastingUntil;
        private int _spellCastToken;
        private float _castNoticeAt;
        private GameObject _spellUi;
        private bool _spellSelecting;
        private TMP_Text _spellHint;
        private Image _hunterHealth;
        private Image _dragonHealth;
        private Image _dragonHeight;

        private GameObject _treeRoot;
        private RectTransform _treePanel;
        private Image _panelSkin;
        private Image _cardSkin;
        private Image _barSkin;
        private Button _buttonSkin;
        private TMP_Text _headingSkin;
        private TMP_Text _bodySkin;
        private TMP_Text _detailSkin;
        private TreeNavigation _navigation;
        private RectTransform _tooltip;
        private string _hoverTalent;
        private Vector2 _hoverPoint;
        private bool _vikingWasGrounded;
        private bool _migrationNoticePending;

        private bool _abilityNoticePending;
        private ObjectDB _vikingDatabase;
        private double _respiteUntil;
        private double _respiteNext;
        private double _weightlessUntil;
        private float _lastAttackCost;
        private bool _lastVictimStaggered;
        internal const string SummonOwner = "oathbound.summoner";
        internal const string SummonPower = "oathbound.summonpower";

        private const string SummonGuardianHealth = "oathbound.summonhealth.guardian";
        private const string SummonArcherHealth = "oathbound.summonhealth.archer";
        private const string SummonGuard = "oathbound.summonguard";
        private const string SummonRegen = "oathbound.summonregen";
        private const string BloodTargetRpc = "Oathbound_BloodTarget_2";
        private const string CurseExpiry = "oathbound.witherexpires";
        private const string CursePower = "oathbound.witherpower";
        private float _bloodWorldAt;
        private long _lastSummonBirth;
        private const string SummonBorn = "oathbound.summonborn";
        private const string SummonCommandRpc = "Oathbound_SummonCommand_1";
        private ObjectDB _bloodDatabase;
        private ZDOID _bloodAimed;

        /// <summary>
        /// Returns null when no ZNetScene exists yet or the name is unknown to it. Callers check
        /// for null and skip that effect.
        /// </summary>
        private static GameObject EffectPrefab(string name)
        {
            if (ZNetScene.instance == null)
            {
                return null;
            }

            return ZNetScene.instance.GetPrefab(name);
        }

        /// <summary>
        /// Builds an effect list from prefab names. A name that does not resolve is dropped rather
        /// than stored as a null entry, so the list can be shorter than names, or empty if the
        /// scene is not loaded. Only whether scale differs from 1 is recorded in each entry, not
        /// the value itself: 1f gives false, 0.6f gives true.
        /// </summary>
        private static EffectList EffectListOf(float scale, params string[] names)
        {
            var entries = new List<EffectList.EffectData>();
            foreach (string name in names)
            {
                GameObject prefab = EffectPrefab(name);
                if (prefab != null)
                {
                    entries.Add(new EffectList.EffectData { m_prefab = prefab, m_scale = scale != 1f });
                }
            }

            return new EffectList { m_effectPrefabs = entries.ToArray() };
        }

        /// <summary>
        /// False for a null list, an empty list, or any entry without a prefab. For example, a list
        /// built before the scene exists has zero entries and is reported unresolved.
        /// </summary>
        private static bool Resolved(EffectList effects)
        {
            return effects is { m_effectPrefabs.Length: > 0 }
                && effects.m_effectPrefabs.All(e => e.m_prefab != null);
        }

        /// <summary>
        /// A null Vfx counts as not ready, so callers need no separate null check.
        /// </summary>
        private static bool Ready(Vfx vfx)
        {
            return vfx is { Ready: true };
        }

        /// <summary>
        /// worldPositionStays is false, so the clone keeps the prefab's local transform relative to
        /// parent. The finally block puts back the earlier flag value rather than clearing it, so
        /// an exception from Instantiate or a nested call still leaves the flag as it was found.
        /// </summary>
        private static GameObject LocalClone(GameObject prefab, Transform parent)
        {
            // The copy is made with network initialisation switched off.
            bool was = ZNetView.m_forceDisableInit;
            ZNetView.m_forceDisableInit = true;
            try
            {
                return Instantiate(prefab, parent, false);
            }
            finally
            {
                ZNetView.m_forceDisableInit = was;
            }
        }

        /// <summary>
        /// A null instance is ignored. While a ZNetScene exists, the object is removed through it.
        /// Otherwise, for example once the scene is gone, it falls back to Unity's Destroy.
        /// </summary>
        private static void DiscardSpawned(GameObject instance)
        {
            if (instance == null)
            {
                return;
            }

            if (ZNetScene.instance != null)
            {
                ZNetScene.instance.Destroy(instance);
                return;
            }

            Destroy(instance);
        }

        /// <summary>
        /// The light lives on a new child created with worldPositionStays false. It therefore sits
        /// at the parent's origin and moves with it. Timing and fading are left to
        /// AbilityGlow.Configure.
        /// </summary>
        private static void GlowOn(Transform parent, float seconds, float range, float intensity, Color color, float fade = -1f)
        {
            var child = new GameObject("OathboundAbilityGlow");
            child.transform.SetParent(parent, false);
            child.AddComponent<AbilityGlow>().Configure(seconds, range, intensity, color, fade);
        }

        // No parent: the glow stays where it was lit.
        private static void GlowAt(Vector3 position, float seconds, float range, float intensity, Color color, float fade = -1f)
        {
            // The object initializer sets the world position directly on the new object's
            // transform.
            var child = new GameObject("OathboundAbilityGlow") { transform = { position = position } };
            child.AddComponent<AbilityGlow>().Configure(seconds, range, intensity, color, fade);
        }

        /// <summary>
        /// With a known caster the glow follows them, for example while a buff lasts. Without one,
        /// such as when the owner id could not be found on this client, the glow stays fixed where
        /// the effect was drawn.
        /// </summary>
        private static void HoldGlow(Player caster, Vector3 position, float seconds, float range, float intensity, Color color, float fade)
        {
            if (caster != null)
            {
                GlowOn(caster.transform, seconds, range, intensity, color, fade);
            }
            else
            {
                GlowAt(position, seconds, range, intensity, color, fade);
            }
        }

        /// <summary>
        /// Resolves a network id to a Player on this client. It returns null for ZDOID.None, before
        /// ZNetScene exists, when no instance with that id is loaded, or when the instance is not a
        /// Player.
        /// </summary>
        private static Player VfxPlayer(ZDOID id)
        {
            if (id.IsNone() || ZNetScene.instance == null)
            {
                return null;
            }

            return ZNetScene.instance.FindInstance(id)?.GetComponent<Player>();
        }

        /// <summary>
        /// Each effect property follows the same pattern. It returns the cached Vfx once it reports
        /// Ready; otherwise it builds a new one from the prefab names and stores it. An effect
        /// created before its prefabs can be found is therefore retried on the next access instead
        /// of staying empty.
        /// </summary>
        private Vfx WarcryShock
        {
            get
            {
                return _warcryShock is { Ready: true } ? _warcryShock : _warcryShock = new Vfx(0.45f, "fx_eikthyr_stomp");
            }
        }

        private Vfx WarcryFlare
        {
            get
            {
                return _warcryFlare is { Ready: true } ? _warcryFlare : _warcryFlare = new Vfx(1f, "fx_Adrenaline1");
            }
        }

        private Vfx StandFastWard
        {
            get
            {
                return _standFastWard is { Ready: true } ? _standFastWard : _standFastWard = new Vfx(0.8f, "fx_shield_start");
            }
        }

        private Vfx StandFastPulse
        {
            get
            {
                // StandFastPulse and StandFastAlly use the same prefab with different first
                // arguments, so each keeps its own cached instance.
                return _standFastPulse is { Ready: true } ? _standFastPulse : _standFastPulse = new Vfx(1f, "vfx_perfectblock");
            }
        }

        private Vfx StandFastAlly
        {
            get
            {
                return _standFastAlly is { Ready: true } ? _standFastAlly : _standFastAlly = new Vfx(0.6f, "vfx_perfectblock");
            }
        }

        private Vfx VanishRing
        {
            get
            {
                return _vanishRing is { Ready: true } ? _vanishRing : _vanishRing = new Vfx(0.9f, "fx_perfectdodge");
            }
        }

        private Vfx VanishPuff
        {
            get
            {
                return _vanishPuff is { Ready: true } ? _vanishPuff : _vanishPuff = new Vfx(0.8f, ConjureEffect);
            }
        }

        private Vfx FocusRing
        {
            get
            {
                return _focusRing is { Ready: true } ? _focusRing : _focusRing = new Vfx(0.9f, "fx_perfectdodge");
            }
        }

        private Vfx FocusBloom
        {
            get
            {
                return _focusBloom is { Ready: true } ? _focusBloom : _focusBloom = new Vfx(0.6f, SparkleEffect);
            }
        }

        private Vfx WhirlRing
        {
            get
            {
                return _whirlRing is { Ready: true } ? _whirlRing : _whirlRing = new Vfx(0.6f, "fx_Abomination_attack1");
            }
        }

        private Vfx WhirlArc
        {
            get
            {
                return _whirlArc is { Ready: true } ? _whirlArc : _whirlArc = new Vfx(2f, "fx_morgen_swipe");
            }
        }

        private Vfx SunderShock
        {
            get
            {
                return _sunderShock is { Ready: true } ? _sunderShock : _sunderShock = new Vfx(0.75f, "fx_eikthyr_stomp");
            }
        }

        private Vfx SunderDebris
        {
            get
            {
                return _sunderDebris is { Ready: true } ? _sunderDebris : _sunderDebris = new Vfx(1.1f, "fx_Abomination_attack1");
            }
        }

        private Vfx PierceLaunch
        {
            get
            {
                return _pierceLaunch is { Ready: true } ? _pierceLaunch : _pierceLaunch = new Vfx(0.6f, ConjureEffect);
            }
        }

        private Vfx PierceImpact
        {
            get
            {
                // The only property given two prefab names. The integer literal 1 converts to the
                // float parameter.
                return _pierceImpact is { Ready: true } ? _pierceImpact : _pierceImpact = new Vfx(1, "vfx_arrowhit", SparkEffect);
            }
        }

        private Vfx HunterCall
        {
            get
            {
                return _hunterCall is { Ready: true } ? _hunterCall : _hunterCall = new Vfx(0.7f, "fx_summon_spirit_spawn");
            }
        }

        private Vfx HunterMend
        {
            get
            {
                return _hunterMend is { Ready: true } ? _hunterMend : _hunterMend = new Vfx(0.6f, SparkleEffect);
            }
        }

        private Vfx DragonCall
        {
            get
            {
                return _dragonCallVfx is { Ready: true } ? _dragonCallVfx : _dragonCallVfx = new Vfx(1.1f, "fx_summon_spirit_spawn");
            }
        }

        private Vfx DragonWarm
        {
            get
            {
                return _dragonWarmVfx is { Ready: true } ? _dragonWarmVfx : _dragonWarmVfx = new Vfx(0.8f, SparkleEffect);
            }
        }

        private Vfx DragonBreathArt
        {
            get
            {
                return _dragonBreathVfx is { Ready: true } ? _dragonBreathVfx : _dragonBreathVfx = new Vfx(1f, "vfx_FrostHit");
            }
        }

        private Vfx DragonGale
        {
            get
            {
                return _dragonGaleVfx is { Ready: true } ? _dragonGaleVfx : _dragonGaleVfx = new Vfx(0.9f, BurstEffect);
            }
        }

        private Vfx AbilitySpark
        {
            get
            {
                return _abilitySpark is { Ready: true } ? _abilitySpark : _abilitySpark = new Vfx(0.6f, SparkEffect);
            }
        }

        /// <summary>
        /// Maps the four spell kinds that have cast visuals to VfxKind values. Any other kind
        /// broadcasts nothing. Warcry is placed at the feet, the rest at the body centre. Only
        /// Guard and Focus send an amount.
        /// </summary>
        private void AbilityCastVfx(Player player, ClassSpell spell)
        {
            Vector3 center = player.GetCenterPoint();
            Vector3 feet = player.transform.position;
            Vector3 forward = player.transform.forward;

            switch (spell.Kind)
            {
                case SpellKind.Warcry:
                    // default is ZDOID.None, so the receiving side gets no projectile target for
                    // this kind.
                    BroadcastVfx(VfxKind.Warcry, feet, forward, default, "", 0);
                    break;
                case SpellKind.Guard:
                    // The spell's duration travels as the amount. PlayVfx uses it as the StandFast
                    // glow length: a 12 second Guard glows for 12 seconds, while 0 falls back to
                    // 8.
                    BroadcastVfx(VfxKind.StandFast, center, forward, default, "", ClassMagic.Duration(_state, spell));
                    break;
                case SpellKind.Vanish:
                    BroadcastVfx(VfxKind.Vanish, center, forward, default, "", 0);
                    break;
                case SpellKind.Focus:
                    BroadcastVfx(VfxKind.Focus, center, forward, default, "", ClassMagic.Duration(_state, spell));
                    break;
            }
        }

        private void StandFastAllyVfx(Player ally)
        {
            BroadcastVfx(VfxKind.StandFastAlly, ally.GetCenterPoint(), ally.transform.forward, default, "", 0);
        }

        private void WhirlwindVfx(Player player)
        {
            BroadcastVfx(VfxKind.Whirl, player.GetCenterPoint(), player.transform.forward, default, "", 0);
        }

        private void SunderVfx(Player player)
        {
            BroadcastVfx(VfxKind.Sunder, player.transform.position, player.transform.forward, default, "", 0);
        }

        private void SunderStrikeVfx(Character enemy)
        {
            BroadcastVfx(VfxKind.SunderStrike, enemy.GetCenterPoint(), enemy.transform.forward, default, "", 0);
        }

        /// <summary>
        /// Sends the WarcryStrike kind at the enemy's centre. PlayVfx draws a single spark with no
        /// rotation for it.
        /// </summary>
        private void StrikeSpark(Player player, Character enemy)
        {
            BroadcastVfx(VfxKind.WarcryStrike, enemy.GetCenterPoint(), enemy.transform.forward, default, "", 0);
        }

        private void PierceLaunchVfx(Player player, Vector3 origin, Vector3 direction)
        {
            BroadcastVfx(VfxKind.PierceLaunch, origin, direction, default, "", 0);
        }

        /// <summary>
        /// The sparkle and glow are added to the local projectile at once. The broadcast carries
        /// the projectile's network id so that receivers can attach their own glow through
        /// AttachProjectileGlow. The fade argument is half the glow time, for example 4 seconds
        /// gives 2.
        /// </summary>
        private void PierceArrowVfx(GameObject instance, float seconds)
        {
            Sparkle(instance.transform, 0.5f);
            GlowOn(instance.transform, seconds, 6f, 0.7f, RangerGlow, seconds * 0.5f);
            BroadcastVfx(VfxKind.PierceFlight, instance.transform.position, instance.transform.forward, NetworkId(instance), "", 0);
        }

        private void PierceImpactVfx(Player player, Vector3 point, Vector3 travel)
        {
            BroadcastVfx(VfxKind.PierceStrike, point, travel, default, "", 0);
        }

        private void HunterArrivalVfx(Player player, Vector3 point)
        {
            BroadcastVfx(VfxKind.HunterCall, point, player.transform.forward, default, "", 0);
        }

        private void HunterMendVfx(Player player, Character wolf)
        {
            BroadcastVfx(VfxKind.HunterMend, wolf.GetCenterPoint(), wolf.transform.forward, default, "", 0);
        }

        private void DragonArrivalVfx(Player player, Vector3 point)
        {
            BroadcastVfx(VfxKind.DragonCall, point, player.transform.forward, default, "", 0);
        }

        private void DragonWarmVfx(Player player, Character whelp)
        {
            BroadcastVfx(VfxKind.DragonWarm, whelp.GetCenterPoint(), whelp.transform.forward, default, "", 0);
        }

        private void DragonBreathVfx(Player player, Vector3 origin, Vector3 facing)
        {
            BroadcastVfx(VfxKind.DragonBreath, origin, facing, default, "", 0);
        }

        private void DragonGaleVfx(Player player, Vector3 origin)
        {
            BroadcastVfx(VfxKind.DragonGale, origin, player.transform.forward, default, "", 0);
        }

        /// <summary>
        /// Gives ZDOID.None when the object has no ZNetView or the view has no ZDO, as happens with
        /// clones made through LocalClone. Receivers then have no id to find the projectile by.
        /// </summary>
        private static ZDOID NetworkId(GameObject instance)
        {
            return instance.GetComponent<ZNetView>()?.GetZDO()?.m_uid ?? ZDOID.None;
        }

        /// <summary>
        /// Draws one broadcast visual on this client. The owner id is resolved to a Player only
        /// when that player is loaded here, so effectOwner may be null. Kinds not listed draw
        /// nothing.
        /// </summary>
        private void PlayVfx(VfxKind kind, Vector3 position, Vector3 forward, ZDOID owner, ZDOID target, string item, float amount)
        {
            // Quaternion.LookRotation needs a non-zero direction, so a zero forward falls back to
            // the identity rotation.
            Quaternion heading = forward.sqrMagnitude > 0f ? Quaternion.LookRotation(forward) : Quaternion.identity;
            // Passed to every Vfx.Play call, and used by HoldGlow to decide whether the glow
            // follows the owner or stays put.
            Player effectOwner = VfxPlayer(owner);

            switch (kind)
            {
                case VfxKind.DefenseReady:
                case VfxKind.DefenseHit:
                case VfxKind.DefenseBreak:
                    // Defense kinds are handed on with the raw forward and both ids, not with the
                    // computed heading.
                    PlayDefenseVfx(kind, position, forward, owner, target, item);
                    break;
                case VfxKind.Warcry:
                    WarcryShock.Play(position, heading, effectOwner);
                    WarcryFlare.Play(position + Vector3.up * 0.2f, heading, effectOwner);
                    GlowAt(position + Vector3.up, 0.6f, 12f, 2.2f, HuscarlGlow, 0.5f);
                    break;
                case VfxKind.WarcryStrike:
                    AbilitySpark.Play(position, Quaternion.identity, effectOwner);
                    break;
                case VfxKind.StandFast:
                    StandFastWard.Play(position, heading, effectOwner);
                    StandFastPulse.Play(position, heading, effectOwner);
                    // amount is the cast's duration from AbilityCastVfx. Any value of zero or
                    // less, as from a sender with no duration, gives an 8 second glow.
                    HoldGlow(effectOwner, position, amount > 0f ? amount : 8f, 6f, 0.8f, ShieldGlow, 1.5f);
                    break;
                case VfxKind.StandFastAlly:
                    StandFastAlly.Play(position, heading, effectOwner);
                    break;
                case VfxKind.Vanish:
                    VanishRing.Play(position + Vector3.up * 0.05f, heading, effectOwner);
                    VanishPuff.Play(position, heading, effectOwner);
                    HoldGlow(effectOwner, position, 0.5f, 7f, 1.2f, RogueGlow, 0.4f);
                    break;
                case VfxKind.Focus:
                    FocusRing.Play(position + Vector3.up * 0.05f, heading, effectOwner);
                    FocusBloom.Play(position + Vector3.up * 0.3f, heading, effectOwner);
                    HoldGlow(effectOwner, position, amount > 0f ? amount : 8f, 5f, 0.7f, MonkGlow, 1.5f);
                    break;
                case VfxKind.Whirl:
                    WhirlRing.Play(position, heading, effectOwner);
                    WhirlArc.Play(position, heading, effectOwner);
                    GlowAt(position, 0.5f, 8f, 1.8f, BerserkerGlow, 0.4f);
                    break;
                case VfxKind.Sunder:
                    SunderShock.Play(position, heading, effectOwner);
                    SunderDebris.Play(position + Vector3.up * 0.15f, heading, effectOwner);
                    GlowAt(position + Vector3.up * 0.4f, 0.7f, 14f, 2f, BreakerGlow, 0.55f);
                    break;
                case VfxKind.SunderStrike:
                    AbilitySpark.Play(position, Quaternion.identity, effectOwner);
                    break;
                case VfxKind.WhirlStrike:
                case VfxKind.PierceStrike:
                    // WhirlStrike and PierceStrike share the spark. Only PierceStrike adds the
                    // impact effect before it.
                    if (kind == VfxKind.PierceStrike)
                    {
                        PierceImpact.Play(position, heading, effectOwner);
                    }
                    AbilitySpark.Play(position, Quaternion.identity, effectOwner);
                    break;
                case VfxKind.PierceLaunch:
                    PierceLaunch.Play(position, heading, effectOwner);
                    break;
                case VfxKind.PierceFlight:
                    // Unlike the other kinds, this one works from the target id, not the position.
                    // The flag tells AttachProjectileGlow which projectile style to use: true here
                    // for the pierce arrow, false for the spear below.
                    AttachProjectileGlow(target, true);
                    break;
                case VfxKind.SpearConjure:
                    SpearFlare.Play(position, heading, effectOwner);
                    break;
                case VfxKind.SpearFlight:
                    AttachProjectileGlow(target, false);
                    break;
                case VfxKind.HandSpear:
                    // The hand spear is keyed by the owner id, with the item string naming what to
                    // attach. HandSpearGone removes it through the same owner id.
                    AttachHandSpear(owner, item);
                    break;
                case VfxKind.HandSpearGone:
                    RemoveHandSpear(owner);
                    break;

                case VfxKind.SpearStrike:
                    SpearBurst.Play(position, heading, effectOwner);
                    // Uses the spear impact constants, which makes this the only glow in the
                    // switch that relies on GlowAt's default fade.
                    GlowAt(position, ImpactGlowSeconds, ImpactGlowRange, ImpactGlowIntensity, SpearGlowColor);
                    break;

                case VfxKind.DragonCall:
                    DragonCall.Play(position, heading, effectOwner);
                    GlowAt(position + Vector3.up, 1.4f, 9f, 2f, DragonGlow, 1f);
                    break;
                case VfxKind.DragonWarm:
                    DragonWarm.Play(position, Quaternion.identity, effectOwner);
                    GlowAt(position + Vector3.up * 0.5f, 2f, 6f, 1.4f, DragonGlow, 1.4f);
                    break;
                case VfxKind.DragonBreath:
                    // forward is not normalised here, so these offsets grow with its length. A
                    // unit facing puts the effect 1.5 and the light 2 units ahead of the origin.
                    DragonBreathArt.Play(position + forward * 1.5f, heading, effectOwner);
                    GlowAt(position + forward * 2f, 0.8f, 8f, 2.2f, DragonGlow, 0.6f);
                    break;
                case VfxKind.DragonGale:
                    DragonGale.Play(position, heading, effectOwner);
                    GlowAt(position, 0.6f, 7f, 1.6f, DragonGlow, 0.4f);
                    break;

                case VfxKind.HunterCall:
                    HunterCall.Play(position, heading, effectOwner);
                    GlowAt(position + Vector3.up * 0.5f, 1.2f, 7f, 1.6f, HunterGlow, 0.9f);
                    break;
                case VfxKind.HunterMend:
                    HunterMend.Play(position, Quaternion.identity, effectOwner);
                    GlowAt(position + Vector3.up * 0.5f, 2f, 5f, 1.2f, HunterGlow, 1.4f);
                    break;
            }
        }

        /// <summary>
        /// Registration runs once per routed RPC, so a new session's is registered again. It returns
        /// early while ZRoutedRpc does not exist yet, and the instance is only kept after it
        /// succeeds, so calling it again later completes registration.
        /// </summary>
        private void RegisterAbilityVfx()
        {
            // Returns both when this exact ZRoutedRpc already has the handler and when none exists
            // yet. Only a new, live instance goes on to register.
            if (_vfxRpcRegistered == ZRoutedRpc.instance || ZRoutedRpc.instance == null)
            {
                return;
            }

            // Every visual kind arrives through this one handler as a ZPackage. The sender and
            // ReceiveAbilityVfx must agree on the field order inside it.
            ZRoutedRpc.instance.Register<ZPackage>(VfxRpc, ReceiveAbilityVfx);
            // Recorded only after Register returns. If Register throws, the field stays unchanged
            // and a later call tries again.
            _vfxRpcRegistered = ZRoutedRpc.instance;
            Logger.LogInfo("Oathbound ability visuals: one routed RPC, drawn by every client that is told about it.");
        }
    }
}
