// Stand-in for the game's world objects: building pieces (Piece, with who built it), their health
// (WearNTear), crafting stations, portals, beds (no sleep with enemies nearby), trees, logs and rocks
// (hurt only by chop / pickaxe damage from a good enough tool), and the marker components for static
// targets, tomb stones and rune stones.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Piece : MonoBehaviour
{
    private static readonly List<Piece> s_allPieces = new List<Piece>();

    private long m_creator;

    private void Awake() => s_allPieces.Add(this);

    private void OnDestroy() => s_allPieces.Remove(this);

    public void SetCreator(long uid) => m_creator = uid;

    public bool IsPlacedByPlayer() => m_creator != 0L;

    public static void GetAllPiecesInRadius(Vector3 p, float radius, List<Piece> pieces)
    {
        foreach (Piece piece in s_allPieces)
        {
            if (Vector3.Distance(piece.transform.position, p) <= radius) pieces.Add(piece);
        }
    }
}

/// <summary>A building part's health: hits lower what is left of it, kept on its ZDO, and at zero the part is removed.</summary>
public class WearNTear : MonoBehaviour, IDestructible
{
    /// <summary>The part's full health.</summary>
    public float m_health = 100f;

    private ZNetView m_nview;

    private void Awake() => m_nview = GetComponent<ZNetView>();

    public void Damage(HitData hit)
    {
        if (!m_nview.IsValid()) return;
        RPC_Damage(m_nview.GetZDO().GetOwner(), hit);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_Damage(long sender, HitData hit)
    {
        if (!m_nview.IsOwner()) return;
        float health = m_nview.GetZDO().GetFloat(ZDOVars.s_health, m_health);
        float damage = hit.GetTotalDamage();
        if (health <= 0f || damage <= 0f) return;
        m_nview.GetZDO().Set(ZDOVars.s_health, health - damage);
        if (health - damage <= 0f) Removal.Remove(gameObject);
    }
}

public class CraftingStation : MonoBehaviour
{
}

public class TeleportWorld : MonoBehaviour
{
}

public class StaticTarget : MonoBehaviour
{
}

public class TombStone : MonoBehaviour
{
}

public class RuneStone : MonoBehaviour
{
}

public class Bed : MonoBehaviour, Hoverable, Interactable
{
    public string GetHoverText() => "Bed\n[Use] Sleep";

    public string GetHoverName() => "Bed";

    public bool Interact(Humanoid human, bool repeat, bool alt)
    {
        if (repeat || !(human is Player player) || !CheckEnemies(player)) return false;
        player.Message(MessageHud.MessageType.Center, "You lie down to sleep.");
        return true;
    }

    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;

    /// <summary>False, with a message, while a living enemy is within 10 m of the player.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CheckEnemies(Player human)
    {
        foreach (Character character in Character.GetAllCharacters())
        {
            if (character.IsDead() || !BaseAI.IsEnemy(human, character) ||
                Vector3.Distance(character.transform.position, human.transform.position) > 10f) continue;
            human.Message(MessageHud.MessageType.Center, "You cannot sleep with enemies nearby.");
            return false;
        }
        return true;
    }
}

public class TreeBase : MonoBehaviour, IDestructible
{
    public float m_health = 100f;
    public int m_minToolTier;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit) => m_health = Removal.Chop(gameObject, m_health, m_minToolTier, hit, hit.m_damage.m_chop);
}

public class TreeLog : MonoBehaviour, IDestructible
{
    public float m_health = 60f;
    public int m_minToolTier;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit) => m_health = Removal.Chop(gameObject, m_health, m_minToolTier, hit, hit.m_damage.m_chop);
}

public class MineRock : MonoBehaviour, IDestructible
{
    public float m_health = 100f;
    public int m_minToolTier;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit) => m_health = Removal.Chop(gameObject, m_health, m_minToolTier, hit, hit.m_damage.m_pickaxe);
}

public class MineRock5 : MonoBehaviour, IDestructible
{
    public float m_health = 200f;
    public int m_minToolTier;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit) => m_health = Removal.Chop(gameObject, m_health, m_minToolTier, hit, hit.m_damage.m_pickaxe);
}

/// <summary>What trees, logs, rocks and building parts share: taking tool damage and going away at zero health.</summary>
internal static class Removal
{
    /// <summary>The health left after the tool damage, which counts only from a tool of the minimum tier or better.</summary>
    internal static float Chop(GameObject target, float health, int minToolTier, HitData hit, float toolDamage)
    {
        if (health <= 0f || hit.m_toolTier < minToolTier || toolDamage <= 0f) return health;
        health -= toolDamage;
        if (health <= 0f) Remove(target);
        return health;
    }

    internal static void Remove(GameObject target)
    {
        if (ZNetScene.instance != null && target.GetComponent<ZNetView>() != null) ZNetScene.instance.Destroy(target);
        else UnityEngine.Object.Destroy(target);
    }
}
