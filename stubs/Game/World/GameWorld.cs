// Stand-in for the game's start: brings up one world in this process, which is the server and the local
// client. It makes the network (ZNet, ZDOMan, ZRoutedRpc, ZNetScene), the item, creature and effect prefabs the
// plug-in looks up by name, ObjectDB with the items and the staff shield effect, the zones (flat ground, the
// start temple, the rune stone location), weather and random events, the HUD and screens, the camera, and the
// local player by the temple, who wakes on the first frame. Stop tears it all down so that Start can run again.
using System;
using System.Collections.Generic;
using System.Linq;
using SoftReferenceableAssets;
using UnityEngine;
using Object = UnityEngine.Object;

public static class GameWorld
{
    /// <summary>
    /// Height of the flat ground. The sea is at ZoneSystem.m_waterLevel (30): the ground stands clear of it, as
    /// the places where the game puts stones and raiders must.
    /// </summary>
    public const float GroundHeight = 32f;

    /// <summary>Every item prefab ObjectDB holds (the plug-in names them as icons, spell sources and loot).</summary>
    private static readonly string[] s_itemNames =
    {
        "ArmorBronzeChest", "ArmorBronzeLegs", "ArmorCarapaceChest", "ArmorIronChest", "ArmorIronLegs",
        "ArmorLeatherChest", "ArmorLeatherLegs", "ArmorPaddedCuirass", "ArmorRootLegs", "ArmorTrollLeatherLegs",
        "ArmorWolfChest", "ArmorWolfLegs", "ArrowBronze", "ArrowFlint", "ArrowIron", "ArrowNeedle", "ArrowObsidian",
        "ArrowSilver", "ArrowWood", "AtgeirHimminAfl", "AtgeirIron", "AxeBronze", "AxeEarly", "AxeIron", "Battleaxe",
        "BattleaxeCrystal", "Bloodbag", "BoneFragments", "Bow", "BowDraugrFang", "BowFineWood", "BowHuntsman",
        "Bronze", "CapeDeerHide", "CapeFeather", "CapeLox", "CapeTrollHide", "CapeWolf", "Coal", "Copper", "Crystal",
        "DeerHide", "DragonTear", "Eitr", "Feathers", "FistFenrirClaw", "Flint", "FreezeGland", "GreydwarfEye",
        "HelmetBronze", "HelmetDrake", "HelmetIron", "HelmetLeather", "HelmetTrollLeather", "Iron", "KnifeCopper",
        "KnifeFlint", "KnifeSilver", "LeatherScraps", "MaceBronze", "MaceIron", "MaceSilver", "MeadEitrMinor",
        "MeadFrostResist", "MeadHealthMedium", "MeadHealthMinor", "MeadStaminaMedium", "MeadStaminaMinor",
        "MushroomMagecap", "Obsidian", "RawMeat", "Sap", "ScaleHide", "ShieldBanded", "ShieldBlackmetal",
        "ShieldBlackmetalTower", "ShieldBronzeBuckler", "ShieldCarapace", "ShieldCarapaceBuckler", "ShieldFlametal",
        "ShieldIronBuckler", "ShieldIronSquare", "ShieldSerpentscale", "ShieldSilver", "ShieldWood", "SpearBronze",
        "SpearCarapace", "SpearElderbark", "SpearFlint", "SpearWolfFang", "StaffFireball", "StaffIceShards",
        "StaffLightning", "StaffOrbofAhri", "StaffShield", "StaffSkeleton", "Stone", "SurtlingCore",
        "SwordBlackmetal", "SwordBronze", "SwordIron", "SwordMistwalker", "SwordSilver", "THSwordKrom",
        "Thunderstone", "TrophyBoar", "TrophyDeer", "TrophyDragonQueen", "TrophyGreydwarf", "TrophyHatchling",
        "TrophySkeleton", "TrophyWolf", "WolfFang", "WolfPelt", "Wood", "YggdrasilWood", "Coins", "Amber", "Ruby",
        "skeleton_bow", "skeleton_sword", "AxeDualBronze"
    };

    /// <summary>Effect prefabs (ZNetScene) the plug-in plays by name.</summary>
    private static readonly string[] s_effectNames =
    {
        "fx_Abomination_attack1", "fx_Adrenaline1", "fx_eikthyr_stomp", "fx_morgen_swipe", "fx_perfectdodge",
        "fx_shield_start", "fx_summon_spirit_spawn", "vfx_FrostHit", "vfx_HitSparks", "vfx_ProjectileHit",
        "vfx_arrowhit", "vfx_lootspawn", "vfx_perfectblock", "vfx_spawn_small", "vfx_lightning_flash", "sfx_thunder"
    };

