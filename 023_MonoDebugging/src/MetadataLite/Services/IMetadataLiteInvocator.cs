/*
 * Calls a method on TValue operands from a stack frame; the constructed type and method type
 * arguments supply generic context, and thisObject may be null.
 */
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using JetBrains.Annotations;

namespace Mono.Debugging.MetadataLite.Services
{
  public interface IMetadataLiteInvocator<TValue>
  {
    TValue CallMethod(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite constructedType, IMetadataMethodLite method, IMetadataTypeLite[] methodTypeArguments, [CanBeNull] TValue thisObject, params TValue[] arguments);
  }
}
