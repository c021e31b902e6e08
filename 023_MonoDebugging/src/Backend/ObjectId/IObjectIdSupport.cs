/*
 * Checks whether a value supports object ids, reads its address, and creates a labelled user
 * variable reference that is strong or not.
 */
using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Backend.ObjectId;

public interface IObjectIdSupport<TValue> where TValue : class
{
    bool IsValueSupported(TValue value);
    ulong GetAddress(TValue value);

    IUserVariableReference<TValue> CreateReference(TValue value, string label, bool isStrongReference);
}