    /// <summary>Creatures: name, biome tier (0 meadows … 7 deep north), size class, faction.</summary>
    private static readonly (string Name, int Tier, float Role, Character.Faction Faction)[] s_creatures =
    {
        ("Greyling", 0, Small, Character.Faction.ForestMonsters), ("Greydwarf", 0, Troop, Character.Faction.ForestMonsters),
        ("Boar", 0, Small, Character.Faction.AnimalsVeg), ("Neck", 0, Small, Character.Faction.AnimalsVeg),
        ("Greydwarf_Shaman", 1, Troop, Character.Faction.ForestMonsters), ("Greydwarf_Elite", 1, Elite, Character.Faction.ForestMonsters),
        ("Skeleton", 1, Troop, Character.Faction.Undead), ("Troll", 1, Giant, Character.Faction.ForestMonsters),
        ("Draugr", 2, Troop, Character.Faction.Undead), ("Draugr_Elite", 2, Elite, Character.Faction.Undead),
        ("Blob", 2, Small, Character.Faction.Undead), ("Surtling", 2, Small, Character.Faction.Undead),
        ("Wolf", 3, Troop, Character.Faction.MountainMonsters), ("Fenring", 3, Elite, Character.Faction.MountainMonsters),
        ("Fenring_Cultist", 3, Elite, Character.Faction.MountainMonsters), ("Hatchling", 3, Troop, Character.Faction.MountainMonsters),
        ("Goblin", 4, Troop, Character.Faction.ForestMonsters), ("GoblinShaman", 4, Small, Character.Faction.ForestMonsters),
        ("GoblinBrute", 4, Elite, Character.Faction.ForestMonsters), ("Lox", 4, Giant, Character.Faction.AnimalsVeg),
        ("Seeker", 5, Troop, Character.Faction.MountainMonsters), ("SeekerBrood", 5, Small, Character.Faction.MountainMonsters),
        ("SeekerBrute", 5, Elite, Character.Faction.MountainMonsters), ("Tick", 5, Small, Character.Faction.MountainMonsters),
        ("Charred_Melee", 6, Troop, Character.Faction.Undead), ("Charred_Archer", 6, Troop, Character.Faction.Undead),
        ("Charred_Twitcher", 6, Small, Character.Faction.Undead), ("Asksvin", 6, Elite, Character.Faction.AnimalsVeg),
        ("Elaking", 7, Troop, Character.Faction.MountainMonsters), ("ElakingLantern", 7, Elite, Character.Faction.MountainMonsters),
        ("JotunWarrior", 7, Giant, Character.Faction.MountainMonsters), ("Dragon", 3, Boss, Character.Faction.Boss)
    };

    private const float Small = 0.5f, Troop = 1f, Elite = 2.5f, Giant = 5f, Boss = 20f;

    /// <summary>Random events: name, whether picked at random, and the creatures (with how many) each brings.</summary>
    private static readonly (string Name, bool Random, (string Prefab, int Count)[] Spawn)[] s_events =
    {
        ("army_eikthyr", true, new[] { ("Boar", 4), ("Neck", 4) }),
        ("army_theelder", true, new[] { ("Greydwarf", 6), ("Greyling", 4), ("Greydwarf_Shaman", 2), ("Greydwarf_Elite", 1) }),
        ("skeletons", true, new[] { ("Skeleton", 8) }),
        ("foresttrolls", true, new[] { ("Troll", 2) }),
        ("army_bonemass", true, new[] { ("Draugr", 6), ("Skeleton", 4), ("Draugr_Elite", 1), ("Blob", 3) }),
        ("blobs", true, new[] { ("Blob", 6) }),
        ("surtlings", true, new[] { ("Surtling", 6) }),
        ("wolves", true, new[] { ("Wolf", 6), ("Fenring", 1) }),
        ("hildirboss2", false, new[] { ("Fenring_Cultist", 2), ("Fenring", 3) }),
        ("army_moder", true, new[] { ("Hatchling", 4) }),
        ("army_goblin", true, new[] { ("Goblin", 8), ("GoblinShaman", 2), ("GoblinBrute", 1) }),
        ("army_seekers", true, new[] { ("Seeker", 4), ("SeekerBrood", 6), ("SeekerBrute", 1) }),
        ("army_charred", true, new[] { ("Charred_Melee", 4), ("Charred_Archer", 3), ("Charred_Twitcher", 4) }),
        ("army_elakingar", true, new[] { ("Elaking", 6), ("ElakingLantern", 2) }),
        ("army_jotuns", true, new[] { ("JotunWarrior", 2), ("Elaking", 3) })
    };

