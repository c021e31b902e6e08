using Mono.Debugging.Autofac;
using Mono.Debugging.Tools.Impl;

namespace Mono.Debugging.Win32.Metadata
{
  /// <summary>The core's tools over the metadata model, which the Cor engine reads its modules with.</summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorMetadataTools : MetadataTools
  {
  }
}
