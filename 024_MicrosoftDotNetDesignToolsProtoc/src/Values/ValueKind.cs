/*
 * Four kinds a value can have: null, primitive, serialized or object.
 */
namespace Microsoft.DotNet.DesignTools.Protocol.Values;

public enum ValueKind
{
    Null,
    Primitive,
    Serialized,
    Object,
}
