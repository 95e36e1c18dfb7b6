/*
 * Answers siege questions from world state. SiegeTier maps the biome at a point to a tier from 0
 * (Meadows) to 7 (DeepNorth). SiegeOccupied tests for nearby character ZDOs. ProgressTier reads
 * the world's global keys. RaiderState and RaiderOccupied follow a raider's stored anchor ZDOID to
 * the ZDO of its wave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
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
        internal static int SiegeTier(Vector3 pos)
        {
            switch (WorldGenerator.instance.GetBiome(pos))
            {
                case Heightmap.Biome.Meadows: return 0;
                case Heightmap.Biome.BlackForest: return 1;
                case Heightmap.Biome.Swamp: return 2;
                case Heightmap.Biome.Mountain: return 3;
                case Heightmap.Biome.Plains: return 4;
                case Heightmap.Biome.Mistlands: return 5;
                case Heightmap.Biome.AshLands: return 6;
                case Heightmap.Biome.DeepNorth: return 7;
                // Any biome not listed, including none, is treated as the middle tier 3.
                default: return 3;
            }
        }

        internal static bool SiegeOccupied(Vector3 pos)
        {
            // Without a ZNet instance nothing counts as occupied; the test is strict, so a ZDO
            // exactly 100 units away does not count.
            return ZNet.instance != null &&
                ZNet.instance.GetAllCharacterZDOS().Any(z =>
                    Vector3.Distance(z.GetPosition(), pos) < 100f);
        }

        internal static int ProgressTier()
        {
            // If the reflected accessor is missing or yields no HashSet, keys is null and the tier
            // is 0.
            HashSet<string> keys = WorldGlobalKeys?.GetValue(ZoneSystem.instance)
                as HashSet<string>;
            return keys == null ? 0 : SiegeRules.ProgressTier(keys.Contains);
        }

        // The wave this raider belongs to, or nothing if that wave is gone or
        // belongs to another run.
        internal static SiegeState RaiderState(ZDO raider)
        {
            if (raider == null)
            {
                return null;
            }

            ZDOID anchor = raider.GetZDOID(SiegeAnchor);
            SiegeState state = ReadSiege(ZDOMan.instance.GetZDO(anchor));
            // A raider whose stored run string differs from the wave's Run (a missing run reads as
            // empty) is treated as orphaned and yields null.
            return state != null && state.Run == raider.GetString(SiegeRun, "") ? state : null;
        }

        private static bool RaiderOccupied(ZDO raider)
        {
            // Unlike RaiderState there is no null check on raider, so callers must pass a live
            // ZDO.
            ZDO anchor = ZDOMan.instance.GetZDO(raider.GetZDOID(SiegeAnchor));
            return anchor != null && SiegeOccupied(anchor.GetPosition());
        }
    }
}
