using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Backend.CallStacks
{
  /// <summary>
  /// Values of a native frame: it has no this, arguments or locals the debugger can read, so it shows none; expressions
  /// still go to the evaluators.
  /// </summary>
  public abstract class NativeFrameValuesProvider<TFrame, TValue> : StackFrameValuesProviderBase<TFrame, TValue>
    where TValue : class
  {
    protected NativeFrameValuesProvider([NotNull] ILogger logger) : base(logger)
    {
    }

    public override int Priority => 2;

    public override bool IsApplicable(IStackFrame<TFrame> frame) => frame.IsNative();

    protected override IValueReference<TValue> GetThisReference(IStackFrame<TFrame> frame, IPresentationOptions options) => null;

    public override IEnumerable<IValueReference<TValue>> GetLocalVariablesReferences(IStackFrame<TFrame> frame, IPresentationOptions options) =>
      EmptyList<IValueReference<TValue>>.Collection;

    public override IEnumerable<IValueReference<TValue>> GetArgumentReferences(IStackFrame<TFrame> frame, IValueFetchOptions options) =>
      EmptyList<IValueReference<TValue>>.Collection;
  }
}
