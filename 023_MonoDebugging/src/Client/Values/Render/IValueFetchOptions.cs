/*
 * Holds the settings that govern fetching values from the debuggee, such as target invocation,
 * timeout, interpretation and caching. Only NameAliases, InterpreterOptions and
 * InterpretAutoProperties have setters.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen;

namespace Mono.Debugging.Client.Values.Render
{
  public interface IValueFetchOptions
  {
    bool AllowTargetInvoke { get; }
    int EvaluationTimeout { get; }
    bool AllowCrossThreadDependency { get; }
    bool StopOnBreakpoints { get; }
    bool TryInterpret { get; }
    bool AllowDisabledMethodsInvoke { get; }
    bool AllowCachingCompilationResult { get; }
    /// <summary>
    /// Marked not-null, so an empty dictionary stands for no aliases.
    /// </summary>
    [NotNull]
    IReadOnlyDictionary<string, string> NameAliases { get; set; }
    DebuggerOptions.IInterpreterOptions InterpreterOptions { get; set; }
    bool InterpretAutoProperties { get; set; }
    bool AllowNseSpecifier { get; }
  }
}
