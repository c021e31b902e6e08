using System;
using System.Threading.Tasks;
using Debugger.Common;
using Debugger.Common.PathResolution;
using JetBrains.Metadata.Debug;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// The debugger host's source of debug data for a module's types and methods (symbols the IDE holds for
  /// modules whose PDB the session can't read). The program that loads the engine hands it into each session.
  /// A host that holds no such symbols answers none.
  /// </summary>
  public interface ITypeDebugInfoProvider
  {
    /// <summary>The debug data holding the method of that token in the module; null when the host has none.</summary>
    Task<ExtendedDebugData> GetTypeDebugInfoFromToken(Guid mvid, uint token, ExternalSymbolsType type) => Task.FromResult<ExtendedDebugData>(null);

    /// <summary>The debug data holding the document of that user path; null when the host has none.</summary>
    Task<ExtendedDebugData> GetTypeDebugInfoFromDocument(IUserDebugPath path, ExternalSymbolsType type) => Task.FromResult<ExtendedDebugData>(null);
  }
}
