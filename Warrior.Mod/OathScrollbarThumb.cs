using UnityEngine;
using UnityEngine.UI;

namespace Warrior.Mod;

/// <summary>
/// Keeps the scrollbar handle at least a minimum pixel height, applied after
/// the default-order layout updates.
/// </summary>
[DefaultExecutionOrder(100)]
public sealed class OathScrollbarThumb : MonoBehaviour
{
    private const float MinThumbPixels = 32f;

    private Scrollbar _bar;

    private void Awake() => _bar = GetComponent<Scrollbar>();

    private void LateUpdate()
    {
        // If there is no handle or the track height is zero, the method returns early, which
        // avoids dividing by zero.
        if (_bar.handleRect == null ||
            _bar.handleRect.parent is not RectTransform track ||
            track.rect.height <= 0f)
            return;
        // Example: on a 200 px track, 32/200 = 0.16 is the smallest size allowed. Larger sizes are
        // kept, and the result is capped at 1.
        _bar.size = Mathf.Max(_bar.size, Mathf.Min(1f, MinThumbPixels / track.rect.height));
    }
}
