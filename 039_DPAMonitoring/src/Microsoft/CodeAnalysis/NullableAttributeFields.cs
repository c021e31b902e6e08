/*
 * Holds the nullability flag bytes of the compiler's nullable metadata attributes: one byte, or an
 * array.
 */
namespace System.Runtime.CompilerServices
{
    // The fields EmbeddedAttribute.cs's constructors set.
    internal sealed partial class NullableContextAttribute
    {
        public readonly byte Flag;
    }

    internal sealed partial class NullableAttribute
    {
        public readonly byte[] NullableFlags;
    }
}
