using System.Collections.Generic;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Utils
{
  public static class VirtualMachineUtil
  {
    /// <summary>
    /// Asks the runtime for every loaded type with a method in a source file of this name, in any
    /// folder and case; callers match the full path. Needs protocol 2.7 or later.
    /// </summary>
    [NotNull]
    public static IList<TypeMirror> ForceGetTypesForSourceFile([NotNull] VirtualMachine vm, ShortName shortName) =>
      vm.GetTypesForSourceFile(shortName.Name, true);
  }
}
