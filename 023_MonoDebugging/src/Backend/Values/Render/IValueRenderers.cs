/*
 * Renders typed values for display. It presents a reference's key and a value's presentation and
 * lists a value's children. It also builds a stub value entity from a System.Exception, a name and
 * a frame.
 */
using System.Collections.Generic;
using System.Threading;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.Values.Render;

public interface IValueRenderers<TValue>
{
    IValueKeyPresentation PresentKey(IValueReference<TValue> valueReference, IPresentationOptions options, CancellationToken token);
    IValuePresentation PresentValue(IValue<TValue> value, IPresentationOptions options, CancellationToken token);

    IEnumerable<IValueEntity> GetChildren(IValue<TValue> value, IPresentationOptions options, CancellationToken token);

    IValueEntity GetValueStubForException(System.Exception e, string name, IStackFrame frame);
}
