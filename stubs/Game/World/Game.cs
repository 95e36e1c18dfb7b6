// Stand-in for the game's small global services: the stable string hash, the log, the version string, text
// localisation, the game-rate settings, the spawn of the local player and the (never playing) cutscene manager.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class StringExtensionMethods
{
    /// <summary>A hash of the characters alone, the same in every run and process (unlike string.GetHashCode).</summary>
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            int hash = (int)2166136261;
            foreach (char c in str) hash = (hash ^ c) * 16777619;
            return hash;
        }
    }
}

public static class ZLog
{
    public static void Log(object o) => System.Console.WriteLine(o);

    public static void LogWarning(object o) => System.Console.WriteLine("Warning: " + o);
}

public static class Version
{
    /// <summary>The stand-in world's own version; with a build suffix on request.</summary>
    public static string GetVersionString(bool withBuild) => withBuild ? "0.1.0-standin" : "0.1.0";
}

/// <summary>Replaces $tokens by their text; a token without a text stays as it is.</summary>
public class Localization
{
    public static Localization instance = new Localization();

    public readonly Dictionary<string, string> m_translations = new Dictionary<string, string>
    {
        { "KEY_Use", "E" }
    };

    public string Localize(string text)
    {
        if (string.IsNullOrEmpty(text)) return text;
        var result = new StringBuilder();
        int i = 0;
        while (i < text.Length)
        {
            if (text[i] != '$')
            {
                result.Append(text[i++]);
                continue;
            }
            int end = i + 1;
            while (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_')) end++;
            string token = text.Substring(i + 1, end - i - 1);
            result.Append(m_translations.TryGetValue(token, out string word) ? word : text.Substring(i, end - i));
            i = end;
        }
        return result.ToString();
    }
}

public class Game : MonoBehaviour
{
    public static Game instance;
    /// <summary>World setting: how much eitr things cost and give (1 = normal).</summary>
    public static float m_eitrRate = 1f;
    /// <summary>World setting: how often random events come (0 = never).</summary>
    public static float m_eventRate = 1f;

    private void Awake() => instance = this;

    /// <summary>Spawns the local player into the running world: it wakes now, on the first frame.</summary>
    private void Start()
    {
        if (Player.m_localPlayer != null) Player.m_localPlayer.gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}

/// <summary>There are no cutscenes in the stand-in world.</summary>
public static class CinematicsManager
{
    public static bool IsPlaying() => false;
}
