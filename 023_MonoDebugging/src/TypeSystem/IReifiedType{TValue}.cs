using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.TypeSystem
{
  /// <summary>
  /// A type of the debuggee as the engine's values see it.
  /// </summary>
  public interface IReifiedType<TValue> : IReifiedType
  {
    /// <summary>The debuggee's type object (System.Type) of this type.</summary>
    TValue GetTypeObjectValue(IStackFrame frame, IValueFetchOptions options);

    TValue CallStaticMethod(IStackFrame frame, IValueFetchOptions options, IMetadataMethodLite method, TValue[] arguments);
  }
}
