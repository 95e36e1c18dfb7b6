using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Warrior.Mod;

/// <summary>
/// ScrollRect normally applies its scroll sensitivity to the raw sample, which on a high-resolution
/// wheel is the full 120. The sample is swapped for its notch count for the duration of the
/// call and restored afterwards.
/// </summary>
public sealed class NotchScrollRect : ScrollRect
{
    public override void OnScroll(PointerEventData data)
    {
        var raw = data.scrollDelta;
        // The same event data reaches other handlers, so the swap must not outlive this call.
        data.scrollDelta = WheelInput.Notches(data);
        // finally restores the raw sample even if the base handler throws.
        try { base.OnScroll(data); }
        finally { data.scrollDelta = raw; }
    }
}
