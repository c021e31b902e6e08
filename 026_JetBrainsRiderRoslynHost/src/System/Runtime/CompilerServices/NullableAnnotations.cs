/*
 * Declares two internal Embedded attributes holding nullability data as raw bytes:
 * NullableContextAttribute keeps one byte, NullableAttribute keeps an array. Each is allowed once
 * per target and is not inherited.
 */
namespace System.Runtime.CompilerServices
{
    [global::Microsoft.CodeAnalysis.Embedded]
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct |
                                   global::System.AttributeTargets.Method | global::System.AttributeTargets.Interface |
                                   global::System.AttributeTargets.Delegate, AllowMultiple=false, Inherited=false)]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class NullableContextAttribute: global::System.Attribute
    {
        /// <summary>
        /// Set only by the constructor; the attribute has no other state.
        /// </summary>
        public readonly byte Flag;
        public NullableContextAttribute(byte d) { Flag = d; }
    }

    [global::Microsoft.CodeAnalysis.Embedded]
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Property |
                                   global::System.AttributeTargets.Field | global::System.AttributeTargets.Event |
                                   global::System.AttributeTargets.Parameter | global::System.AttributeTargets.ReturnValue |
                                   global::System.AttributeTargets.GenericParameter, AllowMultiple=false, Inherited=false)]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class NullableAttribute: global::System.Attribute
    {
        public readonly byte[] NullableFlags;
        /// <summary>
        /// Wraps the single byte in a one-element array so readers of NullableFlags treat both
        /// constructors alike, e.g. new NullableAttribute(1) gives an array of length 1 holding 1.
        /// </summary>
        public NullableAttribute(byte d) { NullableFlags = new byte[] { d }; }
        /// <summary>
        /// Keeps the caller's array reference; passing null leaves NullableFlags null.
        /// </summary>
        public NullableAttribute(byte[] d) { NullableFlags = d; }
    }
}
