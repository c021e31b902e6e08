/*
 * Answers the core's lite-metadata questions about Cor engine values: it maps a value's exact
 * runtime type through the session to its metadata type and converts that to the lite form.
 */
using Mono.Debugging.Autofac;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.MetadataLite.Services;

namespace Mono.Debugging.Win32.MetadataLite
{
  /// <summary>A debuggee value's exact runtime type, as the core's lite metadata.</summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorMetadataLiteProvider : IValueMetadataProvider<ICorValue>
  {
    private readonly CorDebuggerSession mySession;

    public CorMetadataLiteProvider(CorDebuggerSession session)
    {
      mySession = session;
    }

    /// <summary>
    /// Throws, through GetExactType, when the runtime cannot give the exact type.
    /// </summary>
    public IMetadataTypeLite GetValueType(ICorValue value) =>
      JetMetadataToLite.ToLite(value.Value.GetExactType().GetMetadataType(mySession));
  }
}
