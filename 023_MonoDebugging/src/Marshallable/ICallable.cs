using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Marshallable
{
  /// <summary>
  /// A method call in the debuggee with its arguments bound; as a marshallable value it is the call's
  /// result, so calls nest as arguments of other calls.
  /// </summary>
  public interface ICallable<TValue> : IMarshallableValue<TValue>
  {
    TValue Call(IStackFrame frame, IValueFetchOptions options);

    /// <summary>Binds the method's generic arguments for the calls that follow.</summary>
    ICallable<TValue> MakeGeneric(params IMetadataTypeLite[] genericArguments);
  }
}
