/*
 * Gives a debuggee value's lite metadata type by wrapping the value's type mirror through the
 * ToLite extension.
 */
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Soft.MetadataLite.SoftMetadataLite;

namespace Mono.Debugging.Soft.MetadataLite
{
  /// <summary>A runtime value's type, as the core's lite metadata.</summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftValueMetadataProvider : IValueMetadataProvider<Value>
  {
    /// <summary>
    /// A value whose type mirror is null yields null from ToLite.
    /// </summary>
    public IMetadataTypeLite GetValueType(Value value) => value.Type.ToLite();
  }
}
