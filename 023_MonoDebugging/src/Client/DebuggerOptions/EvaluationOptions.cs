/*
 * Evaluation options are handed out as copies. Apply and CloneWith both go through
 * MutableCloneWith, which copies the object, gives the copy its own FormatSpecifiers set and then
 * runs the change on the copy, so the original stays as it was.
 */
using System;
using System.Collections.Generic;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client.DebuggerOptions
{
  public class EvaluationOptions : PresentationOptions, IEvaluationOptions
  {
    public bool ShowFullyQualifiedTypeNames { get; set; }

    /// <summary>
    /// Eleven fetch settings are copied from options onto the clone, while the presentation
    /// settings stay as this object has them. NameAliases and InterpreterOptions are passed on as
    /// references.
    /// </summary>
    public IEvaluationOptions Apply(IValueFetchOptions options) => MutableCloneWith(x =>
    {
      x.AllowTargetInvoke = options.AllowTargetInvoke;
      x.EvaluationTimeout = options.EvaluationTimeout;
      x.AllowCrossThreadDependency = options.AllowCrossThreadDependency;
      x.StopOnBreakpoints = options.StopOnBreakpoints;
      x.TryInterpret = options.TryInterpret;
      x.AllowDisabledMethodsInvoke = options.AllowDisabledMethodsInvoke;
      x.AllowCachingCompilationResult = options.AllowCachingCompilationResult;
      x.AllowNseSpecifier = options.AllowNseSpecifier;
      x.NameAliases = options.NameAliases;
      x.InterpreterOptions = options.InterpreterOptions;
      x.InterpretAutoProperties = options.InterpretAutoProperties;
    });

    public IEvaluationOptions CloneWith(Action<EvaluationOptions> change) => MutableCloneWith(change);

    public IEvaluationOptions MutableCloneWith(Action<EvaluationOptions> change)
    {
      var clone = (EvaluationOptions) MemberwiseClone();
      // MemberwiseClone copies the reference only, so without a new set, edits to the clone's
      // FormatSpecifiers would reach this object. A null set stays null.
      if (FormatSpecifiers != null) clone.FormatSpecifiers = new HashSet<string>(FormatSpecifiers);
      change(clone);
      return clone;
    }
  }
}
