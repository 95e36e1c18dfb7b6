// Stand-in for the game's effect lists (prefabs spawned together at a point), the networked animation
// component (animation does nothing here), grappling, and the thunder strike's effects.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EffectList
{
    [Serializable]
    public class EffectData
    {
        public GameObject m_prefab;
        /// <summary>Whether the effect takes the scale given to Create.</summary>
        public bool m_scale;
    }

    public EffectData[] m_effectPrefabs = new EffectData[0];

    /// <summary>A copy of every effect prefab at the point, under the parent if one is given.</summary>
    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f, int variant = -1,
        ZDOID creator = default)
    {
        var created = new List<GameObject>();
        foreach (EffectData effect in m_effectPrefabs)
        {
            if (effect == null || effect.m_prefab == null) continue;
            GameObject instance = UnityEngine.Object.Instantiate(effect.m_prefab, basePos, baseRot);
            if (baseParent != null) instance.transform.SetParent(baseParent, true);
            if (effect.m_scale) instance.transform.localScale = effect.m_prefab.transform.localScale * scale;
            created.Add(instance);
        }
        return created.ToArray();
    }
}

public class ZSyncAnimation : MonoBehaviour
{
    /// <summary>Animation does nothing in the stand-in.</summary>
    public void SetTrigger(string name) { }
}

public class GrapplingPoint : MonoBehaviour
{
    /// <summary>The grappling point the local player hangs from, if any.</summary>
    public static GrapplingPoint m_localGrappler;
}

public class Thunder : MonoBehaviour
{
    public EffectList m_flashEffect = new EffectList();
    public EffectList m_thunderEffect = new EffectList();
}