    /// <summary>Weathers; the first is the default one.</summary>
    private static readonly string[] s_environments =
    {
        "Clear", "Misty", "LightRain", "Rain", "ThunderStorm", "SwampRain", "Snow", "SnowStorm", "Mistlands_rain",
        "Mistlands_thunder", "Ashlands_ashrain", "Ashlands_storm", "Twilight_Snow", "Twilight_SnowStorm"
    };

    private static GameObject s_prefabs;

    /// <summary>Brings up the world and returns the local player (also Player.m_localPlayer), who wakes on the first frame.</summary>
    public static Player Start()
    {
        if (ZNet.instance != null || s_prefabs != null) Stop();
        s_prefabs = new GameObject("GamePrefabs");
        s_prefabs.SetActive(false);
        Object.DontDestroyOnLoad(s_prefabs);

        var main = new GameObject("_GameMain");
        main.AddComponent<ZNet>();
        main.AddComponent<ZNetScene>();
        main.AddComponent<ObjectDB>();
        main.AddComponent<Game>();
        main.AddComponent<ZoneSystem>();
        main.AddComponent<EnvMan>();
        main.AddComponent<RandEventSystem>();
        new ZInput();
        new WorldGenerator();
        // The first morning: a quarter into day 1.
        ZNet.instance.SetNetTime(EnvMan.instance.m_dayLengthSec * 1.25);

        foreach (string name in s_effectNames) Effect(name);
        Thunder();
        foreach (string name in s_itemNames)
        {
            GameObject item = Item(name);
            ObjectDB.instance.m_items.Add(item);
            ZNetScene.instance.AddPrefab(item);
        }
        StaffShieldEffect();
        foreach (var creature in s_creatures) Creature(creature.Name, creature.Tier, creature.Role, creature.Faction);
        SkeletonSummon();
        Events();
        foreach (string name in s_environments)
            EnvMan.instance.m_environments.Add(new EnvSetup { m_name = name, m_default = name == "Clear" });

        Ground();
        ZoneSystem.ZoneLocation temple = Location("StartTemple", StartTemple());
        Location("Runestone_Meadows", RuneStoneSite());
        GameObject site = ZoneSystem.instance.SpawnLocation(temple, 0, Vector3.zero, Quaternion.identity,
            ZoneSystem.SpawnMode.Full, null, true);

        foreach (Type screen in new[] { typeof(Hud), typeof(InventoryGui), typeof(Minimap), typeof(MessageHud), typeof(EnemyHud),
                     typeof(Chat), typeof(Menu), typeof(StoreGui), typeof(TextInput), typeof(Console), typeof(GameCamera) })
            new GameObject(screen.Name).AddComponent(screen);

        // The player is made asleep and wakes on the game's first frame (Game.Start), as the game spawns its player
        // once the world runs: after the loader has started the plug-ins, whose patches see it wake.
        GameObject prefab = PlayerPrefab();
        prefab.SetActive(false);
        GameObject player = Object.Instantiate(prefab, site.transform.position + new Vector3(0f, 0f, 3f), Quaternion.identity);
        prefab.SetActive(true);
        Game.instance.m_spawning = player;
        Player.m_localPlayer = player.GetComponent<Player>();
        return Player.m_localPlayer;
    }

    /// <summary>Destroys every object and forgets the world, so that Start can bring up a fresh one.</summary>
    public static void Stop()
    {
        EngineLoop.Reset();
        s_prefabs = null;
        ZNet.instance = null;
        ZDOMan.instance = null;
        ZRoutedRpc.instance = null;
        ZInput.instance = null;
        WorldGenerator.instance = null;
        Player.m_localPlayer = null;
        ZNetView.m_forceDisableInit = false;
        ZNetView.s_initZDO = null;
        Game.m_eitrRate = 1f;
        Game.m_eventRate = 1f;
    }

