// Stand-in for the loader's helper library (Jotunn): its plug-in id, its log class and its attributes and
// event arguments (Jotunn.Utils).
using System;

namespace Jotunn
{
    public static class Main
    {
        /// <summary>The id other plug-ins name when they depend on the helper library.</summary>
        public const string ModGuid = "stand-in.helper-library";
    }

    /// <summary>The helper library's log. The mod only names the type (as an alias); no member is called.</summary>
    public static class Logger
    {
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel
    {
        EveryoneMustHaveMod
    }

    public enum VersionStrictness
    {
        Minor
    }

    /// <summary>Declares which peers may join with which version of the mod. The stand-in records it only.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NetworkCompatibilityAttribute : Attribute
    {
        public CompatibilityLevel EnforceModOnClients { get; }
        public VersionStrictness EnforceSameVersion { get; }

        public NetworkCompatibilityAttribute(CompatibilityLevel enforceModOnClients, VersionStrictness enforceSameVersion)
        {
            EnforceModOnClients = enforceModOnClients;
            EnforceSameVersion = enforceSameVersion;
        }
    }

    public sealed class ConfigurationSynchronizationEventArgs : EventArgs
    {
        /// <summary>True for the first hand-over of the server's settings to this client.</summary>
        public bool InitialSynchronization { get; }

        public ConfigurationSynchronizationEventArgs(bool initialSynchronization)
        {
            InitialSynchronization = initialSynchronization;
        }
    }
}
