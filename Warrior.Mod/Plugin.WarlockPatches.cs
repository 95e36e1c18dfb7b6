/*
 * Part of the plugin class that holds visual-effect descriptors, a class-selection card and
 * Harmony patches for the warlock class. VfxKind and VfxBeat describe one visual-effect event with
 * its owner, target, item, amount and deadline; VfxPlacement bundles where an effect is placed.
 * ClassCard stacks paragraphs down a content panel and passes its definition to TakeOath when
 * chosen. The patches name and arm blood summons as archer or guardian and strip their loot. For a
 * character whose active class is warlock, they cut attack, run and sneak stamina, raise health
 * and eitr regen, and strengthen hits on cursed enemies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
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
    internal enum VfxKind
    {
        Warcry,
        WarcryStrike,
        StandFast,
        StandFastAlly,
        Vanish,
        Focus,
        Whirl,
        WhirlStrike,
        PierceLaunch,
        PierceStrike,
        PierceFlight,
        SpearConjure,
        SpearStrike,
        SpearFlight,
        HandSpear,
        HandSpearGone,
        HunterCall,
        HunterMend,
        Sunder,
        SunderStrike,
        DragonCall,
        DragonWarm,
        DragonBreath,
        DragonGale,
        DefenseReady,
        DefenseHit,
        DefenseBreak
    }

    private struct VfxBeat
    {
        internal VfxKind Kind;
        internal Vector3 Position;
        internal Vector3 Forward;
        internal ZDOID Owner;
        internal ZDOID Target;
        internal string Item;
        internal float Amount;
        internal float Deadline;
    }
    private sealed class ClassCard
    {
        public Plugin plugin; public RectTransform content;
        public float y; public bool active; public ClassDefinition definition;
        /// <summary>
        /// Each paragraph is measured at 498 wide and given its text height plus 5, with a minimum
        /// of 26. The cursor y then moves down by that height plus 12. For example, text measuring
        /// 40 high gets 45 and moves y by 57.
        /// </summary>
        internal float AddParagraph(string name,string value,float size,Color color){TMP_Text label=plugin.Text(content,name,value,0f,y,498f,30f,size,plugin._bodySkin,color,TextAlignmentOptions.TopLeft);label.ForceMeshUpdate();float height=Mathf.Max(26f,label.GetPreferredValues(value,498f,0f).y+5f);label.rectTransform.sizeDelta=new Vector2(498f,height);y+=height+12f;return height;}
        internal void Choose()=>plugin.TakeOath(definition);
    }
    /// <summary>
    /// Auto layout lets the runtime choose the field order.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct VfxPlacement
    {
        public Plugin plugin;
        public GameObject root;
        public Vector3 feet;
        public Vector3 position;
        public Color tint;
    }
    [HarmonyPatch(typeof(Humanoid), "GiveDefaultItems")]
    private static class BloodSummonWeaponPatch
    {
        private static void Prefix(Humanoid __instance)
        {
            if (!IsBloodSummon(__instance)) return;
            // The role is read from the summon's ZDO: "bow" gives an archer, any other value a
            // guardian.
            string role = __instance.GetComponent<ZNetView>().GetZDO().GetString("oathbound.summonrole", "");
            __instance.m_name = role == "bow" ? "Bound Archer" : "Bound Guardian";
            // Borrows the weapon list of the skeleton spawned by the StaffSkeleton projectile. It
            // keeps the first weapon whose name contains "bow" or "sword"; First throws if none
            // matches.
            GameObject skeleton = ObjectDB.instance.GetItemPrefab("StaffSkeleton").GetComponent<ItemDrop>()
                .m_itemData.m_shared.m_attack.m_attackProjectile.GetComponent<SpawnAbility>().m_spawnPrefab[0];
            // As a prefix, this puts the single-weapon list in place before GiveDefaultItems
            // chooses from it.
            __instance.m_randomWeapon = new[]
            {
                skeleton.GetComponent<Humanoid>().m_randomWeapon.First(w => w.name.Contains(role == "bow" ? "bow" : "sword"))
            };
        }
    }

    [HarmonyPatch(typeof(CharacterDrop), nameof(CharacterDrop.GenerateDropList))]
    private static class BloodNoLootPatch
    {
        private static bool Prefix(CharacterDrop __instance, ref List<KeyValuePair<GameObject, int>> __result)
        {
            if (!IsBloodSummon(__instance.GetComponent<Character>())) return true;
            // Returning false skips the original method, so the empty list becomes the result.
            __result = new();
            return false;
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyAttackStaminaUsage))]
    private static class BloodMeleePatch
    {
        private static void Postfix(Character ___m_character, ref float staminaUse)
        {
            Progression state = ActiveState(___m_character, "warlock");
            ItemDrop.ItemData weapon = (___m_character as Humanoid)?.GetCurrentWeapon();
            // Only melee weapons with a positive cost are reduced. For example, a 0.25 bonus turns
            // 20 stamina into 15.
            if (state != null && weapon != null && IsMelee(weapon.m_shared.m_skillType) && staminaUse > 0f)
                staminaUse *= 1f - WarlockTree.Value(state, Bonus.AttackCost);
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyRunStaminaDrain))]
    private static class BloodRunPatch
    {
        private static void Postfix(Character ___m_character, ref float drain)
        {
            Progression state = ActiveState(___m_character, "warlock");
            if (state != null && drain > 0f)
                drain *= 1f - WarlockTree.Value(state, Bonus.Run);
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifySneakStaminaUsage))]
    private static class BloodSneakPatch
    {
        private static void Postfix(Character ___m_character, ref float staminaUse)
        {
            Progression state = ActiveState(___m_character, "warlock");
            if (state != null && staminaUse > 0f)
                staminaUse *= 1f - WarlockTree.Value(state, Bonus.Sneak);
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyHealthRegen))]
    private static class BloodHealthPatch
    {
        private static void Postfix(Character ___m_character, ref float regenMultiplier)
        {
            Progression state = ActiveState(___m_character, "warlock");
            if (state == null) return;
            // The bonus adds to the multiplier: 0.2 turns 1.0 into 1.2. With w_arc_heart and at
            // least one summon out, it becomes 1.38.
            regenMultiplier *= 1f + WarlockTree.Value(state, Bonus.Health);
            if (state.Has("w_arc_heart") && Instance.BloodSummons((Player)___m_character) > 0)
                regenMultiplier *= 1.15f;
        }
    }

    [HarmonyPatch(typeof(SEMan), nameof(SEMan.ModifyEitrRegen))]
    private static class BloodSightPatch
    {
        private static void Postfix(Character ___m_character, ref float eitrMultiplier)
        {
            Progression state = ActiveState(___m_character, "warlock");
            // Eitr regen rises by 10% only with w_arc_share and at least one blood summon out.
            if (state != null && state.Has("w_arc_share") && Instance.BloodSummons((Player)___m_character) > 0)
                eitrMultiplier *= 1.1f;
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.Damage))]
    private static class BloodRotPatch
    {
        private static void Prefix(Character __instance, HitData hit)
        {
            Plugin plugin = Instance;
            Character attacker = hit?.GetAttacker();
            // Skips hits with no attacker, harmless hits and targets that are already dead.
            if (plugin == null || attacker == null ||
                hit.GetTotalDamage() <= 0f || __instance.GetHealth() <= 0f) return;
            bool player = attacker == Player.m_localPlayer;
            // A servant is a blood summon whose stored owner is the local player. Only hits by the
            // local player or their own summons go further.
            bool servant = IsBloodSummon(attacker) && Player.m_localPlayer != null &&
                attacker.GetComponent<ZNetView>().GetZDO().GetZDOID(SummonOwner) == Player.m_localPlayer.GetZDOID();
            if (!player && !servant || Player.m_localPlayer == null) return;
            Progression state = ActiveState(Player.m_localPlayer, "warlock");
            if (state == null || !state.Has("w_wit_rot") || !EnemyHit(Player.m_localPlayer, __instance)) return;
            ZDO zdo = __instance.GetComponent<ZNetView>()?.GetZDO();
            // Only targets whose curse expiry lies beyond the current BloodTime get the curse
            // vulnerability modifier.
            if (zdo != null && zdo.GetLong(CurseExpiry) > BloodTime)
                hit.ApplyModifier(new WarlockTuning(state).CurseVulnerability);
        }
    }

}
