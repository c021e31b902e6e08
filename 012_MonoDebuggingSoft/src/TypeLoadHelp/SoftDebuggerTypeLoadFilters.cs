using System.Collections.Generic;

namespace Mono.Debugging.Soft.TypeLoadHelp
{
  /// <summary>
  /// What the runtime reports type loads for: types with code in a source file of one of these names, and types of
  /// one of these full names.
  /// </summary>
  public record SoftDebuggerTypeLoadFilters(IReadOnlyCollection<string> SourceFiles, IReadOnlyCollection<string> TypeNames);
}
