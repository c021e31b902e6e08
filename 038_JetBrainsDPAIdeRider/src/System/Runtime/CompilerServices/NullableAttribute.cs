/*
 * Defines an attribute that holds nullability flags as a byte array. It can be applied to classes,
 * properties, fields, events, parameters, return values and generic parameters.
 */
namespace System.Runtime.CompilerServices
{
    using System;

    [AttributeUsage(
        AttributeTargets.Class
        | AttributeTargets.Property
        | AttributeTargets.Field
        | AttributeTargets.Event
        | AttributeTargets.Parameter
        | AttributeTargets.ReturnValue
        | AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false)]

    [Microsoft.CodeAnalysis.Embedded]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// A single byte is stored as a one-element array, so NullableFlags has the same shape
        /// whichever constructor is used.
        /// </summary>
        public NullableAttribute(byte d)
        {
            this.NullableFlags = new byte[] { d };
        }

        public NullableAttribute(byte[] d)
        {
            this.NullableFlags = d;
        }

        public byte[] NullableFlags;
    }
}
