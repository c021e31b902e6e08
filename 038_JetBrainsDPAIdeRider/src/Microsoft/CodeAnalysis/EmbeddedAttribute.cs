/*
 * Declares an empty marker attribute that the attribute types in the other files are tagged with.
 */
using System;

namespace Microsoft.CodeAnalysis;

internal sealed class EmbeddedAttribute : Attribute
{
}
