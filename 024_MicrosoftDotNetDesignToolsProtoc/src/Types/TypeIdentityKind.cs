/*
 * Kinds of type identity; a rank-1 Array is constructed as SzArray.
 */
namespace Microsoft.DotNet.DesignTools.Protocol.Types;

public enum TypeIdentityKind
{
    Named,
    WellKnown,
    Parameter,
    OpenGenericParameter,
    SzArray,
    Array,
    ByRef,
    Pointer,
    OpenGeneric,
    ClosedGeneric,
}
