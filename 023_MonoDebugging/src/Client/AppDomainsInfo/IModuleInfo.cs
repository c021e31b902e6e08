using Debugger.Common.ManagedSymbols;
using Debugger.Common.MetadataAndPdb;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging.ModuleSymbols;

namespace Mono.Debugging.Client.AppDomainsInfo
{
  /// <summary>
  /// A module loaded in the debuggee; it lives until the module unloads.
  /// </summary>
  public interface IModuleInfo : ISymbolModuleInfo
  {
    IDebuggerSession Session { get; }

    Lifetime Lifetime { get; }

    IModuleSymbols Symbols { get; }

    /// <summary>Null while the module's metadata can't be read.</summary>
    DebuggerModuleMetadata Metadata { get; }

    /// <summary>Empty for a module with no file, such as one emitted at run time.</summary>
    FileSystemPath AssemblyPath { get; }

    string FileName { get; }

    bool IsCorLib { get; }
  }
}
