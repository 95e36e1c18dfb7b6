// Stand-in for the game's world layout (ZoneSystem, Location, Heightmap, WorldGenerator). The ground is the
// terrain objects (a Heightmap with a Collider): flat, at the top of their collider. Locations are prefabs
// placed by SpawnLocation. Biomes lie in rings around the world's centre (see WorldGenerator.GetBiome).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SoftReferenceableAssets;
using UnityEngine;

public class ZoneSystem : MonoBehaviour
{
    public enum SpawnMode
    {
        /// <summary>The location's objects are networked (they get ZDOs).</summary>
        Full,
        /// <summary>The location's objects stay local to this process.</summary>
        Ghost
    }

    /// <summary>A kind of location the world can place, with its prefab.</summary>
    public class ZoneLocation
    {
        public SoftReference<GameObject> m_prefab;
    }

    /// <summary>A placed location.</summary>
    public struct LocationInstance
    {
        public ZoneLocation m_location;
        public Vector3 m_position;
    }

    public static ZoneSystem instance;

    public float m_waterLevel = 30f;
    public List<ZoneLocation> m_locations = new List<ZoneLocation>();
    public List<LocationInstance> m_locationInstances = new List<LocationInstance>();
    /// <summary>World progress flags (e.g. bosses beaten).</summary>
    public HashSet<string> m_globalKeys = new HashSet<string>();

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    /// <summary>The height of the ground under the point; false where there is no terrain.</summary>
    public bool GetGroundHeight(Vector3 p, out float height)
    {
        foreach (Heightmap heightmap in Heightmap.s_heightmaps)
            if (heightmap.GetHeight(p, out height)) return true;
        height = 0f;
        return false;
    }

    /// <summary>
    /// Places a copy of the location's prefab (its objects networked or, as ghosts, local), optionally set on the
    /// ground, records it, and adds it to the spawned list when one is given.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public GameObject SpawnLocation(ZoneLocation location, int seed, Vector3 pos, Quaternion rot, SpawnMode mode,
        List<GameObject> spawned, bool onGround)
    {
        if (onGround && GetGroundHeight(pos, out float ground)) pos.y = ground;
        location.m_prefab.Load();
        bool wasDisabled = ZNetView.m_forceDisableInit;
        ZNetView.m_forceDisableInit = mode == SpawnMode.Ghost;
        try
        {
            GameObject go = Instantiate(location.m_prefab.Asset, pos, rot);
            go.name = location.m_prefab.Name;
            m_locationInstances.Add(new LocationInstance { m_location = location, m_position = pos });
            spawned?.Add(go);
            return go;
        }
        finally
        {
            ZNetView.m_forceDisableInit = wasDisabled;
            location.m_prefab.Release();
        }
    }

    /// <summary>The placed location of that name nearest to the point.</summary>
    public bool FindClosestLocation(string name, Vector3 point, out LocationInstance closest)
    {
        closest = default;
        float best = float.MaxValue;
        foreach (LocationInstance placed in m_locationInstances)
        {
            float distance = Vector3.Distance(placed.m_position, point);
            if (placed.m_location.m_prefab.Name != name || distance >= best) continue;
            best = distance;
            closest = placed;
        }
        return best < float.MaxValue;
    }
}

/// <summary>Marks the root of a placed location.</summary>
public class Location : MonoBehaviour
{
    /// <summary>A location has nothing of its own to set up in the stand-in world.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
    }
}

/// <summary>A piece of terrain: flat ground at the top of the object's collider.</summary>
public class Heightmap : MonoBehaviour
{
    public enum Biome
    {
        None,
        Meadows,
        BlackForest,
        Swamp,
        Mountain,
        Plains,
        Mistlands,
        AshLands,
        DeepNorth,
        Ocean
    }

    internal static readonly List<Heightmap> s_heightmaps = new List<Heightmap>();

    private Collider m_collider;

    private void Awake()
    {
        m_collider = GetComponent<Collider>();
        s_heightmaps.Add(this);
    }

    private void OnDestroy() => s_heightmaps.Remove(this);

    /// <summary>The ground height at the point, when the point lies over this piece.</summary>
    public bool GetHeight(Vector3 p, out float height)
    {
        height = 0f;
        if (m_collider == null) return false;
        Bounds bounds = m_collider.bounds;
        if (p.x < bounds.min.x || p.x > bounds.max.x || p.z < bounds.min.z || p.z > bounds.max.z) return false;
        height = bounds.max.y;
        return true;
    }
}

/// <summary>
/// The world's biomes: rings around the centre, 1500 m wide (Meadows, Black Forest, Swamp, Mountain, Plains,
/// Mistlands); beyond 9000 m the Ash Lands to the south and the Deep North to the north; ocean past 10500 m.
/// </summary>
public class WorldGenerator
{
    public static WorldGenerator instance;

    private static readonly Heightmap.Biome[] s_rings =
    {
        Heightmap.Biome.Meadows, Heightmap.Biome.BlackForest, Heightmap.Biome.Swamp,
        Heightmap.Biome.Mountain, Heightmap.Biome.Plains, Heightmap.Biome.Mistlands
    };

    public WorldGenerator() => instance = this;

    public Heightmap.Biome GetBiome(Vector3 point)
    {
        float distance = new Vector2(point.x, point.z).magnitude;
        int ring = (int)(distance / 1500f);
        if (ring < s_rings.Length) return s_rings[ring];
        if (distance > 10500f) return Heightmap.Biome.Ocean;
        return point.z < 0f ? Heightmap.Biome.AshLands : Heightmap.Biome.DeepNorth;
    }
}
