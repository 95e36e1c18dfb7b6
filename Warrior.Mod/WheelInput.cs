using UnityEngine;
using UnityEngine.EventSystems;

namespace Warrior.Mod;

/// <summary>
/// Converts raw wheel samples into scroll ticks through the current input module, when there is one.
/// </summary>
public static class WheelInput
{
    public static Vector2 Notches(PointerEventData data)
    {
        // Explicit comparisons rather than ?. because Unity overloads == for destroyed objects,
        // which ?. would bypass.
        var module = EventSystem.current != null ? EventSystem.current.currentInputModule : null;
        if (module != null)
            return module.ConvertPointerEventScrollDeltaToTicks(data.scrollDelta);
        // Without an input module the raw sample passes through unconverted.
        return data.scrollDelta;
    }
}
