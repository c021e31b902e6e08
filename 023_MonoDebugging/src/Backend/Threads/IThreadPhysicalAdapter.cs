/*
 * Raw thread access: a long id, an optional int managed id, a name, and the active exception. The
 * exception comes as a reference or, in the typed variant, as a raw value, and either may be null.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Backend.Threads;

public interface IThreadPhysicalAdapter
{
    long GetId();

    int? GetManagedId();
    string GetName();
    
    bool HasActiveException { get; }
    
    [CanBeNull]
    IValueReference GetActiveExceptionReference();
}

public interface IThreadPhysicalAdapter<out TValue> : IThreadPhysicalAdapter
{
    [CanBeNull]
    TValue GetActiveException();
}
