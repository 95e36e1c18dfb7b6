// Stand-in for the game's network (ZNet, ZNetPeer, ZRpc, ZRoutedRpc). One process is the server and the local
// client, so nothing crosses a wire: calls are delivered at once, in process, to the registered handlers,
// with their arguments packed into a ZPackage and read back out. A peer is a loopback connection.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ZNet : MonoBehaviour
{
    public static ZNet instance;

    private static long s_uid;
    /// <summary>This process is the server (it always is in the stand-in world).</summary>
    public bool m_isServer = true;

    private readonly List<ZNetPeer> m_peers = new List<ZNetPeer>();
    private double m_netTime;

    /// <summary>This session's id: its ZDOs carry it, and routed calls name it as the sender.</summary>
    public static long GetUID() => s_uid;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        instance = this;
        s_uid = new System.Random().NextInt64(1L, long.MaxValue);
        new ZDOMan(s_uid);
        new ZRoutedRpc();
    }

    private void OnDestroy()
    {
        if (instance != this) return;
        instance = null;
        ZDOMan.instance = null;
        ZRoutedRpc.instance = null;
    }

    private void Update() => m_netTime += Time.deltaTime;

    public bool IsServer() => m_isServer;


    /// <summary>Connects a peer with that id over a loopback connection; see OnNewConnection.</summary>
    public ZNetPeer Connect(long uid)
    {
        var peer = new ZNetPeer(new ZRpc(), uid);
        OnNewConnection(peer);
        return peer;
    }

    /// <summary>A connection came up: the peer joins the peer list.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnNewConnection(ZNetPeer peer)
    {
        m_peers.Add(peer);
    }

    public List<ZNetPeer> GetPeers() => m_peers;

    /// <summary>The connection to the server; none on the server itself.</summary>
    public ZNetPeer GetServerPeer() => m_isServer || m_peers.Count == 0 ? null : m_peers[0];

    /// <summary>The ZDOs of the players' characters.</summary>
    public List<ZDO> GetAllCharacterZDOS()
    {
        var result = new List<ZDO>();
        foreach (Player player in Player.GetAllPlayers())
        {
            ZNetView view = player.GetComponent<ZNetView>();
            if (view != null && view.IsValid()) result.Add(view.GetZDO());
        }
        return result;
    }

    /// <summary>World time in seconds; it runs with the frames.</summary>
    public double GetTimeSeconds() => m_netTime;

    public DateTime GetTime() => new DateTime((long)(m_netTime * TimeSpan.TicksPerSecond));

    public void SetNetTime(double time) => m_netTime = time;
}

public class ZNetPeer
{
    public ZRpc m_rpc;
    public long m_uid;
    /// <summary>The ZDO of the peer's player character.</summary>
    public ZDOID m_characterID = ZDOID.None;

    public ZNetPeer(ZRpc rpc, long uid)
    {
        m_rpc = rpc;
        m_uid = uid;
    }
}

/// <summary>Calls over one connection. The stand-in connection is a loopback: a call comes out at its own end.</summary>
public class ZRpc
{
    private readonly Dictionary<int, (string Name, Action<ZRpc, ZPackage> Handler)> m_functions =
        new Dictionary<int, (string, Action<ZRpc, ZPackage>)>();

    public void Register(string name, Action<ZRpc, ZPackage> f) => m_functions[name.GetStableHashCode()] = (name, f);

    public void Invoke(string method, params object[] parameters)
    {
        if (!m_functions.TryGetValue(method.GetStableHashCode(), out var function)) return;
        RpcArgs.Call(function.Name, function.Handler, this, RpcArgs.Pack(parameters));
    }
}

/// <summary>
/// Calls routed to a peer (0 = everybody), either to a handler registered here by name or, with a ZDOID, to
/// the handler the object of that ZDO registered on its ZNetView. Every peer lives in this process, so a call
/// is handled here, at once, with this session as the sender.
/// </summary>
public class ZRoutedRpc
{
    public static ZRoutedRpc instance;

    private readonly Dictionary<int, (string Name, Delegate Handler)> m_functions = new Dictionary<int, (string, Delegate)>();

    public ZRoutedRpc() => instance = this;

    public void Register<T>(string name, Action<long, T> f) => m_functions[name.GetStableHashCode()] = (name, f);

    public void InvokeRoutedRPC(long targetPeerID, string methodName, params object[] parameters) =>
        InvokeRoutedRPC(targetPeerID, ZDOID.None, methodName, parameters);

    public void InvokeRoutedRPC(long targetPeerID, ZDOID targetZDO, string methodName, params object[] parameters)
    {
        if (!Reaches(targetPeerID)) return;
        ZPackage package = RpcArgs.Pack(parameters);
        long sender = ZNet.GetUID();
        if (targetZDO.IsNone())
        {
            if (m_functions.TryGetValue(methodName.GetStableHashCode(), out var function))
                RpcArgs.Call(function.Name, function.Handler, sender, package);
            return;
        }
        GameObject target = ZNetScene.instance != null ? ZNetScene.instance.FindInstance(targetZDO) : null;
        if (target != null) target.GetComponent<ZNetView>()?.HandleRoutedRPC(sender, methodName, package);
    }

    /// <summary>Everybody, this session, or a connected peer (all of them are in this process).</summary>
    private static bool Reaches(long target)
    {
        if (target == 0L || target == ZNet.GetUID()) return true;
        if (ZNet.instance == null) return false;
        foreach (ZNetPeer peer in ZNet.instance.GetPeers())
            if (peer.m_uid == target) return true;
        return false;
    }
}
