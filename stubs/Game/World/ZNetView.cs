// Stand-in for the game's ZNetView: ties a networked object to its ZDO and carries the calls routed to it.
// On Awake it takes the ZDO that ZNetScene is building the object for, or makes a new one owned by this
// session (unless network init is switched off, e.g. for prefab templates and local copies).
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZNetView : MonoBehaviour
{
    /// <summary>While set, new objects get no ZDO (they stay local).</summary>
    public static bool m_forceDisableInit;
    /// <summary>The ZDO that ZNetScene hands to the object it is instantiating for it.</summary>
    internal static ZDO s_initZDO;

    public bool m_persistent;
    public bool m_distant;
    public ZDO.ObjectType m_type;
    public bool m_syncInitialScale;

    private ZDO m_zdo;
    private readonly Dictionary<int, (string Name, Delegate Handler)> m_functions = new Dictionary<int, (string, Delegate)>();
    /// <summary>The position last written to or read from the ZDO (see ZNetScene's sync).</summary>
    internal Vector3 m_syncedPosition;

    private void Awake()
    {
        if (m_forceDisableInit || ZDOMan.instance == null) return;
        if (s_initZDO != null)
        {
            m_zdo = s_initZDO;
            s_initZDO = null;
        }
        else
        {
            m_zdo = ZDOMan.instance.CreateNewZDO(transform.position, GetPrefabName(gameObject).GetStableHashCode());
            m_zdo.Persistent = m_persistent;
            m_zdo.SetRotation(transform.rotation);
        }
        m_syncedPosition = m_zdo.GetPosition();
        if (ZNetScene.instance != null) ZNetScene.instance.AddInstance(m_zdo, this);
    }

    private void OnDestroy()
    {
        if (m_zdo != null && ZNetScene.instance != null) ZNetScene.instance.OnViewDestroyed(this);
    }

    /// <summary>The prefab an object was made from: its name up to the first "(", as in "Wolf(Clone)".</summary>
    public static string GetPrefabName(GameObject go)
    {
        string name = go.name;
        int cut = name.IndexOf('(');
        return (cut < 0 ? name : name.Substring(0, cut)).Trim();
    }

    public ZDO GetZDO() => m_zdo;

    /// <summary>The object has a ZDO that is still in the world.</summary>
    public bool IsValid() => m_zdo != null && ZDOMan.instance != null && ZDOMan.instance.GetZDO(m_zdo.m_uid) == m_zdo;

    public bool IsOwner() => IsValid() && m_zdo.IsOwner();

    public void Register(string name, Action<long> f) => Add(name, f);
    public void Register<T>(string name, Action<long, T> f) => Add(name, f);
    public void Register<T, U>(string name, Action<long, T, U> f) => Add(name, f);
    public void Register<T, U, V>(string name, Action<long, T, U, V> f) => Add(name, f);
    public void Register<T, U, V, B>(string name, Action<long, T, U, V, B> f) => Add(name, f);

    private void Add(string name, Delegate f) => m_functions[name.GetStableHashCode()] = (name, f);

    /// <summary>Calls the method on the object's owner, routed by the object's ZDO.</summary>
    public void InvokeRPC(string method, params object[] parameters)
    {
        if (!IsValid() || ZRoutedRpc.instance == null) return;
        ZRoutedRpc.instance.InvokeRoutedRPC(m_zdo.GetOwner(), m_zdo.m_uid, method, parameters);
    }

    internal void HandleRoutedRPC(long sender, string method, ZPackage package)
    {
        if (m_functions.TryGetValue(method.GetStableHashCode(), out var function))
            RpcArgs.Call(function.Name, function.Handler, sender, package);
    }
}