    /// <summary>A dormant prefab: it lives under the inactive holder, so nothing on it wakes.</summary>
    private static GameObject Prefab(string name, string layer = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(s_prefabs.transform, false);
        if (layer != null) go.layer = LayerMask.NameToLayer(layer);
        return go;
    }

    private static T Box<T>(GameObject go, Vector3 size) where T : Collider
    {
        var collider = go.AddComponent<T>();
        collider.size = size;
        collider.center = new Vector3(0f, size.y * 0.5f, 0f);
        return collider;
    }

    /// <summary>A visible part (mesh) as a child.</summary>
    private static GameObject Mesh(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        return go;
    }

    private static EffectList Effects(params string[] names)
    {
        var list = new List<EffectList.EffectData>();
        foreach (string name in names) list.Add(new EffectList.EffectData { m_prefab = ZNetScene.instance.GetPrefab(name) });
        return new EffectList { m_effectPrefabs = list.ToArray() };
    }

    private static void Effect(string name)
    {
        GameObject go = Prefab(name);
        go.AddComponent<EffectLifetime>();
        if (name.StartsWith("sfx_", StringComparison.Ordinal)) go.AddComponent<AudioSource>();
        else go.AddComponent<ParticleSystem>();
        if (name.Contains("lightning")) new GameObject("light").AddComponent<Light>().transform.SetParent(go.transform, false);
        ZNetScene.instance.AddPrefab(go);
    }

    private static void Thunder()
    {
        GameObject go = Prefab("Thunder");
        var thunder = go.AddComponent<Thunder>();
        thunder.m_flashEffect = Effects("vfx_lightning_flash");
        thunder.m_thunderEffect = Effects("sfx_thunder");
        ZNetScene.instance.AddPrefab(go);
    }

    /// <summary>A projectile prefab with the effect played where it hits.</summary>
    private static GameObject Projectile(string name, float gravity, float aoe, string hitEffect)
    {
        GameObject go = Prefab(name);
        go.AddComponent<ZNetView>();
        var projectile = go.AddComponent<Projectile>();
        projectile.m_gravity = gravity;
        projectile.m_aoe = aoe;
        projectile.m_hitEffects = Effects(hitEffect);
        ZNetScene.instance.AddPrefab(go);
        return go;
    }

    /// <summary>How good a material is, from the item name: 1 (wood, flint) … 7 (flametal).</summary>
    private static int Tier(string name)
    {
        var tiers = new (string Part, int Tier)[]
        {
            ("Flametal", 7), ("Carapace", 6), ("Mistwalker", 6), ("Himmin", 6), ("Krom", 6), ("Blackmetal", 5),
            ("Padded", 5), ("Needle", 5), ("Silver", 4), ("Wolf", 4), ("Drake", 4), ("Draugr", 3), ("Obsidian", 3),
            ("Iron", 3), ("Banded", 3), ("Elderbark", 3), ("Troll", 2), ("Bronze", 2), ("Copper", 2), ("Huntsman", 2)
        };
        foreach (var tier in tiers)
            if (name.Contains(tier.Part)) return tier.Tier;
        return 1;
    }

