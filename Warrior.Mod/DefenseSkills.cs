/*
 * A damage-absorbing shelter status effect for defense skills, plus a short visual pulse. The
 * shelter stores its pool as a fraction of the wearer's max health. SetLevel sets that fraction
 * once, and OnDamaged spends it by scaling each incoming hit down by the share it absorbs. The
 * shelter ends when the pool is empty, when another barrier effect appears, or when its 6-second
 * timer runs out. The pulse follows an actor each frame and can draw a growing, fading arc to a
 * second character before it destroys itself.
 */
using System.IO;
using System.Linq;
using BepInEx;
using Jotunn.Configs;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;
using Warrior.Core;

namespace Warrior.Mod;

public sealed class DefenseShelter : StatusEffect
{
    public const string Key = "Oathbound_DefenseShelter";
    public static readonly int Hash = Key.GetStableHashCode();

    /// <summary>
    /// The pool is rebuilt from the fraction on every read, so it follows later max-health changes.
    /// For example, fraction 0.2 at 250 max HP gives 50.
    /// </summary>
    public float Remaining => _remainingFraction * Mathf.Max(0f, m_character.GetMaxHealth());
    public EffectList HitEffects = new();
    public EffectList BreakEffects = new();
    private float _remainingFraction;

    /// <summary>
    /// True while any OathWard, BloodWard or SE_Shield is present; in that case the shelter cannot
    /// be added, absorbs nothing and reports itself done.
    /// </summary>
    private static bool OtherBarrier(Character c) => c.GetSEMan().GetStatusEffects()
        .Any(s => s is OathWard || s is BloodWard || s is SE_Shield);

    public override bool CanAdd(Character c)
    {
        // The Hash check keeps a character to one shelter at a time.
        return !OtherBarrier(c) && !c.GetSEMan().HaveStatusEffect(Hash);
    }

    public override void SetLevel(int itemLevel, float skillLevel)
    {
        base.SetLevel(itemLevel, skillLevel);
        // The skillLevel argument is used as the pool fraction. A NaN or infinite value gives an
        // empty pool; any other value is clamped to [0, DefenseTree.PoolFraction(4, 80)].
        _remainingFraction = float.IsNaN(skillLevel) || float.IsInfinity(skillLevel)
            ? 0f : Mathf.Clamp(skillLevel, 0f, DefenseTree.PoolFraction(4, 80));
        // Assigned after base.SetLevel, so this 6-second lifetime is the one that remains.
        m_ttl = 6f;
    }

    public override void OnDamaged(HitData hit, Character attacker)
    {
        if (OtherBarrier(m_character)) return;
        float damage = hit.GetTotalDamage();
        // Zero, negative or non-finite hits are ignored, which also keeps the ratio below from
        // dividing by zero.
        if (damage <= 0f || float.IsNaN(damage) || float.IsInfinity(damage)) return;
        float absorbed = Mathf.Min(Remaining, damage);
        // The absorbed amount is removed as a share of current max HP, floored at zero. With zero
        // max HP the pool is emptied.
        _remainingFraction = m_character.GetMaxHealth() > 0f
            ? Mathf.Max(0f, _remainingFraction - absorbed / m_character.GetMaxHealth()) : 0f;
        // Example: 100 max HP, fraction 0.3 (a 30 pool) and a 50-damage hit. Absorbed is 30, the
        // fraction drops to 0, and the hit is scaled by 20/50 = 0.4.
        hit.m_damage.Modify((damage - absorbed) / damage);
        HitEffects.Create(hit.m_point, Quaternion.identity, m_character.transform);
        // Break visuals play on the hit that empties the pool, and IsDone then ends the effect.
        if (Remaining <= 0f) BreakEffects.Create(m_character.GetCenterPoint(), Quaternion.identity);
    }

    public override bool IsDone() => Remaining <= 0f || OtherBarrier(m_character) || base.IsDone();

    public override string GetTooltipString()
    {
        return $"Shield Shelter\n{Remaining:0} damage remaining" +
            $"\n{_remainingFraction * 100f:0.#}% of your max HP. Expires after 6s; no stacking with magic barriers.";
    }
}

public sealed class DefenseVisualPulse : MonoBehaviour
{
    private float _started, _seconds;
    private Character _actor, _pet;
    private bool _towardPlayer;
    private Color _color;
    private LineRenderer _line;

    /// <summary>
    /// Configure must run before the first real Update, because progress is divided by the duration
    /// set here.
    /// </summary>
    public void Configure(float seconds, Character actor, Character pet, bool towardPlayer, Color color, Material material)
    {
        _started = Time.unscaledTime; _seconds = seconds; _actor = actor; _pet = pet; _towardPlayer = towardPlayer; _color = color;
        // The line is created only when both characters and a material are given; otherwise the
        // pulse just tracks the actor.
        if (pet != null && actor != null && material != null)
        {
            _line = gameObject.AddComponent<LineRenderer>();
            _line.sharedMaterial = material; _line.positionCount = 12; _line.useWorldSpace = true;
            _line.startWidth = .07f; _line.endWidth = .025f; _line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off; _line.receiveShadows = false;
        }
        // Positions everything at once, so the first rendered frame already shows the line in
        // place.
        Update();
    }

    private void Update()
    {
        // Uses unscaled time, so the lifetime is not affected by Time.timeScale.
        float progress = (Time.unscaledTime - _started) / _seconds;
        if (progress >= 1f) { Destroy(gameObject); return; }
        if (_actor != null) transform.position = _actor.GetCenterPoint();
        if (_line == null) return;
        // If either character is gone, the line is hidden but the object stays alive until its
        // time runs out.
        if (_actor == null || _pet == null) { _line.enabled = false; return; }
        Vector3 from = _towardPlayer ? _pet.GetCenterPoint() : _actor.GetCenterPoint();
        Vector3 to = _towardPlayer ? _actor.GetCenterPoint() : _pet.GetCenterPoint();
        // The arc reaches full length in the first third of the duration. At progress 0.15, grow
        // is 0.45, so the last point sits 45% of the way along.
        float grow = Mathf.Clamp01(progress * 3f);
        for (int i = 0; i < 12; i++)
        {
            float t = i / 11f * grow;
            // The line has twelve points along the straight path, lifted by a sine bump that peaks
            // at 0.4 units halfway along.
            _line.SetPosition(i, Vector3.Lerp(from, to, t) + Vector3.up * (Mathf.Sin(t * Mathf.PI) * .4f));
        }
        // Alpha fades linearly from 0.8 down to 0 over the duration.
        Color visible = _color; visible.a = (1f - progress) * .8f;
        _line.startColor = _line.endColor = visible;
    }
}
