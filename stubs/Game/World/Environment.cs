// Stand-in for the game's weather, time of day and random events (EnvMan, EnvSetup, RandEventSystem,
// RandomEvent, SpawnSystem). The day runs with the network time; the current environment is the one a running
// event (or a patch of GetEnvOverride) asks for, else the default one. On the server an event is tried every
// m_eventInterval seconds through StartRandomEvent.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class EnvSetup
{
    public string m_name = "";
    public bool m_default;
    public Color m_ambColorNight = new Color(0.2f, 0.22f, 0.3f);
    public Color m_fogColorNight = new Color(0.15f, 0.17f, 0.22f);
    public Color m_fogColorSunNight = new Color(0.3f, 0.3f, 0.4f);
    public Color m_sunColorNight = new Color(0.4f, 0.45f, 0.6f);
    public float m_lightIntensityNight = 0.2f;
    public float m_fogDensityNight = 0.03f;
}

public class EnvMan : MonoBehaviour
{
    public static EnvMan instance;

    public long m_dayLengthSec = 1200L;
    public List<EnvSetup> m_environments = new List<EnvSetup>();

    private EnvSetup m_currentEnv;

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    private void Update()
    {
        string forced = RandEventSystem.instance != null ? RandEventSystem.instance.GetEnvOverride() : "";
        EnvSetup env = string.IsNullOrEmpty(forced) ? null : GetEnv(forced);
        m_currentEnv = env ?? m_environments.Find(e => e.m_default) ?? (m_environments.Count > 0 ? m_environments[0] : null);
    }

    private EnvSetup GetEnv(string name) => m_environments.Find(e => e.m_name == name);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public EnvSetup GetCurrentEnvironment() => m_currentEnv;
}

public class RandomEvent
{
    public string m_name = "";
    public bool m_enabled = true;
    /// <summary>May be picked by StartRandomEvent (otherwise it only runs when started by name).</summary>
    public bool m_random = true;
    public float m_duration = 60f;
    public string m_forceMusic = "";
    public string m_forceEnvironment = "";
    public List<SpawnSystem.SpawnData> m_spawn = new List<SpawnSystem.SpawnData>();
    public Vector3 m_pos;
    public float m_time;
}

public class RandEventSystem : MonoBehaviour
{
    public static RandEventSystem instance;

    public List<RandomEvent> m_events = new List<RandomEvent>();
    /// <summary>Seconds between tries for a random event; the world's event rate scales how often.</summary>
    public float m_eventInterval = 600f;

    private RandomEvent m_activeEvent;
    private float m_eventTimer;

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    private void Update()
    {
        if (m_activeEvent != null)
        {
            m_activeEvent.m_time += Time.deltaTime;
            if (m_activeEvent.m_time >= m_activeEvent.m_duration) SetRandomEvent(null, Vector3.zero);
        }
        if (ZNet.instance == null || !ZNet.instance.IsServer() || Game.m_eventRate <= 0f) return;
        m_eventTimer += Time.deltaTime * Game.m_eventRate;
        if (m_eventTimer < m_eventInterval) return;
        m_eventTimer = 0f;
        StartRandomEvent();
    }

    public RandomEvent GetActiveEvent() => m_activeEvent;

    /// <summary>Starts one of the random events at the local player, unless one is running.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StartRandomEvent()
    {
        if (m_activeEvent != null) return;
        List<RandomEvent> candidates = m_events.FindAll(e => e.m_enabled && e.m_random);
        if (candidates.Count == 0) return;
        RandomEvent ev = candidates[Random.Range(0, candidates.Count)];
        SetRandomEvent(ev, Player.m_localPlayer != null ? Player.m_localPlayer.transform.position : Vector3.zero);
    }

    /// <summary>Makes the event the running one at that position (null ends the running one).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetRandomEvent(RandomEvent ev, Vector3 pos)
    {
        m_activeEvent = ev;
        if (ev == null) return;
        ev.m_pos = pos;
        ev.m_time = 0f;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetMusicOverride() => m_activeEvent != null ? m_activeEvent.m_forceMusic : "";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetEnvOverride() => m_activeEvent != null ? m_activeEvent.m_forceEnvironment : "";
}

public static class SpawnSystem
{
    public class SpawnData
    {
        public GameObject m_prefab;
        public bool m_enabled = true;
        public int m_maxSpawned = 1;
        public float m_spawnInterval = 4f;
        public int m_groupSizeMax = 1;
    }

    /// <summary>The chance (in percent) that a creature spawned at that position comes a level higher.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static float GetLevelUpChance(Vector3 position, float levelUpChance) => levelUpChance;
}