    /// <summary>An item prefab; weapons, shields and armour are known by the start of their name.</summary>
    private static GameObject Item(string name)
    {
        int tier = Tier(name);
        bool Is(string start) => name.StartsWith(start, StringComparison.Ordinal);
        ItemDrop.ItemData.ItemType type = ItemDrop.ItemData.ItemType.Material;
        Skills.SkillType skill = Skills.SkillType.None;
        if (Is("THSword")) (type, skill) = (ItemDrop.ItemData.ItemType.TwoHandedWeapon, Skills.SkillType.Swords);
        else if (Is("Sword") || Is("skeleton_sword")) (type, skill) = (ItemDrop.ItemData.ItemType.OneHandedWeapon, Skills.SkillType.Swords);
        else if (Is("Knife")) (type, skill) = (ItemDrop.ItemData.ItemType.OneHandedWeapon, Skills.SkillType.Knives);
        else if (Is("Mace")) (type, skill) = (ItemDrop.ItemData.ItemType.OneHandedWeapon, Skills.SkillType.Clubs);
        else if (Is("Battleaxe")) (type, skill) = (ItemDrop.ItemData.ItemType.TwoHandedWeapon, Skills.SkillType.Axes);
        else if (Is("Axe")) (type, skill) = (ItemDrop.ItemData.ItemType.OneHandedWeapon, Skills.SkillType.Axes);
        else if (Is("Atgeir")) (type, skill) = (ItemDrop.ItemData.ItemType.TwoHandedWeapon, Skills.SkillType.Polearms);
        else if (Is("Spear")) (type, skill) = (ItemDrop.ItemData.ItemType.OneHandedWeapon, Skills.SkillType.Spears);
        else if (Is("Bow") || Is("skeleton_bow")) (type, skill) = (ItemDrop.ItemData.ItemType.Bow, Skills.SkillType.Bows);
        else if (Is("StaffShield") || Is("StaffSkeleton")) (type, skill) = (ItemDrop.ItemData.ItemType.TwoHandedWeapon, Skills.SkillType.BloodMagic);
        else if (Is("Staff")) (type, skill) = (ItemDrop.ItemData.ItemType.TwoHandedWeapon, Skills.SkillType.ElementalMagic);
        else if (Is("Fist")) (type, skill) = (ItemDrop.ItemData.ItemType.TwoHandedWeapon, Skills.SkillType.Unarmed);
        else if (Is("Shield")) type = ItemDrop.ItemData.ItemType.Shield;
        else if (Is("Helmet")) type = ItemDrop.ItemData.ItemType.Helmet;
        else if (Is("Armor") && (name.EndsWith("Chest", StringComparison.Ordinal) || name.EndsWith("Cuirass", StringComparison.Ordinal)))
            type = ItemDrop.ItemData.ItemType.Chest;
        else if (Is("Armor") && name.EndsWith("Legs", StringComparison.Ordinal)) type = ItemDrop.ItemData.ItemType.Legs;

        // Every item's stats come from the same name-based formula rather than from values set on
        // each prefab, as the game's own items have. For example, "SwordIron" matches "Iron", so
        // its tier is 3 and its damage is 10 + 10·3 = 40 slash, with a parry power of 20.
        // "ShieldBanded" (tier 3) instead gets a block power of 30.
        GameObject go = MakeItem(name, type, skill, 10f + 10f * tier);
        ItemDrop.ItemData.SharedData shared = go.GetComponent<ItemDrop>().m_itemData.m_shared;
        if (type == ItemDrop.ItemData.ItemType.Shield) shared.m_blockPower = 10f * tier;
        if (type is ItemDrop.ItemData.ItemType.Helmet or ItemDrop.ItemData.ItemType.Chest or ItemDrop.ItemData.ItemType.Legs)
        {
            shared.m_armor = 2f + 2f * tier;
            // Armour weighs on its wearer's movement, 1% per tier.
            shared.m_movementModifier = -0.01f * tier;
        }
        // Arrows are ammunition: they carry the flight a bow gives them.
        if (skill == Skills.SkillType.Bows || Is("Arrow")) shared.m_attack.m_attackProjectile = Projectile(name + "_projectile", 5f, 0f, "vfx_arrowhit");
        // A pair of axes, held as one in the dual-axe stance.
        if (Is("AxeDual")) shared.m_animationState = ItemDrop.ItemData.AnimationState.DualAxes;
        if (skill == Skills.SkillType.Spears)
        {
            shared.m_secondaryAttack.m_attackAnimation = "throw";
            shared.m_secondaryAttack.m_attackProjectile = Projectile(name + "_projectile", 5f, 0f, "vfx_arrowhit");
        }
        if (Is("StaffSkeleton"))
        {
            GameObject raise = Projectile(name + "_projectile", 0f, 0f, "vfx_spawn_small");
            raise.AddComponent<SpawnAbility>().m_spawnEffects = Effects("fx_summon_spirit_spawn");
            shared.m_attack.m_attackProjectile = raise;
        }
        else if (skill == Skills.SkillType.ElementalMagic)
        {
            bool frost = name.Contains("Ice");
            shared.m_attack.m_attackProjectile = Projectile(name + "_projectile", 0f, frost ? 0f : 2f, frost ? "vfx_FrostHit" : "vfx_ProjectileHit");
        }
        return go;
    }

