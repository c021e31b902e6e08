using System;
using Debugger.Common.PathResolution;
using JetBrains.Metadata.Debug;

namespace Debugger.Common.ManagedSymbols
{
  /// <summary>
  /// A source document named in the symbols of a module.
  /// </summary>
  public interface IManagedSymbolDocument
  {
    ISymbolUrl Url { get; }
    DebugDataOrigin Origin { get; }
    byte[] Checksum { get; }
    Guid LanguageId { get; }
  }
}
