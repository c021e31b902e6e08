using System;
using Debugger.Common.MetadataAndPdb;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Win32.ModuleSymbols;

namespace Mono.Debugging.Win32.CorAppDomainsInfo
{
  /// <summary>
  /// A module the runtime loaded into an application domain: its file, its metadata as the session holds it, and
  /// its symbols.
  /// </summary>
  public class CorModuleInfo : IModuleInfo<ICorDebugModule>
  {
    public CorModuleInfo(Lifetime lifetime, [NotNull] CorDebuggerSession session, [NotNull] CorAssemblyInfo assemblyInfo, [NotNull] ICorDebugModule module)
    {
      Lifetime = lifetime;
      Session = session;
      AssemblyInfo = assemblyInfo;
      Module = module;
      // The runtime names a module by its file; an in-memory module's name is no path, and its path stays empty.
      AssemblyPath = FileSystemPath.TryParse(module.GetNameSafe());
      FileName = AssemblyPath.IsEmpty ? module.GetNameSafe() : AssemblyPath.Name;
      IsCorLib = FileName.Equals("mscorlib.dll", StringComparison.OrdinalIgnoreCase) ||
                 FileName.Equals("System.Private.CoreLib.dll", StringComparison.OrdinalIgnoreCase);
      Symbols = new CorModuleSymbols(this);
    }

    public CorDebuggerSession Session { get; }

    public CorAssemblyInfo AssemblyInfo { get; }

    public CorAppDomainInfo AppDomain => AssemblyInfo.AppDomainInfo;

    public Lifetime Lifetime { get; }

    public ICorDebugModule Module { get; }

    /// <summary>The version id of the module's metadata; empty while the session holds none.</summary>
    public Guid Mvid => Metadata?.MetadataAssembly?.Mvid ?? Guid.Empty;

    public CorModuleSymbols Symbols { get; }

    public DebuggerModuleMetadata Metadata => Session.MetadataStorage.GetModuleMetadata(Module);

    public FileSystemPath AssemblyPath { get; }

    public string FileName { get; }

    public bool IsCorLib { get; }

    IDebuggerSession IModuleInfo.Session => Session;

    IModuleSymbols IModuleInfo.Symbols => Symbols;

    /// <summary>Drops the metadata read so far, so the next read sees the types loaded since.</summary>
    public void InvalidateModuleMetadata() => Session.MetadataStorage.ClearMetadataForModule(Module);
  }
}