    /// <summary>An item with its icon; a weapon also gets its damage, attacks and the "attach" model.</summary>
    private static GameObject MakeItem(string name, ItemDrop.ItemData.ItemType type, Skills.SkillType skill, float damage, float range = 2f)
    {
        GameObject go = Prefab(name, "item");
        go.AddComponent<ZNetView>().m_persistent = true;
        Box<Collider>(go, Vector3.one * 0.4f);
        var drop = go.AddComponent<ItemDrop>();
        ItemDrop.ItemData.SharedData shared = drop.m_itemData.m_shared;
        shared.m_name = "$item_" + name.ToLowerInvariant();
        shared.m_itemType = type;
        shared.m_skillType = skill;
        shared.m_icons = new[] { new Sprite { name = name } };
        bool weapon = type is ItemDrop.ItemData.ItemType.OneHandedWeapon or ItemDrop.ItemData.ItemType.TwoHandedWeapon or ItemDrop.ItemData.ItemType.Bow;
        if (weapon)
        {
            bool twoHanded = type != ItemDrop.ItemData.ItemType.OneHandedWeapon;
            var damages = new HitData.DamageTypes();
            switch (skill)
            {
                case Skills.SkillType.Clubs:
                case Skills.SkillType.Unarmed: damages.m_blunt = damage; break;
                case Skills.SkillType.Spears:
                case Skills.SkillType.Polearms:
                case Skills.SkillType.Bows: damages.m_pierce = damage; break;
                case Skills.SkillType.ElementalMagic:
                    if (name.Contains("Ice")) damages.m_frost = damage;
                    else if (name.Contains("Lightning")) damages.m_lightning = damage;
                    else damages.m_fire = damage;
                    break;
                default: damages.m_slash = damage; break;
            }
            if (skill == Skills.SkillType.Axes) damages.m_chop = damage * 0.5f;
            shared.m_damages = damages;
            // A weapon (bare hands too) parries with half its damage; shields get their own power.
            shared.m_blockPower = damage * 0.5f;
            shared.m_attack.m_attackAnimation = "attack_" + skill.ToString().ToLowerInvariant();
            shared.m_attack.m_attackStamina = twoHanded ? 14f : 8f;
            shared.m_attack.m_attackRange = skill is Skills.SkillType.Spears or Skills.SkillType.Polearms ? range + 1f : range;
            shared.m_attack.m_attackChainLevels = twoHanded ? 2 : 3;
            shared.m_secondaryAttack.m_attackAnimation = twoHanded ? "attack_secondary" : "";
            shared.m_secondaryAttack.m_attackStamina = twoHanded ? 20f : 12f;
            shared.m_secondaryAttack.m_attackRange = shared.m_attack.m_attackRange;
            shared.m_secondaryAttack.m_damageMultiplier = 1.5f;
        }
        if (weapon || type == ItemDrop.ItemData.ItemType.Shield) Mesh(go.transform, "attach");
        return go;
    }

    private static void StaffShieldEffect()
    {
        var shield = ScriptableObject.CreateInstance<SE_Shield>();
        shield.name = "Staff_shield";
        shield.m_name = "Shielded";
        shield.m_tooltip = "A barrier of magic takes the blows.";
        shield.m_icon = new Sprite { name = "Staff_shield" };
        shield.m_ttl = 60f;
        shield.m_startEffects = Effects("fx_shield_start");
        shield.m_hitEffects = Effects("vfx_perfectblock");
        shield.m_breakEffects = Effects("vfx_HitSparks");
        ObjectDB.instance.m_StatusEffects.Add(shield);
    }

    /// <summary>The parts every creature and the player share: network view, body, collider, animation.</summary>
    private static GameObject Body(string name, float height)
    {
        GameObject go = Prefab(name, "character");
        go.AddComponent<ZNetView>().m_persistent = true;
        go.AddComponent<Rigidbody>();
        Box<Collider>(go, new Vector3(height * 0.4f, height, height * 0.4f));
        go.AddComponent<ZSyncAnimation>();
        return go;
    }

