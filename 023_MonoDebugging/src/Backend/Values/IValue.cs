/*
 * Writable backend value that exposes its typed reference and lists typed child references under
 * fetch options.
 */
using System.Collections.Generic;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.Values;

public interface IValue<TValue> : IWriteableValue
{
    IValueReference<TValue> ValueReference { get; }
    
    IEnumerable<IValueReference<TValue>> GetChildValues(IValueFetchOptions options);
}
