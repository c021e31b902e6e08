using System.Collections.Generic;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client.DebuggerOptions
{
  /// <summary>
  /// Value fetch options whose values can be set, as an overriding layer or a clone is filled in.
  /// </summary>
  public interface IMutableValueFetchOptions : IValueFetchOptions
  {
    new bool AllowTargetInvoke { get; set; }
    new int EvaluationTimeout { get; set; }
    new bool AllowCrossThreadDependency { get; set; }
    new bool StopOnBreakpoints { get; set; }
    new bool TryInterpret { get; set; }
    new bool AllowDisabledMethodsInvoke { get; set; }
    new bool AllowCachingCompilationResult { get; set; }
    new bool AllowNseSpecifier { get; set; }
  }
}
