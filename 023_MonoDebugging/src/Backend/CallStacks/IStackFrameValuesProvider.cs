/*
 * Reads values out of a stack frame: the active exception, this, locals, arguments, expression
 * results and extra frame values. Each call takes its own presentation, fetch or evaluation
 * options.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.CallStacks;

public interface IStackFrameValuesProvider<in TFrame>
{
    int Priority { get; }

    bool IsApplicable(IStackFrame<TFrame> frame);
    /// <summary>
    /// Both GetActiveException and GetThis may return null.
    /// </summary>
    [CanBeNull] IValue GetActiveException(IStackFrame<TFrame> stackFrameBase, IValueFetchOptions options);
    [CanBeNull] IValue GetThis(IStackFrame<TFrame> frame, IPresentationOptions options);
    IEnumerable<IValue> GetLocalVariables2(IStackFrame<TFrame> frame, IPresentationOptions options);
    IEnumerable<IValue> GetArguments2(IStackFrame<TFrame> frame, IValueFetchOptions options);
    IValue EvaluateExpression(IStackFrame<TFrame> frame, string expression, IEvaluationOptions options);

    IEnumerable<IValueEntity> GetExtraFrameValues(IStackFrame<TFrame> stackFrameBase);
}