    /// <summary>
    /// A creature prefab: a humanoid with a natural weapon and a monster's mind. Health and damage grow with its
    /// biome tier and its size class; tameable kinds (wolf, boar, lox) can be tamed and breed; the dragon is a boss.
    /// </summary>
    private static void Creature(string name, int tier, float role, Character.Faction faction)
    {
        GameObject go = Body(name, 1.8f * Mathf.Sqrt(role));
        var humanoid = go.AddComponent<Humanoid>();
        humanoid.m_name = name.Replace('_', ' ');
        humanoid.m_faction = faction;
        // Health comes from the size class and biome tier, not from a value set for each creature
        // as in the game. For example, Troll (Giant 5, tier 1) gets 5·(30 + 60) = 450 health and a
        // body 1.8·√5 ≈ 4.0 tall. Its natural weapon deals min(5, 5)·(6 + 12) = 90.
        humanoid.m_health = role * (30f + 60f * tier);
        humanoid.m_flying = name == "Dragon" || name == "Hatchling";
        humanoid.m_defaultItems = new[]
        {
            MakeItem(name + "_attack", ItemDrop.ItemData.ItemType.OneHandedWeapon, Skills.SkillType.None,
                Mathf.Min(role, 5f) * (6f + 12f * tier), 1.5f + Mathf.Sqrt(role))
        };
        var ai = go.AddComponent<MonsterAI>();
        var drop = go.AddComponent<CharacterDrop>();
        GameObject trophy = ObjectDB.instance.GetItemPrefab("Trophy" + name) ?? ObjectDB.instance.GetItemPrefab("Trophy" + name + "Queen");
        // Every creature except the boss drops its trophy with the same 10% chance, whereas the
        // game sets the chance per creature. Only kinds whose trophy exists in ObjectDB drop one.
        // Boar finds TrophyBoar. Troll has none in the item list, so it drops nothing. The Dragon
        // falls back to TrophyDragonQueen and, as a boss, drops it every time.
        if (trophy != null) drop.m_drops.Add(new CharacterDrop.Drop { m_prefab = trophy, m_chance = role >= Boss ? 1f : 0.1f });
        if (name == "Wolf" || name == "Boar" || name == "Lox")
        {
            go.AddComponent<Tameable>();
            go.AddComponent<Procreation>();
        }
        if (role >= Boss)
        {
            humanoid.m_boss = true;
            humanoid.m_bossEvent = "boss_" + name.ToLowerInvariant();
            humanoid.m_defeatSetGlobalKey = "defeated_" + name.ToLowerInvariant();
            ai.m_spawnMessage = "The " + name.ToLowerInvariant() + " has come";
            ai.m_alertedMessage = "The " + name.ToLowerInvariant() + " has seen you";
            ai.m_deathMessage = "The " + name.ToLowerInvariant() + " is dead";
        }
        ZNetScene.instance.AddPrefab(go);
    }

    /// <summary>The skeleton the blood staff raises: armed with a bow or a sword, tameable, and leaving its bones when it falls.</summary>
    private static void SkeletonSummon()
    {
        GameObject go = Body("SkeletonSummon", 1.8f);
        var humanoid = go.AddComponent<Humanoid>();
        humanoid.m_name = "Skeleton";
        humanoid.m_faction = Character.Faction.Undead;
        humanoid.m_health = 60f;
        humanoid.m_randomWeapon = new[] { ObjectDB.instance.GetItemPrefab("skeleton_bow"), ObjectDB.instance.GetItemPrefab("skeleton_sword") };
        go.AddComponent<MonsterAI>();
        go.AddComponent<Tameable>();
        go.AddComponent<CharacterDrop>().m_drops.Add(new CharacterDrop.Drop { m_prefab = ObjectDB.instance.GetItemPrefab("BoneFragments") });
        ZNetScene.instance.AddPrefab(go);
        ObjectDB.instance.GetItemPrefab("StaffSkeleton").GetComponent<ItemDrop>().m_itemData.m_shared.m_attack
            .m_attackProjectile.GetComponent<SpawnAbility>().m_spawnPrefab = new[] { go };
    }

    private static void Events()
    {
        foreach (var (name, random, spawn) in s_events)
        {
            var ev = new RandomEvent { m_name = name, m_random = random };
            foreach (var (prefab, count) in spawn)
                ev.m_spawn.Add(new SpawnSystem.SpawnData
                {
                    m_prefab = ZNetScene.instance.GetPrefab(prefab), m_maxSpawned = count, m_groupSizeMax = Math.Min(count, 3)
                });
            RandEventSystem.instance.m_events.Add(ev);
        }
    }

    /// <summary>The flat ground: one terrain piece reaching past the edge of the world.</summary>
    private static void Ground()
    {
        // The whole world is one flat box collider whose top sits at GroundHeight and which is
        // 21000 units wide. This differs from Valheim, whose terrain is generated zone by zone
        // from WorldGenerator heights, with hills, sea and biomes. Nothing placed here ever meets
        // slopes or water.
        var go = new GameObject("Terrain");
        go.layer = LayerMask.NameToLayer("terrain");
        go.transform.position = new Vector3(0f, GroundHeight, 0f);
        var collider = go.AddComponent<Collider>();
        collider.size = new Vector3(21000f, 10f, 21000f);
        collider.center = new Vector3(0f, -5f, 0f);
        go.AddComponent<Heightmap>();
    }

