using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using JetBrains.Util;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Tools;

namespace Mono.Debugging.Soft.Metadata
{
  /// <summary>The metadata of the runtime's modules, read from their assembly files.</summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftMetadataStorage : MetadataStorage<ModuleMirror>
  {
    public SoftMetadataStorage(ILogger logger, Lifetime lifetime, SoftDebuggerSession session)
      : base(logger, lifetime, MirrorEqualityComparer<ModuleMirror>.Instance, session)
    {
    }

    protected override string GetModulePathImpl(ModuleMirror module) => module.Assembly.Location;

    /// <summary>A module is the one row of its own module table.</summary>
    protected override MetadataToken GetModuleMetadataTokenImpl(ModuleMirror module) => new MetadataToken(0x00000001);

    /// <summary>The agent gives no module's metadata from memory: it is read from the file.</summary>
    protected override MetadataHolder GetMetadataFromMemoryImpl(ModuleMirror module) => null;
  }
}
