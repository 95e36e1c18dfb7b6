// Stand-in for the loader's helper library (Jotunn.Managers): prefabs a plug-in adds, clones and registers in the
// game's ZNetScene.
using System.Collections.Generic;
using UnityEngine;

namespace Jotunn.Managers
{
    public sealed class PrefabManager
    {
        public static readonly PrefabManager Instance = new PrefabManager();

        private readonly Dictionary<string, GameObject> m_prefabs = new Dictionary<string, GameObject>();
        // Inactive parent of the clones, so a cloned prefab never wakes (no Awake) while it is a template.
        private GameObject m_holder;

        /// <summary>Keeps the prefab under its name; a later prefab of the same name takes its place.</summary>
        public void AddPrefab(GameObject prefab)
        {
            m_prefabs[prefab.name] = prefab;
        }

        /// <summary>Copies the source with its components and children into a dormant prefab of the given name.</summary>
        public GameObject CreateClonedPrefab(string name, GameObject baseObject)
        {
            if (m_holder == null)
            {
                m_holder = new GameObject("ClonedPrefabs");
                m_holder.SetActive(false);
                Object.DontDestroyOnLoad(m_holder);
            }
            var clone = Object.Instantiate(baseObject, m_holder.transform);
            clone.name = name;
            return clone;
        }

        /// <summary>Adds the prefab to ZNetScene, so ZNetScene.GetPrefab(name) finds it.</summary>
        public void RegisterToZNetScene(GameObject prefab)
        {
            ZNetScene.instance?.AddPrefab(prefab);
        }
    }
}
