// Stand-in for the game's world data (ZDO, ZDOID, ZDOMan, ZDOVars, ZDOExtraData): each networked object's
// data is a ZDO, a key-value store (keys are names or their stable hashes) with an id, an owner, a prefab,
// a position and a rotation. ZDOMan holds every ZDO of the one-process world.
using System;
using System.Collections.Generic;
using UnityEngine;

public struct ZDOID : IEquatable<ZDOID>
{
    public static readonly ZDOID None = new ZDOID(0L, 0u);

    /// <summary>The session (peer) that made the ZDO.</summary>
    public long UserID;
    /// <summary>The number the session gave it.</summary>
    public uint ID;

    public ZDOID(long userID, uint id)
    {
        UserID = userID;
        ID = id;
    }

    public bool IsNone() => UserID == 0L && ID == 0u;

    public bool Equals(ZDOID other) => UserID == other.UserID && ID == other.ID;
    public override bool Equals(object obj) => obj is ZDOID other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(UserID, ID);
    public static bool operator ==(ZDOID a, ZDOID b) => a.Equals(b);
    public static bool operator !=(ZDOID a, ZDOID b) => !a.Equals(b);
    public override string ToString() => UserID + ":" + ID;
}

public class ZDO
{
    public enum ObjectType
    {
        Default
    }

    public ZDOID m_uid;
    /// <summary>Kept when the world is saved (the stand-in world is never saved).</summary>
    public bool Persistent;

    private long m_owner;
    private int m_prefab;
    private Vector3 m_position;
    private Quaternion m_rotation = Quaternion.identity;
    internal readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
    internal readonly Dictionary<int, int> m_ints = new Dictionary<int, int>();
    internal readonly Dictionary<int, long> m_longs = new Dictionary<int, long>();
    internal readonly Dictionary<int, string> m_strings = new Dictionary<int, string>();
    internal readonly Dictionary<int, Vector3> m_vec3s = new Dictionary<int, Vector3>();

    public ZDO(ZDOID id, Vector3 position)
    {
        m_uid = id;
        m_position = position;
    }

    public long GetOwner() => m_owner;
    public void SetOwner(long uid) => m_owner = uid;
    public bool IsOwner() => m_owner != 0L && m_owner == ZDOMan.GetSessionID();

    public int GetPrefab() => m_prefab;
    public void SetPrefab(int prefab) => m_prefab = prefab;

    public Vector3 GetPosition() => m_position;
    public void SetPosition(Vector3 pos) => m_position = pos;
    public Quaternion GetRotation() => m_rotation;
    public void SetRotation(Quaternion rot) => m_rotation = rot;

    public void Set(string name, float value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, int value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, long value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, bool value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, string value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, Vector3 value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, ZDOID id) => Set(name.GetStableHashCode(), id);

    public void Set(int hash, float value) => m_floats[hash] = value;
    public void Set(int hash, int value) => m_ints[hash] = value;
    public void Set(int hash, long value) => m_longs[hash] = value;
    public void Set(int hash, bool value) => m_ints[hash] = value ? 1 : 0;
    public void Set(int hash, string value) => m_strings[hash] = value ?? "";
    public void Set(int hash, Vector3 value) => m_vec3s[hash] = value;

    /// <summary>An id is kept as two longs, under the name's hash and the hash of name + "_u".</summary>
    public void Set(int hash, ZDOID id)
    {
        m_longs[hash] = id.UserID;
        m_longs[IdKey(hash)] = id.ID;
    }

    public float GetFloat(string name, float defaultValue = 0f) => GetFloat(name.GetStableHashCode(), defaultValue);
    public int GetInt(string name, int defaultValue = 0) => GetInt(name.GetStableHashCode(), defaultValue);
    public long GetLong(string name, long defaultValue = 0L) => GetLong(name.GetStableHashCode(), defaultValue);
    public bool GetBool(string name, bool defaultValue = false) => GetBool(name.GetStableHashCode(), defaultValue);
    public string GetString(string name, string defaultValue = "") => GetString(name.GetStableHashCode(), defaultValue);
    public Vector3 GetVec3(string name, Vector3 defaultValue) => GetVec3(name.GetStableHashCode(), defaultValue);
    public ZDOID GetZDOID(string name) => GetZDOID(name.GetStableHashCode());

