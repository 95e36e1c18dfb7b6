// Stand-in for the game's ZNetScene: the registry of networked prefabs (by name hash) and of the live object of
// each ZDO. Every frame it builds the object of each ZDO that has none yet (from its prefab), removes objects
// whose ZDO is gone, and keeps object and ZDO positions in step.
using System.Collections.Generic;
using UnityEngine;

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;

    public List<GameObject> m_prefabs = new List<GameObject>();
    public Dictionary<int, GameObject> m_namedPrefabs = new Dictionary<int, GameObject>();

    private readonly Dictionary<ZDO, ZNetView> m_instances = new Dictionary<ZDO, ZNetView>();

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    /// <summary>Adds a prefab under its name.</summary>
    public void AddPrefab(GameObject prefab)
    {
        if (!m_prefabs.Contains(prefab)) m_prefabs.Add(prefab);
        m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
    }

    public GameObject GetPrefab(string name) => GetPrefab(name.GetStableHashCode());

    public GameObject GetPrefab(int hash) => m_namedPrefabs.TryGetValue(hash, out GameObject prefab) ? prefab : null;

    /// <summary>The live object of the ZDO with that id, or null.</summary>
    public GameObject FindInstance(ZDOID id)
    {
        ZDO zdo = ZDOMan.instance?.GetZDO(id);
        return zdo != null && m_instances.TryGetValue(zdo, out ZNetView view) && view ? view.gameObject : null;
    }

    /// <summary>Removes a networked object from the world: its ZDO at once, the object at the end of the frame.</summary>
    public void Destroy(GameObject go)
    {
        if (!go) return;
        ZNetView view = go.GetComponent<ZNetView>();
        ZDO zdo = view != null ? view.GetZDO() : null;
        if (zdo != null)
        {
            m_instances.Remove(zdo);
            ZDOMan.instance?.DestroyZDO(zdo);
        }
        Object.Destroy(go);
    }

    internal void AddInstance(ZDO zdo, ZNetView view) => m_instances[zdo] = view;

    /// <summary>An object of this session went away: in the one-process world its ZDO goes with it.</summary>
    internal void OnViewDestroyed(ZNetView view)
    {
        ZDO zdo = view.GetZDO();
        if (!m_instances.TryGetValue(zdo, out ZNetView known) || !ReferenceEquals(known, view)) return;
        m_instances.Remove(zdo);
        if (zdo.IsOwner()) ZDOMan.instance?.DestroyZDO(zdo);
    }

    private void Update()
    {
        if (ZDOMan.instance == null) return;
        RemoveOrphans();
        CreateObjects();
        SyncPositions();
    }

    private void RemoveOrphans()
    {
        var gone = new List<ZDO>();
        foreach (KeyValuePair<ZDO, ZNetView> pair in m_instances)
            if (ZDOMan.instance.GetZDO(pair.Key.m_uid) != pair.Key || !pair.Value) gone.Add(pair.Key);
        foreach (ZDO zdo in gone)
        {
            ZNetView view = m_instances[zdo];
            m_instances.Remove(zdo);
            if (view) Object.Destroy(view.gameObject);
        }
    }

    /// <summary>Builds the object of each ZDO that has none and whose prefab is a networked one.</summary>
    private void CreateObjects()
    {
        foreach (ZDO zdo in ZDOMan.instance.GetAll())
        {
            if (m_instances.ContainsKey(zdo)) continue;
            GameObject prefab = GetPrefab(zdo.GetPrefab());
            if (prefab == null || !prefab.activeSelf || prefab.GetComponent<ZNetView>() == null) continue;
            bool wasDisabled = ZNetView.m_forceDisableInit;
            ZNetView.m_forceDisableInit = false;
            ZNetView.s_initZDO = zdo;
            try
            {
                Object.Instantiate(prefab, zdo.GetPosition(), zdo.GetRotation());
            }
            finally
            {
                ZNetView.s_initZDO = null;
                ZNetView.m_forceDisableInit = wasDisabled;
            }
        }
    }

    /// <summary>
    /// A ZDO moved by a caller (SetPosition) moves its object; otherwise the object's own movement is written
    /// to its ZDO.
    /// </summary>
    private void SyncPositions()
    {
        foreach (KeyValuePair<ZDO, ZNetView> pair in m_instances)
        {
            ZDO zdo = pair.Key;
            Transform t = pair.Value.transform;
            if (zdo.GetPosition() != pair.Value.m_syncedPosition)
            {
                t.position = zdo.GetPosition();
                t.rotation = zdo.GetRotation();
            }
            else
            {
                zdo.SetPosition(t.position);
                zdo.SetRotation(t.rotation);
            }
            pair.Value.m_syncedPosition = zdo.GetPosition();
        }
    }
}
