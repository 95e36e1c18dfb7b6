/*
 * Defines an internal attribute, applied at most once per module, that stores one integer version
 * read-only.
 */
namespace System.Runtime.CompilerServices;

[global::System.AttributeUsageAttribute(global::System.AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class RefSafetyRulesAttribute(int version) : global::System.Attribute
{
    public int Version { get; } = version;
}
