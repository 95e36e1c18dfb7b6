/*
 * Defines a memberless internal attribute; without AttributeUsage it fits any target.
 */
namespace Microsoft.CodeAnalysis;

internal sealed class EmbeddedAttribute : global::System.Attribute;
