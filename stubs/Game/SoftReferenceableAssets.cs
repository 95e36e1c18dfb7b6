// Stand-in for the game's soft asset references (SoftReferenceableAssets): a named reference to an asset that is
// only usable between Load and Release. The world start makes one for each location prefab it holds.
namespace SoftReferenceableAssets
{
    public sealed class SoftReference<T> where T : class
    {
        private readonly T m_source;
        private int m_loads;

        public string Name { get; }

        /// <summary>The asset while loaded; null before the first Load and after the last Release.</summary>
        public T Asset { get; private set; }

        public bool IsValid => m_source != null;

        public SoftReference(string name, T asset)
        {
            Name = name;
            m_source = asset;
        }

        public void Load()
        {
            m_loads++;
            Asset = m_source;
        }

        public void Release()
        {
            if (m_loads == 0) return;
            if (--m_loads == 0) Asset = null;
        }
    }
}

/// <summary>Ties a loaded asset to an object (global namespace, so it reads like a GameObject member).</summary>
public static class SoftReferenceHolding
{
    /// <summary>The object keeps the asset loaded: one more Load that the stand-in never releases.</summary>
    public static void HoldReferenceTo<T>(this UnityEngine.GameObject gameObject, SoftReferenceableAssets.SoftReference<T> reference)
        where T : class => reference.Load();
}
