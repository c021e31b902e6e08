using System;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client.DebuggerOptions
{
  /// <summary>
  /// The options of one evaluation: what may be fetched and how results are presented.
  /// </summary>
  public interface IEvaluationOptions : IPresentationOptions
  {
    bool ShowFullyQualifiedTypeNames { get; }

    /// <summary>A copy of these options with the fetch options of <paramref name="options"/> put over them.</summary>
    IEvaluationOptions Apply(IValueFetchOptions options);

    /// <summary>A copy of these options changed by <paramref name="change"/>; these stay as they are.</summary>
    IEvaluationOptions CloneWith(Action<EvaluationOptions> change);

    IEvaluationOptions MutableCloneWith(Action<EvaluationOptions> change);
  }
}
