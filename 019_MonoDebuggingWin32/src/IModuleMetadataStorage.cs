using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Tools;

namespace Mono.Debugging.Win32
{
  /// <summary>The session's metadata of the debuggee's modules, with each module's extension methods.</summary>
  public interface IModuleMetadataStorage : IMetadataStorage<ICorDebugModule>
  {
    IMetadataAssemblyInternals GetMetadataForModule(ICorDebugModule module);

    MethodTable GetMethodTableForModule(ICorDebugModule module);

    ISet<string> GetExtensionMethodNamespacesForAppDomain(ICorDebugAppDomain appDomain);
  }
}
