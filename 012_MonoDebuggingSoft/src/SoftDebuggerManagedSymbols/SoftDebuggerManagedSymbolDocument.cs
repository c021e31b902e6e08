using System;
using System.Collections.Generic;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using Debugger.Common.SymReaders;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.SoftDebuggerManagedSymbols
{
  /// <summary>A source file as the runtime reports it for the methods compiled from it (the runtime's own symbols).</summary>
  public class SoftDebuggerManagedSymbolDocument : IManagedSymbolDocument
  {
    public SoftDebuggerManagedSymbolDocument([NotNull] string sourceFile, byte[] hash, [NotNull] IReadOnlyList<MethodMirror> methods, [NotNull] SoftDebuggerSession session)
    {
      Methods = methods;
      Checksum = hash;
      Url = new SymbolUrl(sourceFile, session.AppDomainsManager.GetOrCreateModuleInfo(methods[0].DeclaringType.Module));
    }

    [NotNull] public IReadOnlyList<MethodMirror> Methods { get; }

    public ISymbolUrl Url { get; }

    public DebugDataOrigin Origin => DebugDataOrigin.ORIGINAL;

    public byte[] Checksum { get; }

    /// <summary>The runtime doesn't tell a source file's language.</summary>
    public Guid LanguageId => Guid.Empty;
  }
}
