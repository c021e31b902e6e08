/*
 * Declares a NotNull marker attribute that is visible only inside this assembly.
 */
namespace JetBrains.Annotations
{
    using System;

    internal sealed class NotNullAttribute : Attribute { }
}
