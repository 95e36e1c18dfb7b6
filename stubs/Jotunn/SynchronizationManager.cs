// Stand-in for the loader's helper library (Jotunn.Managers): hands the server's admin-only settings to a client.
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using Jotunn.Utils;

namespace Jotunn.Managers
{
    public sealed class SynchronizationManager
    {
        public static readonly SynchronizationManager Instance = new SynchronizationManager();

        /// <summary>Raised after the server's admin-only settings were copied into a client's config.</summary>
        public static event Action<object, ConfigurationSynchronizationEventArgs> OnConfigurationSynchronized;

        private readonly HashSet<ConfigFile> m_synchronized = new HashSet<ConfigFile>();

        /// <summary>
        /// Copies every admin-only setting (a ConfigurationManagerAttributes tag with IsAdminOnly) of the server's
        /// config into the client's, as the written cfg text, then raises OnConfigurationSynchronized; the first
        /// hand-over to a client config is the initial one.
        /// </summary>
        public void Synchronize(ConfigFile server, ConfigFile client)
        {
            foreach (var entry in client.Entries.Where(IsAdminOnly).ToList())
            {
                var source = server.Entries.FirstOrDefault(e => e.Definition == entry.Definition);
                if (source != null) entry.SetSerializedValue(source.GetSerializedValue());
            }
            bool initial = m_synchronized.Add(client);
            OnConfigurationSynchronized?.Invoke(this, new ConfigurationSynchronizationEventArgs(initial));
        }

        private static bool IsAdminOnly(ConfigEntryBase entry) =>
            entry.Description.Tags.OfType<ConfigurationManagerAttributes>().Any(a => a.IsAdminOnly);
    }
}
