// Stand-in for the plug-in loader (BepInEx): the loader start that creates the plug-ins of an assembly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        /// <summary>
        /// Creates each [BepInPlugin] class of the assembly on its own new object, so its Awake runs,
        /// and returns the plug-ins in the order created.
        /// </summary>
        public static List<BaseUnityPlugin> LoadPlugins(Assembly asm)
        {
            var plugins = new List<BaseUnityPlugin>();
            foreach (var type in asm.GetTypes()
                .Where(t => !t.IsAbstract && typeof(BaseUnityPlugin).IsAssignableFrom(t))
                .OrderBy(t => t.FullName, StringComparer.Ordinal))
            {
                var info = (BepInPlugin)Attribute.GetCustomAttribute(type, typeof(BepInPlugin));
                if (info == null) continue;
                var holder = new GameObject(info.GUID);
                plugins.Add((BaseUnityPlugin)holder.AddComponent(type));
            }
            return plugins;
        }
    }
}
