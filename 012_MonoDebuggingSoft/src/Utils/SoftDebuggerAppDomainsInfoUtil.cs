using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo;

namespace Mono.Debugging.Soft.Utils
{
  public static class SoftDebuggerAppDomainsInfoUtil
  {
    /// <summary>Records a type the runtime reported in its module's info, so lookups by name and source file find it.</summary>
    public static void ProcessType([NotNull] SoftDebuggerAppDomainsManager manager, [NotNull] TypeMirror type) =>
      manager.GetOrCreateModuleInfo(type.Module).AddType(type);

    public static void ProcessTypes([NotNull] SoftDebuggerAppDomainsManager manager, [NotNull] IEnumerable<TypeMirror> types)
    {
      foreach (var type in types)
        ProcessType(manager, type);
    }
  }
}