    public float GetFloat(int hash, float defaultValue = 0f) => m_floats.TryGetValue(hash, out float v) ? v : defaultValue;
    public int GetInt(int hash, int defaultValue = 0) => m_ints.TryGetValue(hash, out int v) ? v : defaultValue;
    public long GetLong(int hash, long defaultValue = 0L) => m_longs.TryGetValue(hash, out long v) ? v : defaultValue;
    public bool GetBool(int hash, bool defaultValue = false) => m_ints.TryGetValue(hash, out int v) ? v != 0 : defaultValue;
    public string GetString(int hash, string defaultValue = "") => m_strings.TryGetValue(hash, out string v) ? v : defaultValue;
    public Vector3 GetVec3(int hash, Vector3 defaultValue) => m_vec3s.TryGetValue(hash, out Vector3 v) ? v : defaultValue;

    public ZDOID GetZDOID(int hash) =>
        m_longs.TryGetValue(hash, out long user) && m_longs.TryGetValue(IdKey(hash), out long id)
            ? new ZDOID(user, (uint)id)
            : ZDOID.None;

    private static int IdKey(int hash) => unchecked(hash * 31 + "_u".GetStableHashCode());

    public override string ToString() => "ZDO " + m_uid + " prefab " + m_prefab + " at " + m_position;
}

/// <summary>Every ZDO of the world, by id; this session makes new ones with its own ids.</summary>
public class ZDOMan
{
    public static ZDOMan instance;

    private readonly long m_sessionID;
    private uint m_nextUid = 1;
    private readonly Dictionary<ZDOID, ZDO> m_objectsByID = new Dictionary<ZDOID, ZDO>();

    public ZDOMan(long sessionID)
    {
        m_sessionID = sessionID;
        instance = this;
    }

    public static long GetSessionID() => instance != null ? instance.m_sessionID : 0L;

    /// <summary>A new ZDO of this session, owned by it.</summary>
    public ZDO CreateNewZDO(Vector3 position, int prefabHash)
    {
        var zdo = new ZDO(new ZDOID(m_sessionID, m_nextUid++), position);
        zdo.SetOwner(m_sessionID);
        zdo.SetPrefab(prefabHash);
        m_objectsByID.Add(zdo.m_uid, zdo);
        return zdo;
    }

    public ZDO GetZDO(ZDOID id) => !id.IsNone() && m_objectsByID.TryGetValue(id, out ZDO zdo) ? zdo : null;

    /// <summary>Removes the ZDO from the world; its object (if any) goes with it on the next scene pass.</summary>
    public void DestroyZDO(ZDO zdo)
    {
        if (zdo != null) m_objectsByID.Remove(zdo.m_uid);
    }

    /// <summary>A snapshot of every ZDO.</summary>
    internal List<ZDO> GetAll() => new List<ZDO>(m_objectsByID.Values);

    /// <summary>
    /// Adds the ZDOs of the named prefab to the list, a slice per call starting at index; true once the
    /// whole world has been scanned (index then starts over at 0).
    /// </summary>
    public bool GetAllZDOsWithPrefabIterative(string prefab, List<ZDO> zdos, ref int index)
    {
        const int slice = 400;
        int hash = prefab.GetStableHashCode();
        List<ZDO> all = GetAll();
        int end = Math.Min(all.Count, index + slice);
        for (int i = index; i < end; i++)
            if (all[i].GetPrefab() == hash) zdos.Add(all[i]);
        index = end;
        if (end < all.Count) return false;
        index = 0;
        return true;
    }
}

/// <summary>Hashes of the ZDO keys the game's own objects use.</summary>
public static class ZDOVars
{
    public static readonly int s_health = "health".GetStableHashCode();
    public static readonly int s_level = "level".GetStableHashCode();
    public static readonly int s_tamed = "tamed".GetStableHashCode();
    public static readonly int s_tameLastFeeding = "tameLastFeeding".GetStableHashCode();
    public static readonly int s_maxInstances = "maxInstances".GetStableHashCode();
    public static readonly int s_randomSkillFactor = "randomSkillFactor".GetStableHashCode();
}

/// <summary>Lookups over the values held by every ZDO.</summary>
public static class ZDOExtraData
{
    public enum Type
    {
        Float,
        Vec3,
        Int,
        Long,
        String
    }

    /// <summary>The ids of every ZDO holding a value of that kind under that key hash.</summary>
    public static List<ZDOID> GetAllZDOIDsWithHash(Type type, int hash)
    {
        var result = new List<ZDOID>();
        if (ZDOMan.instance == null) return result;
        foreach (ZDO zdo in ZDOMan.instance.GetAll())
        {
            bool has = type switch
            {
                Type.Float => zdo.m_floats.ContainsKey(hash),
                Type.Vec3 => zdo.m_vec3s.ContainsKey(hash),
                Type.Int => zdo.m_ints.ContainsKey(hash),
                Type.Long => zdo.m_longs.ContainsKey(hash),
                _ => zdo.m_strings.ContainsKey(hash)
            };
            if (has) result.Add(zdo.m_uid);
        }
        return result;
    }
}
