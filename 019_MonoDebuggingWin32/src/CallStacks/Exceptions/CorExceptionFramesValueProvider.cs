/*
 * Supplies the values shown for snapshot frames, which are rebuilt from saved exception traces and
 * have no live stack behind them. `this`, locals, arguments and evaluated expressions all become
 * unreachable snapshot references built from the saved name, origin, flags and declared type. Only
 * the active exception is read live, from the thread of the frame's call stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values.Render;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Win32.Snapshot;
using Mono.Debugging.Win32.TypeSystem;

namespace Mono.Debugging.Win32.CallStacks.Exceptions
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorExceptionFramesValueProvider: IStackFrameValuesProvider<Win32.Frames.ICorFrame>
  {
    [Injected]
    public CorDebuggerSession Session { get; protected internal set; }
    
    [Injected]
    public IValueRoleFactory<ICorValue> RoleFactory { get; protected internal set; }
    
    [Injected]
    public IValueRenderers<ICorValue> ValueRenderers { get; protected internal set; }
    
    [Injected]
    public IValueMetadataProvider<ICorValue> ValueMetadataProvider { get; protected internal set; }
    
    public int Priority => 0;
    /// <summary>
    /// Applies to every snapshot frame, whether or not it is an IL snapshot.
    /// </summary>
    public bool IsApplicable(Backend.CallStacks.IStackFrame<Win32.Frames.ICorFrame> frame)
    {
      var snapshotFrame = frame.Frame as CorFrameSnapshotBase;
      return snapshotFrame != null;
    }

    /// <summary>
    /// Converts the thread's active exception only when it is a Cor value reference. Otherwise it
    /// returns null.
    /// </summary>
    public Mono.Debugging.Client.Values.IValue GetActiveException(Backend.CallStacks.IStackFrame<Win32.Frames.ICorFrame> stackFrameBase,
      IValueFetchOptions options)
    {
      return stackFrameBase.CallStack.Thread.ActiveException is IValueReference<ICorValue> reference
        ? reference.ToValue(RoleFactory, ValueRenderers, ValueMetadataProvider)
        : null;
    }

    /// <summary>
    /// Snapshot frames that are not IL frames have no `this` and return null. A null saved
    /// `ThisValue` also gives null through `CreateInvalidValue`.
    /// </summary>
    public Mono.Debugging.Client.Values.IValue GetThis(Backend.CallStacks.IStackFrame<Win32.Frames.ICorFrame> frame, IPresentationOptions options)
    {
      if (frame.Frame is not CorFrameSnapshotBase snapshotFrame)
        throw new ArgumentException(nameof(frame));

      if (snapshotFrame is not CorIlFrameSnapshot ilFrame)
        return null;

      return CreateInvalidValue(ilFrame.ILFrameSnapshotInfo.ThisValue, frame);
    }

    /// <summary>
    /// Non-IL snapshot frames return an empty list. IL frames map each saved local, in order, to an
    /// unreachable value.
    /// </summary>
    public IEnumerable<Mono.Debugging.Client.Values.IValue> GetLocalVariables2(Backend.CallStacks.IStackFrame<Win32.Frames.ICorFrame> frame, IPresentationOptions options)
    {
      if (frame.Frame is not CorFrameSnapshotBase snapshotFrame)
        throw new ArgumentException(nameof(frame));

      if (snapshotFrame is not CorIlFrameSnapshot ilFrame)
        return EmptyList<Mono.Debugging.Client.Values.IValue>.Instance;

      return CreateInvalidValues(ilFrame.ILFrameSnapshotInfo.Locals, frame);
    }

    /// <summary>
    /// Works like `GetLocalVariables2`, but over the saved arguments.
    /// </summary>
    public IEnumerable<Mono.Debugging.Client.Values.IValue> GetArguments2(Backend.CallStacks.IStackFrame<Win32.Frames.ICorFrame> frame, IValueFetchOptions options)
    {
      if (frame.Frame is not CorFrameSnapshotBase snapshotFrame)
        throw new ArgumentException(nameof(frame));

      if (snapshotFrame is not CorIlFrameSnapshot ilFrame)
        return EmptyList<Mono.Debugging.Client.Values.IValue>.Instance;

      return CreateInvalidValues(ilFrame.ILFrameSnapshotInfo.Arguments, frame);
    }

    /// <summary>
    /// The expression text becomes the value's name, with Expression origin, the
    /// `IsGeneratedException` flag and no declared type, so every evaluation in a snapshot frame
    /// yields an unreachable value.
    /// </summary>
    public Mono.Debugging.Client.Values.IValue EvaluateExpression(Backend.CallStacks.IStackFrame<Win32.Frames.ICorFrame> frame, string expression, IEvaluationOptions options)
    {
      return CreateInvalidValue(new SnapshotValueInfo(expression, ValueOriginKind.Expression, ValueFlags.IsGeneratedException, null), frame);
    }

    public IEnumerable<Mono.Debugging.Client.Values.IValueEntity> GetExtraFrameValues(Backend.CallStacks.IStackFrame<Win32.Frames.ICorFrame> stackFrameBase)
    {
      return EmptyList<Mono.Debugging.Client.Values.IValueEntity>.Collection;
    }
    
    private IReadOnlyList<Backend.Values.IValue<ICorValue>> CreateInvalidValues(
      [NotNull] [ItemNotNull] SnapshotValueInfo[] valueInfos, [NotNull] Backend.CallStacks.IStackFrame<Win32.Frames.ICorFrame> frame) =>
      valueInfos.Select(info => CreateInvalidValue(info, frame)).ToIReadOnlyList();


    /// <summary>
    /// The app domain and type universe come from the frame and its own debugger session, so this
    /// static method needs no injected state.
    /// </summary>
    public static IValueReference<ICorValue> CreateInvalidValueReference([NotNull] SnapshotValueInfo snapshotValueInfo, [NotNull] Backend.CallStacks.IStackFrame<Win32.Frames.ICorFrame> frame)
    {
      return new UnreachableSnapshotValueReference(snapshotValueInfo.Name, frame, snapshotValueInfo.OriginKind,
        snapshotValueInfo.DefaultFlags, snapshotValueInfo.DeclaredType, frame.GetAppDomainId(),
        frame.DebuggerSession.TypeUniverse);
    }
    /// <summary>
    /// A null info gives null rather than a value. The value services come from the injected
    /// `Session`'s type universe, not from the frame's session.
    /// </summary>
    private Backend.Values.IValue<ICorValue> CreateInvalidValue([CanBeNull] SnapshotValueInfo valueInfo, [NotNull] Backend.CallStacks.IStackFrame<Win32.Frames.ICorFrame> frame)
    {
      if (valueInfo == null)
        return null;
      
      var typeUniverse = Session.TypeUniverse; 

      return CreateInvalidValueReference(valueInfo, frame).ToValue(typeUniverse.ValueServices);
    }

  }
}
