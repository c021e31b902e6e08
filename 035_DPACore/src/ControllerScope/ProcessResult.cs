/*
 * Bundles a session id with collector parameters; the streaming handle and detach event name
 * default to null, and the ignore-profiling flag to false.
 */
using System.Diagnostics.CodeAnalysis;
using DPA.Core.Assembler;
using DPA.Core.Processing;

namespace DPA.Core.ControllerScope
{
  [SuppressMessage("ReSharper", "NotAccessedPositionalProperty.Global")]
  public record struct ProcessResult(MediatorSessionId MediatorSessionId, CollectorParameters CollectorParameters, InterProcessHandle? StreamingFileHandle = null, string? DetachEventName = null, bool IgnoreProfiling = false);
}
