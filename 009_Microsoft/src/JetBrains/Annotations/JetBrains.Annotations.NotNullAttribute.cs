/*
 * Declares an empty attribute with only a parameterless constructor.
 */
using System;

namespace JetBrains.Annotations
{
    sealed class NotNullAttribute : Attribute
    {
        public NotNullAttribute() { }
    }
}
