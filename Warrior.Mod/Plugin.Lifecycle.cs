/*
 * Runs the mod's per-frame lifecycle for the local player. Update drives every subsystem tick,
 * rebinds per-player state when the local Player instance changes, publishes class flags to the
 * player's ZDO and closes the talent tree when its conditions fail. Progression is decoded from
 * the player's custom data in EnsurePlayer and written back by Persist, which refuses to write
 * after a decode failure. RewardDeath filters and de-duplicates kills, and ApplyReward turns an
 * experience amount into level-ups, batched notices and class kill effects. LateUpdate places a
 * progress bar built from native HUD and skill-bar assets, and TickSieges attaches siege
 * components to nearby pieces and raiders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Managers;
using Jotunn.Utils;
using Warrior.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Warrior.Mod
{
    public sealed partial class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Checks by reflection that every game method and private field used here exists with the
        /// expected shape, throwing at the first mismatch so the failure names the member. Each
        /// method check compares both the parameter list and the return type.
        /// </summary>
        static void VerifyHooks()
        {
            // Type.EmptyTypes selects the parameterless overload specifically, not just any method
            // with this name.
            Require(typeof(Character), nameof(Character.OnDeath), Type.EmptyTypes, typeof(void));
            Require(typeof(Character), nameof(Character.ApplyDamage),
                new[] {typeof(HitData), typeof(bool), typeof(bool), typeof(HitData.DamageModifier)}, typeof(void));
            Require(typeof(Player), nameof(Player.RPC_UseEitr), new[] {typeof(long), typeof(float)}, typeof(void));
            Require(typeof(Player), nameof(Player.RPC_UseStamina), new[] {typeof(long), typeof(float)}, typeof(void));
            Require(typeof(Player), nameof(Player.Save), new[] {typeof(ZPackage)}, typeof(void));
            Require(typeof(Player), nameof(Player.Load), new[] {typeof(ZPackage)}, typeof(void));
            Require(typeof(Player), nameof(Player.OnSkillLevelup), new[] {typeof(Skills.SkillType), typeof(float)}, typeof(void));
            Require(typeof(Player), nameof(Player.OnDeath), Type.EmptyTypes, typeof(void));
            Require(typeof(Player), nameof(Player.OnRespawn), Type.EmptyTypes, typeof(void));
            Require(typeof(Attack), nameof(Attack.GetAttackStamina), Type.EmptyTypes, typeof(float));
            // MakeByRefType matches a ref or out float parameter; a plain typeof(float) would not
            // resolve against that signature.
            Require(typeof(SEMan), nameof(SEMan.ModifyBlockStaminaUsage),
                new[] {typeof(float), typeof(float).MakeByRefType(), typeof(bool)}, typeof(void));
            Require(typeof(Player), nameof(Player.TakeInput), Type.EmptyTypes, typeof(bool));
            Require(typeof(PlayerController), nameof(PlayerController.TakeInput), new[] {typeof(bool)}, typeof(bool));
            Require(typeof(GameCamera), nameof(GameCamera.UpdateMouseCapture), Type.EmptyTypes, typeof(void));
            Require(typeof(Player), nameof(Player.UpdateFood), new[] {typeof(float), typeof(bool)}, typeof(void));
            Require(typeof(Player), nameof(Player.GetTotalFoodValue),
                new[] {typeof(float).MakeByRefType(), typeof(float).MakeByRefType(), typeof(float).MakeByRefType()}, typeof(void));
            Require(typeof(Projectile), nameof(Projectile.IsValidTarget), new[] {typeof(IDestructible)}, typeof(bool));
            Require(typeof(TreeBase), nameof(TreeBase.Damage), new[] {typeof(HitData)}, typeof(void));
            Require(typeof(TreeLog), nameof(TreeLog.Damage), new[] {typeof(HitData)}, typeof(void));
            Require(typeof(MineRock), nameof(MineRock.Damage), new[] {typeof(HitData)}, typeof(void));
            Require(typeof(MineRock5), nameof(MineRock5.Damage), new[] {typeof(HitData)}, typeof(void));
            Require(typeof(SEMan), nameof(SEMan.ModifyEitrRegen), new[] {typeof(float).MakeByRefType()}, typeof(void));
            Require(typeof(SEMan), nameof(SEMan.ModifyFallDamage),
                new[] {typeof(float), typeof(float).MakeByRefType()}, typeof(void));
            Require(typeof(SEMan), nameof(SEMan.ModifyFallDamage),
                new[] {typeof(float), typeof(float).MakeByRefType()}, typeof(void));
            Require(typeof(Humanoid), nameof(Humanoid.OnAttackTrigger), Type.EmptyTypes, typeof(void));
            Require(typeof(BaseAI), nameof(BaseAI.CanSeeTarget),
                new[] {typeof(Transform), typeof(Vector3), typeof(float), typeof(float), typeof(bool), typeof(bool), typeof(Character)}, typeof(bool));
            Require(typeof(Character), nameof(Character.AddStaggerDamage),
                new[] {typeof(float), typeof(Vector3), typeof(HitData)}, typeof(bool));
            Require(typeof(BaseAI), nameof(BaseAI.SetAlerted), new[] {typeof(bool)}, typeof(void));
            Require(typeof(Character), nameof(Character.GetNoiseRange), Type.EmptyTypes, typeof(float));
            Require(typeof(SpawnSystem), nameof(SpawnSystem.GetLevelUpChance),
                new[] {typeof(Vector3), typeof(float)}, typeof(float));
            Require(typeof(EnvMan), nameof(EnvMan.GetCurrentEnvironment), Type.EmptyTypes,
                typeof(EnvSetup));
            Require(typeof(Character), nameof(Character.GetEquipmentMovementModifier), Type.EmptyTypes, typeof(float));
            Require(typeof(ZNet), nameof(ZNet.Awake), Type.EmptyTypes, typeof(void));
            Require(typeof(ZNet), nameof(ZNet.OnNewConnection), new[] {typeof(ZNetPeer)}, typeof(void));
            Require(typeof(Location), nameof(Location.Awake), Type.EmptyTypes, typeof(void));
            Require(typeof(ZoneSystem), nameof(ZoneSystem.SpawnLocation),
                new[] {typeof(ZoneSystem.ZoneLocation), typeof(int), typeof(Vector3), typeof(Quaternion),
                    typeof(ZoneSystem.SpawnMode), typeof(List<GameObject>), typeof(bool)}, typeof(GameObject));
            // Pairs of declaring type and non-public field name; AccessTools.Field also finds
            // private fields, which plain public reflection would not.
            foreach (var field in new[] {
                (typeof(Character), "m_lastHit"), (typeof(Attack), "m_character"),
                (typeof(Attack), "m_weapon"), (typeof(SEMan), "m_character"),
                (typeof(Humanoid), "m_currentAttackIsSecondary"),
                (typeof(Character), "m_staggerDamageFactor"),
                (typeof(MonsterAI), "m_targetCreature"), (typeof(MonsterAI), "m_targetStatic")
            })
            {
                if (AccessTools.Field(field.Item1, field.Item2) == null)
                    throw new MissingFieldException(field.Item1.Name, field.Item2);
            }
        }

        /// <summary>
        /// AccessTools.Method resolves by exact argument types, so a renamed method, changed
        /// parameters or a different return type all end in MissingMethodException carrying the
        /// type's short name.
        /// </summary>
        static void Require(Type type, string name, Type[] args, Type result)
        {
            var method = AccessTools.Method(type, name, args);
            if (method == null || method.ReturnType != result)
                throw new MissingMethodException(type.Name, name);
        }

        void Update()
        {
            TickKeybinds();

            // The spear expiry uses unscaled time, so pausing or a changed time scale does not
            // lengthen the conjured duration.
            if (_conjuredSpear != null && Time.unscaledTime >= _conjuredUntil) ReleaseConjuredSpear();
            TickAbilityVfx();
            TickNetwork();
            TickOathstone();
            DragonWhelpPrefab.Tick();
            TickBloodWorld();
            TickBloodMoon();
            RegisterVikingWard();
            TickSieges();
            TickSiegeNotices();

            TickClassAccessButton();

            // With no local player (menus, loading), UI and pending notices are reset and _player
            // is cleared, so the next player to appear is rebound through EnsurePlayer.
            var player = Player.m_localPlayer;
            if (player == null)
            {
                _open = false;
                _player = null;
                HideTree();
                CancelSpell();
                _pendingExperienceNotice = 0;
                return;
            }
            EnsurePlayer(player);
            // Written every frame; an empty class id is stored whenever progression is not
            // allowed, so the ZDO never keeps a stale class.
            player.GetComponent<ZNetView>()?.GetZDO()?.Set("oathbound.activeclass", CanProgress ? _state.ClassId : "");
            // True only for a warlock that has learned either the w_guardian or the w_archer
            // talent.
            player.GetComponent<ZNetView>()?.GetZDO()?.Set("oathbound.summonlearned", CanProgress
                && _state.ClassId == "warlock" && (_state.Has("w_guardian") || _state.Has("w_archer")));
            EnforceClassEquipment(player);
            TickClassResources(player);
            TickCombat(player);
            TickBreaker(player);
            TickSpells(player);
            TickHunter(player);
            TickDragon(player);
            TickMage(player);
            TickWarlock(player);
            ShowDeathNotice(player);
            // ApplyReward adds granted EXP to the pending total and sets the deadline 0.75 s after
            // the first kill of a batch. Kills at t=10.0, 10.3 and 10.6 therefore produce one
            // notice at t=10.75 with their sum. If the player is dead or in a cutscene the notice
            // is dropped, but the total is still cleared.
            if (_pendingExperienceNotice > 0 && Time.unscaledTime >= _experienceNoticeAt)
            {
                if (!player.IsDead() && !player.InCutscene())
                    Notify($"+{_pendingExperienceNotice} {_state.ClassName} EXP");
                _pendingExperienceNotice = 0;
            }

            // The tree closes when the player can no longer use it, walks out of access range,
            // presses Escape or the gamepad B button, or another game UI opens.
            if (_open && (player.IsDead() || player.InCutscene() || player.IsTeleporting() ||
                          !ClassAccessInRange(player) ||
                          Input.GetKeyDown(KeyCode.Escape) || ZInput.GetButtonDown("JoyButtonB") || OtherUi()))
                CloseTree();
            // Called every frame, even right after CloseTree, so the tree's display always follows
            // _open.
            UpdateTree();
        }

        static bool OtherUi() =>
            Console.IsVisible() || InventoryGui.IsVisible() || TextInput.IsVisible() || StoreGui.IsVisible() ||
            Minimap.IsOpen() || Menu.IsVisible() || (Chat.instance && Chat.instance.HasFocus());

        /// <summary>
        /// Returns false without changing any state if a gate fails. On success it resets the
        /// respec confirmation and class-choice mode, so a half-finished action from an earlier
        /// visit does not carry over.
        /// </summary>
        internal bool OpenTree(Player player, Oathstone stone)
        {
            if (!enabled || !OathstoneAccess || player != Player.m_localPlayer || !NetworkReady || player.IsDead() || player.InCutscene() ||
                player.IsTeleporting() || OtherUi() || !stone.InRange(player)) return false;
            EnsurePlayer(player);
            _openStone = stone;
            _open = true;
            _confirmRespec = false;
            _choosingClass = false;
            return true;
        }

        void CloseTree()
        {
            _open = false;
            _openStone = null;
            // Sets an input-block deadline 0.2 s ahead of the closing frame.
            _blockInputUntil = Time.unscaledTime + .2f;
            HideTree();
        }

        internal void StoneError(Exception ex) => Logger.LogError("Oathstone placement failed: " + ex);

        /// <summary>
        /// Does nothing for the same Player instance. On a new instance it rebuilds every
        /// per-player combat tracker, reloads hunter and dragon data and decodes progression
        /// afresh. It also attaches oathstones to any loaded start-temple locations.
        /// </summary>
        void EnsurePlayer(Player player)
        {
            if (_player == player) return;
            _player = player;
            foreach (var location in FindObjectsByType<Location>(FindObjectsSortMode.None))
                if (OathstoneSite.IsStartTemple(location.gameObject)) OathstoneSite.Attach(location.gameObject);
            _defense.Clear();
            LoadHunter(player);
            LoadDragon(player);
            _bleeds.Clear();
            _combat = new WarriorCombat();
            _ranger = new RangerCombat();
            _martial = new MartialCombat();
            _wasDodging = false;
            _vikings = new VikingCombat();
            _vikingWasGrounded = player.IsOnGround();
            _migrationNoticePending = false;
            _lastClassHealth = _lastClassStamina = -1f;
            CancelSpell();
            _spells = new Warrior.Core.SpellCombat();
            _spellLastEitr = -1f;
            // The last chosen spell, or empty when the profile never stored one.
            _spellSelected = player.m_customData.TryGetValue("oathbound.mage.spell", out var chosenSpell)
                ? chosenSpell : "";
            _loadError = null;
            _open = false;
            try
            {
                // A profile without the save key starts from a fresh Progression; decoding may set
                // the migration and refund flags checked below.
                _state = player.m_customData.TryGetValue(SaveKey, out var encoded)
                    ? Progression.Decode(encoded)
                    : new Progression();
                if (_state.WarriorMigrated)
                {
                    // The backup is written only once: the ContainsKey check keeps later loads
                    // from overwriting the first pre-migration copy.
                    if (!player.m_customData.ContainsKey("local.warrior.rpg.progression.before-huscarl"))
                        player.m_customData["local.warrior.rpg.progression.before-huscarl"] = encoded;
                    _migrationNoticePending = true;
                }
                if (_state.TalentsRefunded)
                {
                    if (!player.m_customData.ContainsKey("local.warrior.rpg.progression.before-abilities"))
                        player.m_customData["local.warrior.rpg.progression.before-abilities"] = encoded;
                    // When both flags are set, only the migration notice is raised.
                    if (!_state.WarriorMigrated) _abilityNoticePending = true;
                }
            }
            catch (FormatException ex)
            {
                // Never normalize a corrupt profile into a blank one and encode it over the save.
                _loadError = "Progression could not be loaded. Your saved data has been preserved.";
                // With _loadError set, Persist writes nothing and LateUpdate hides the progress
                // bar, so the placeholder state never replaces the stored save.
                _state = new Progression();
                Logger.LogError(_loadError + " " + ex.Message);
            }
        }

        /// <summary>
        /// Writes only for a bound player whose state loaded cleanly while the network is ready.
        /// The spell goes under a key built from its owning class, so a spell whose ClassMagic
        /// entry has ClassId "mage" lands at "oathbound.mage.spell", the key EnsurePlayer reads
        /// back.
        /// </summary>
        void Persist()
        {
            if (_player != null && _loadError == null && NetworkReady)
            {
                _player.m_customData[SaveKey] = _state.Encode();
                SaveHunter();
                SaveDragon();
                if (ClassMagic.Find(_spellSelected) is { } spellOwner)
                    _player.m_customData["oathbound." + spellOwner.ClassId + ".spell"] = _spellSelected;
            }
        }

        void Notify(string message)
        {
            if (MessageHud.instance != null)
                MessageHud.instance.ShowMessage(MessageHud.MessageType.TopLeft, message);
        }

        /// <summary>
        /// Bows, crossbows, magic and other skills count as non-melee.
        /// </summary>
        internal static bool IsMelee(Skills.SkillType skill) =>
            skill is Skills.SkillType.Swords or Skills.SkillType.Axes or Skills.SkillType.Clubs or Skills.SkillType.Spears or
                Skills.SkillType.Knives or Skills.SkillType.Polearms or Skills.SkillType.Unarmed;

        /// <summary>
        /// The attacker is mapped through blood, then hunter, then dragon owner lookups, and the
        /// first non-null result is the credited killer. Only a dead, untamed, non-player enemy
        /// that is hostile to that killer qualifies, and only the ZDO owner reports it. The
        /// _rewarded entry makes any later call for the same enemy return early.
        /// </summary>
        internal void RewardDeath(Character enemy, HitData lastHit)
        {
            var killer = BloodKillOwner(lastHit?.GetAttacker());
            killer ??= HunterKillOwner(lastHit?.GetAttacker()) ?? DragonKillOwner(lastHit?.GetAttacker());
            if (!NetworkReady || enemy.IsPlayer() || enemy.IsTamed() || IsBloodSummon(enemy) || enemy.GetHealth() > 0 || killer == null || !BaseAI.IsEnemy(killer, enemy)) return;
            var view = enemy.GetComponent<ZNetView>();
            if (view == null || !view.IsValid() || !view.IsOwner() || _rewarded.TryGetValue(enemy, out _)) return;
            _rewarded.Add(enemy, new DeathMarker());
            ReportDeath(enemy, killer, lastHit);
        }

        /// <summary>
        /// GrantExperience returns the amount actually granted. A level-up clears any pending
        /// batched notice and shows a centered message instead. The class kill effects below run
        /// even when nothing was granted.
        /// </summary>
        void ApplyReward(int reward, bool melee, ZDOID victim)
        {
            var player = Player.m_localPlayer;
            var wasLevel = _state.Level;
            var granted = _state.GrantExperience(reward);
            if (granted > 0)
            {
                if (_state.Level > wasLevel)
                {
                    _pendingExperienceNotice = 0;
                    player.OnSkillLevelup(0, _state.Level);
                    if (MessageHud.instance != null)
                        MessageHud.instance.ShowMessage(MessageHud.MessageType.Center,
                            $"{_state.ClassName} level {_state.Level}\n" +
                            $"{_state.AvailablePoints} talent point{(_state.AvailablePoints == 1 ? "" : "s")} available {ClassAccessDestination}",
                            0, null, false, true);
                }
                else
                {
                    // The deadline is set only when a new batch starts, so further kills add to
                    // the total without pushing the notice back.
                    if (_pendingExperienceNotice == 0) _experienceNoticeAt = Time.unscaledTime + .75f;
                    _pendingExperienceNotice += granted;
                }
                Persist();
                Logger.LogInfo($"Kill EXP +{granted}; level {_state.Level}; total {_state.Experience}");
            }
            _combat.OnKill(_state, Time.unscaledTime, melee);
            VikingKill(player, melee);
            if (_martial.OnKill(_state, Time.unscaledTime, melee)) Notify("Never there.");
            // For a highlander, a kill on a target still marked by the martial tracker counts
            // toward Feast just like a death while bleeding from Rend.
            bool ownedDelivery = _state.ClassId == "highlander" &&
                _martial.Marked(victim.ToString(), Time.unscaledTime);
            var feast = _martial.OnFeast(_state, Time.unscaledTime, melee, DiedBleedingFromRend(victim) || ownedDelivery);
            if (feast > 0f)
            {
                player.Heal(feast, false);
                Notify("Feast.");
            }
            if (melee && _martial.OnHighlanderKill(_state, Time.unscaledTime)) Notify("The toll.");
            if (melee && _state.ClassId == "breaker")
            {
                var restored = _martial.OnBreakerKill(_state, Time.unscaledTime, out var breakerStamina);
                if (restored > 0f) { player.Heal(restored, false); player.AddStamina(breakerStamina); }
                // Laden means carrying more than half of maximum carry weight: with a 300 limit,
                // 160 is laden and 150 is not.
                var laden = player.GetInventory().GetTotalWeight() > player.GetMaxCarryWeight() * .5f;
                var ladenStamina = _martial.OnLadenKill(_state, Time.unscaledTime, laden);
                if (ladenStamina > 0f) player.AddStamina(ladenStamina);
            }
            // The victim's mark is dropped after every kill, whatever its class or weapon.
            _martial.ForgetTarget(victim.ToString());
            if (melee && _state.Has("secondwind")) player.Heal(3f, false);
            // With the followthrough talent a momentum trigger restores 6 stamina instead of 4.
            if (_momentum.TryTrigger(Time.unscaledTime, _state.Has("momentum"), melee))
                player.AddStamina(_state.Has("followthrough") ? 6f : 4f);
        }

        /// <summary>
        /// Returns the live progression only for the local player, while the plugin is enabled and
        /// networked, and only if the active class equals classId (default "warrior"). Calling
        /// EnsurePlayer first makes sure the state belongs to the current Player instance.
        /// </summary>
        internal static Progression ActiveState(Character character, string classId = "warrior")
        {
            var plugin = Instance;
            if (plugin == null || !plugin.enabled || character != Player.m_localPlayer || !plugin.NetworkReady) return null;
            plugin.EnsurePlayer((Player)character);
            return plugin.CanProgress && plugin._state.ClassId == classId ? plugin._state : null;
        }

        /// <summary>
        /// Saves before unpatching, and clears Instance only if it still points at this plugin.
        /// Recomputing mouse capture afterwards lets the camera drop any cursor state tied to the
        /// destroyed tree.
        /// </summary>
        void OnDestroy()
        {
            SynchronizationManager.OnConfigurationSynchronized -= OnConfigurationSynchronized;
            DestroyProgressHud();
            DestroyClassAccessButton();
            DestroySpellUi();
            DestroyTree();
            Persist();
            _open = false;
            _harmony?.UnpatchSelf();
            if (Instance == this) Instance = null;
            if (GameCamera.instance != null) GameCamera.instance.UpdateMouseCapture();
        }

        void LateUpdate()
        {
            var hud = Hud.instance;
            // The bar stays hidden with no player or HUD, before the network is ready, or after a
            // failed progression load.
            if (Player.m_localPlayer == null || hud == null || !NetworkReady ||
                _loadError != null)
            {
                if (_progressHud != null) _progressHud.gameObject.SetActive(false);
                return;
            }
            // After a failure, rebuilding waits until the backoff deadline set in the catch block.
            if (Time.unscaledTime < _progressHudRetryAt) return;
            try
            {
                // A different Hud instance means the HUD was rebuilt, so the bar is recreated
                // under it; this needs InventoryGui because the skill-bar assets are taken from
                // it.
                if (_progressHud == null || _progressHudOwner != hud)
                {
                    DestroyProgressHud();
                    if (InventoryGui.instance == null) return;
                    CreateProgressHud(hud);
                }
                _progressHud.gameObject.SetActive(_progressHudHealth.gameObject.activeInHierarchy);
                _progressHudHealth.GetWorldCorners(_progressHudCorners);
                var bottomLeft = _progressHudParent.InverseTransformPoint(_progressHudCorners[0]);
                var rect = _progressHudParent.rect;
                // Valheim's bars live in hudroot's bottom-left coordinate space. Match their own
                // corner and vertical gap rather than writing an absolute value and a second gap.
                float x = Mathf.Clamp(bottomLeft.x, rect.xMin + 12f, rect.xMax - ProgressHudWidth - 12f);
                // The bar sits 8 units below the health panel's bottom edge, but never closer than
                // its own height plus 12 units above the bottom of hudroot.
                float y = Mathf.Max(bottomLeft.y - 8f, rect.yMin + ProgressHudHeight + 12f);
                // Anchors are at zero, so the offset is taken from hudroot's bottom-left corner,
                // hence the subtraction of xMin and yMin.
                _progressHud.anchoredPosition = new Vector2(x - rect.xMin, y - rect.yMin);
                _progressHudFailures = 0;
                UpdateDefenseHud();

                // Labels and fill are rewritten only when experience or class changes; positioning
                // above still runs every frame.
                if (_progressHudXp == _state.Experience && _progressHudClassId == _state.ClassId) return;
                _progressHudXp = _state.Experience;
                _progressHudClassId = _state.ClassId;
                bool hasClass = _state.Definition != null;
                // Level 80 shows a full bar and "Max level" instead of an experience count.
                bool atCap = hasClass && _state.Level == 80;
                _progressHudClass.text = hasClass ? $"{_state.ClassName} · Lv {_state.Level}" : "No oath";
                _progressHudExperience.text = !hasClass ? ClassAccessHint :
                    atCap ? "Max level" : $"{_state.ExperienceIntoLevel} / {_state.ExperienceForNextLevel} XP";
                // 250 of a 1000 EXP level gives 0.25, so the fill is a quarter of the bar's width.
                float fraction = !hasClass ? 0 : (atCap ? 1f : (float)_state.ExperienceIntoLevel / _state.ExperienceForNextLevel);
                _progressHudFill.rectTransform.sizeDelta = new Vector2(
                    ProgressHudWidth * Mathf.Clamp01(fraction), 6f);
            }
            catch (Exception ex)
            {
                // Each failure adds 5 s to the wait, capped at 60 s: the third waits 15 s, the
                // twelfth and later 60 s. A warning is logged on the first failure and every
                // tenth.
                DestroyProgressHud();
                _progressHudFailures++;
                _progressHudRetryAt = Time.unscaledTime + Mathf.Min(60f, 5f * _progressHudFailures);
                if (_progressHudFailures == 1)
                    Logger.LogWarning("Oathbound HUD unavailable; retrying in 5s. " +
                        $"Progression remains available {ClassAccessDestination}: {ex.Message}");
                else if (_progressHudFailures % 10 == 0)
                    Logger.LogWarning($"Oathbound HUD still unavailable after {_progressHudFailures} attempts: {ex.Message}");
            }
        }

        /// <summary>
        /// Finds the health panel under hudroot and a skill level bar in the inventory UI, and
        /// throws when any is missing so LateUpdate's backoff takes over. The bar's images and text
        /// style are taken from that skill bar.
        /// </summary>
        void CreateProgressHud(Hud hud)
        {
            _progressHudOwner = hud;
            _progressHudParent = hud.transform.Find("hudroot") as RectTransform;
            _progressHudHealth = _progressHudParent?.Find("healthpanel") as RectTransform;
            var sourceLevel = InventoryGui.instance.transform.Find("root/Skills/SkillsFrame/Skills/SkillList/SkillElement/levelbar");
            if (_progressHudParent == null || _progressHudHealth == null || sourceLevel == null)
                throw new InvalidOperationException("Native health panel or skill progress assets missing.");

            var sourceFill = sourceLevel.Find("bar").GetComponent<Image>();
            var sourceTrack = sourceLevel.Find("bkg").GetComponent<Image>();
            var sourceText = sourceLevel.Find("leveltext").GetComponent<TMPro.TMP_Text>();
            _progressHud = Rect(_progressHudParent, "OathboundProgress",
                0, 0, ProgressHudWidth, ProgressHudHeight);
            // Both anchors at the parent's bottom-left make anchoredPosition an offset from that
            // corner, as LateUpdate expects.
            _progressHud.anchorMin = _progressHud.anchorMax = Vector2.zero;
            // The bar ignores raycasts, so clicks over it still reach the game.
            var group = _progressHud.gameObject.AddComponent<CanvasGroup>();
            group.blocksRaycasts = false;
            group.interactable = false;
            _progressHudClass = Text(_progressHud, "ClassLevel", "", 0, 0, 168, 24, 18, sourceText,
                new Color(.87f, .82f, .73f, .9f), TMPro.TextAlignmentOptions.Left);
            _progressHudExperience = Text(_progressHud, "Experience", "", 168, 0, 132, 24, 15, sourceText,
                new Color(.87f, .82f, .73f, .8f), TMPro.TextAlignmentOptions.Right);
            _progressHudClass.textWrappingMode = _progressHudExperience.textWrappingMode = TMPro.TextWrappingModes.NoWrap;
            Skin(Rect(_progressHud, "Track", 0,
                27, ProgressHudWidth, 6), sourceTrack, sourceTrack.color);
            // The fill starts at zero width; LateUpdate sets its width from the experience
            // fraction.
            _progressHudFill = Skin(Rect(_progressHud, "Fill", 0,
                27, 0, 6), sourceFill,
                new Color(sourceFill.color.r, sourceFill.color.g, sourceFill.color.b, .72f));
            // Values set to differ from the current state, so the next LateUpdate rewrites the
            // labels and fill.
            _progressHudXp = -1;
            _progressHudClassId = "\0";
        }

        /// <summary>
        /// Clearing the owner makes LateUpdate rebuild the bar on its next attempt.
        /// </summary>
        void DestroyProgressHud()
        {
            if (_progressHud != null) Destroy(_progressHud.gameObject);
            _progressHud = null;
            _progressHudOwner = null;
            _progressHudClass = _progressHudExperience = null;
            _progressHudFill = null;
        }

        static bool IsRangedWeapon(Skills.SkillType skill) => skill is Skills.SkillType.Bows or Skills.SkillType.Crossbows;

        /// <summary>
        /// The last outpost found stays current until the player is 100 m or more from it. Passing
        /// null to Observe whenever there is no outpost lets the tracker reset between visits.
        /// </summary>
        void TickSiegeNotices()
        {
            var player = Player.m_localPlayer;
            if (!SiegesEnabled || player == null || player.InIntro() || player.IsTeleporting())
            {
                _noticeOutpost = null;
                _siegeNotices.Observe(null, Time.time);
                return;
            }
            var nearby = SiegeOutpost.Near(player.transform.position);
            // A null from Near leaves the remembered outpost in place, so notices continue until
            // the 100 m check drops it.
            if (nearby != null) _noticeOutpost = nearby;
            if (_noticeOutpost == null || Vector3.Distance(player.transform.position, _noticeOutpost.transform.position) >= 100f)
            {
                _noticeOutpost = null;
                _siegeNotices.Observe(null, Time.time);
                return;
            }
            var notice = _siegeNotices.Observe(_noticeOutpost.State, Time.time);
            if (notice.Length > 0 && MessageHud.instance != null)
                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, notice, 0, null, false, true);
        }

        /// <summary>
        /// A remembered raider stays retired for 600 s of real time; TickSieges removes entries
        /// once their expiry passes.
        /// </summary>
        internal static void RememberRaider(ZDOID id) => RecentRaiders[id] = Time.realtimeSinceStartup + 600f;
        static bool RetiredRaider(ZDOID id)
        {
            return RecentRaiders.TryGetValue(id, out var at) && Time.realtimeSinceStartup < at;
        }

        /// <summary>
        /// Sieges run only when the synced config has arrived and the session setting is on;
        /// SiegeSettingsReady drops the enabled checks.
        /// </summary>
        internal bool SiegesEnabled => enabled && NetworkReady && ConfigSynced && _sessionSiegesEnabled;
        internal bool SiegeSettingsReady => NetworkReady && ConfigSynced;

        /// <summary>
        /// Bound as admin-only, so the server's value governs clients.
        /// </summary>
        void ConfigureSieges()
        {
            _siegesEnabled = Config.Bind("Sieges", "Enabled", true,
                new ConfigDescription("Enable Oathbound biome sieges, commanders and storm pressure. False restores vanilla random raids. Server controls this setting. Applies on the next world/server start; clients reconnect.", null,
                    AdminOnly()));
        }

        /// <summary>
        /// Runs at most every 3 s. It scans placed pieces within 150 m of the local player, or,
        /// with no local player, of every character ZDO. Player-placed portals and crafting
        /// stations receive a SiegeOutpost, and siege raiders receive a SiegeRaider, each added
        /// once.
        /// </summary>
        void TickSieges()
        {
            if (!SiegeSettingsReady || Time.unscaledTime < _siegeScan) return;
            _siegeScan = Time.unscaledTime + 3f;
            foreach (var id in RecentRaiders.Where(p => p.Value < Time.realtimeSinceStartup).Select(p => p.Key).ToArray()) RecentRaiders.Remove(id);
            var pieces = new List<Piece>();
            if (Player.m_localPlayer != null) Piece.GetAllPiecesInRadius(Player.m_localPlayer.transform.position, 150f, pieces);
            else foreach (var z in ZNet.instance.GetAllCharacterZDOS()) Piece.GetAllPiecesInRadius(z.GetPosition(), 150f, pieces);
            foreach (var piece in pieces.Where(p => p.IsPlacedByPlayer() &&
                (p.GetComponent<TeleportWorld>() != null || p.GetComponent<CraftingStation>() != null)))
                if (piece.GetComponent<SiegeOutpost>() == null) piece.gameObject.AddComponent<SiegeOutpost>();
            foreach (var raider in Character.GetAllCharacters().Where(c => !c.IsPlayer() && IsSiegeRaider(c)))
                if (raider.GetComponent<SiegeRaider>() == null) raider.gameObject.AddComponent<SiegeRaider>();
        }

/// <summary>
/// A raider is any character whose ZDO holds a non-none ZDOID under SiegeAnchor; a missing view or
/// ZDO gives null, which counts as false.
/// </summary>
internal static bool IsSiegeRaider(Character c)
{
    var anchor = c.GetComponent<ZNetView>()?.GetZDO()?.GetZDOID(SiegeAnchor);
    return anchor?.IsNone() == false;
}
/// <summary>
/// Returns null for a missing ZDO, an empty stored string, JSON that fails to parse, or a state
/// that reports itself invalid.
/// </summary>
internal static SiegeState ReadSiege(ZDO z)
{
    if (z == null) return null;
    string data = z.GetString(SiegeSave, "");
    if (data.Length == 0) return null;
    try
    {
        var siege = JsonUtility.FromJson<SiegeState>(data);
        return siege != null && siege.Valid ? siege : null;
    }
    catch { }
    return null;
}
    }
}
