/*
 * Plays a lightning strike at a position by reusing the effect lists of a loaded Thunder object,
 * which is cached in a static field after the first lookup.
 */
using System.Linq;
using HarmonyLib;
using UnityEngine;
using Warrior.Core;

namespace Warrior.Mod
{
    public static class SiegeThunder
    {
        private static Thunder _native;
        public static void Play(Vector3 position)
        {
            if (!_native) _native = Resources.FindObjectsOfTypeAll<Thunder>().FirstOrDefault(t => t.name == "Thunder") ?? Resources.FindObjectsOfTypeAll<Thunder>().FirstOrDefault();
            if (!_native) return;
            // The flash spawns 8 units above the point, and every light inside it is aimed
            // straight down.
            foreach (var flash in _native.m_flashEffect.Create(position + Vector3.up * 8f, Quaternion.identity, null, 1f, -1, default(ZDOID)))
                foreach (var attached in flash.GetComponentsInChildren<Light>()) attached.transform.rotation = Quaternion.LookRotation(Vector3.down);
            _native.m_thunderEffect.Create(position, Quaternion.identity, null, 1f, -1, default(ZDOID));
        }
    }
}
