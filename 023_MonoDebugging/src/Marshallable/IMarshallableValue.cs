/*
 * Converts a value into a TValue in the context of a stack frame and fetch options.
 */
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Marshallable
{
  public interface IMarshallableValue<TValue>
  {
    TValue Marshal(IStackFrame frame, IValueFetchOptions options);
  }
}
