using System.Collections.Generic;
using Debugger.Common.Ranges;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client.CallStacks
{
  /// <summary>
  /// One frame of a thread's call stack, as the session shows it: its properties, values and evaluation.
  /// </summary>
  public interface IStackFrame : IDebuggerHierarchyObject
  {
    ICallStack CallStack { get; }

    /// <summary>The frame that called this one; null for the outermost frame.</summary>
    IStackFrame CallerFrame { get; }

    /// <summary>0 for the top frame.</summary>
    int Index { get; }

    IStackFrameProperties Properties { get; }

    IEnumerable<IStackFrameExtension> Extensions { get; }

    IDebuggerSession DebuggerSession { get; }

    IModuleInfo ModuleInfo { get; }

    IEnumerable<IValue> GetArguments2(IValueFetchOptions options);

    IEnumerable<IValueEntity> GetExtraValues();

    IValue EvaluateExpression(string expression, IEvaluationOptions options);

    IValue GetActiveException(IValueFetchOptions options);

    IValue GetThis(IPresentationOptions options);

    IEnumerable<IValue> GetLocalVariables2(IPresentationOptions options);

    /// <summary>The properties are worked out again on next use.</summary>
    void ResetProperties();

    void SetOptions(FramePropertiesCalculationOptions options);

    /// <summary>The source span of the frame's method; null when it has no sequence points.</summary>
    PositionSpan? GetFrameRange();
  }
}