    private static ZoneSystem.ZoneLocation Location(string name, GameObject prefab)
    {
        var location = new ZoneSystem.ZoneLocation { m_prefab = new SoftReference<GameObject>(name, prefab) };
        ZoneSystem.instance.m_locations.Add(location);
        return location;
    }

    /// <summary>The start temple: a ring of five standing stones round the spawn point.</summary>
    private static GameObject StartTemple()
    {
        GameObject go = Prefab("StartTemple");
        go.AddComponent<Location>();
        for (int i = 0; i < 5; i++)
        {
            GameObject stone = Mesh(go.transform, "stone" + i);
            stone.layer = LayerMask.NameToLayer("static_solid");
            stone.transform.localPosition = Quaternion.Euler(0f, i * 72f, 0f) * new Vector3(0f, 0f, 6f);
            Box<MeshCollider>(stone, new Vector3(1.2f, 2.5f, 1.2f));
        }
        return go;
    }

    /// <summary>The meadows rune stone site: the stone ("RuneStone_Meadows") with its "Model" and "Point light".</summary>
    private static GameObject RuneStoneSite()
    {
        GameObject go = Prefab("Runestone_Meadows");
        go.AddComponent<Location>();
        var stone = new GameObject("RuneStone_Meadows");
        stone.transform.SetParent(go.transform, false);
        stone.AddComponent<RuneStone>();
        GameObject model = Mesh(stone.transform, "Model");
        model.layer = LayerMask.NameToLayer("static_solid");
        Box<MeshCollider>(model, new Vector3(1.6f, 3f, 0.8f));
        var light = new GameObject("Point light");
        light.transform.SetParent(stone.transform, false);
        light.transform.localPosition = new Vector3(0f, 2f, 0.6f);
        light.AddComponent<Light>().color = new Color(0.6f, 0.8f, 1f);
        return go;
    }

    private static GameObject PlayerPrefab()
    {
        GameObject go = Body("Player", 1.8f);
        var player = go.AddComponent<Player>();
        player.m_name = "Viking";
        player.m_faction = Character.Faction.Players;
        player.m_unarmedWeapon = MakeItem("PlayerUnarmed", ItemDrop.ItemData.ItemType.TwoHandedWeapon, Skills.SkillType.Unarmed, 6f)
            .GetComponent<ItemDrop>();
        go.AddComponent<PlayerController>();
        var hand = new GameObject("RightHand");
        hand.transform.SetParent(go.transform, false);
        hand.transform.localPosition = new Vector3(0.3f, 1.2f, 0.2f);
        go.AddComponent<VisEquipment>().m_rightHand = hand.transform;
        // The player's Animator gets only bare trigger parameters built from the item attacks, not
        // the game's authored animator controller. These triggers are made after every item is in
        // ObjectDB, so each attack name an item can fire exists on the body.
        go.AddComponent<Animator>().parameters = AttackTriggers();
        ZNetScene.instance.AddPrefab(go);
        return go;
    }

    /// <summary>The body's animation triggers: one for every attack of every item, one per step of a chain.</summary>
    private static AnimatorControllerParameter[] AttackTriggers()
    {
        var names = new List<string>();
        foreach (GameObject item in ObjectDB.instance.m_items)
        {
            ItemDrop.ItemData.SharedData shared = item.GetComponent<ItemDrop>().m_itemData.m_shared;
            foreach (Attack attack in new[] { shared.m_attack, shared.m_secondaryAttack })
            {
                if (attack.m_attackAnimation.Length == 0) continue;
                int steps = Math.Max(attack.m_attackChainLevels, attack.m_attackRandomAnimations);
                if (steps <= 1) names.Add(attack.m_attackAnimation);
                else for (int i = 0; i < steps; i++) names.Add(attack.m_attackAnimation + i);
            }
        }
        return names.Distinct().Select(n => new AnimatorControllerParameter { name = n, type = AnimatorControllerParameterType.Trigger }).ToArray();
    }

    /// <summary>Removes a played effect after a while, as effects end by themselves.</summary>
    private sealed class EffectLifetime : MonoBehaviour
    {
        public float m_ttl = 3f;
        private float m_age;

        private void Update()
        {
            m_age += Time.deltaTime;
            if (m_age >= m_ttl) Object.Destroy(gameObject);
        }
    }
}
