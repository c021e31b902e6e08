/*
 * Runs debuggee-side helper operations for the Cor debugger: resolving a type object by name,
 * building array types, loading assemblies from byte blobs and reading a delegate's method info.
 * Each operation creates a helper type bound to the frame's known types and makes one call with
 * the session's evaluation options. The delegate lookup also pins the delegate object for the
 * duration of the call, which needs .NET 5 or later.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Debugee;
using Mono.Debugging.TypeSystem.KnownTypes;
using Mono.Debugging.TypeSystem.KnownTypes.Predefined;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.HeapView;
using Mono.Debugging.Win32.HeapView.Delegates;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorDebuggingHelper : DebuggingHelper<ICorValue>
  {
    private readonly CorDebuggerSession myDebuggerSession;

    public CorDebuggingHelper(CorDebuggerSession debuggerSession, ILogger logger) : base(logger)
    {
      myDebuggerSession = debuggerSession;
    }

    public override ICorValue GetTypeObject(IStackFrame frame, IMetadataType type) =>
      MakeHelperCall(frame, (stackFrame, options, helper) =>
        helper.GetTypeFromName(type.AssemblyQualification is { } assembly ? type.FullName + ", " + assembly : type.FullName).Call(stackFrame, options));

    public override ICorValue MakeArrayType(IStackFrame frame, ICorValue elementType) =>
      MakeHelperCall(frame, (stackFrame, options, helper) => helper.MakeArrayType(elementType).Call(stackFrame, options));

    public override ICorValue LoadAssembly(IStackFrame frame, byte[] assembly, byte[] symbols) =>
      MakeHelperCall(frame, (stackFrame, options, helper) =>
        (symbols == null ? helper.LoadAssemblyFromBlob(assembly) : helper.LoadAssemblyAndSymbolsFromBlob(assembly, symbols)).Call(stackFrame, options));

    /// <summary>
    /// Runs a call of the debuggee-side helper type in the frame's application domain with the session's evaluation options.
    /// </summary>
    private T MakeHelperCall<T>([NotNull] IStackFrame frame, [NotNull] Func<IStackFrame, IValueFetchOptions, TargetDebuggingHelperType<ICorValue>, T> call) =>
      call(frame, frame.DebuggerSession.EvaluationOptions, new TargetDebuggingHelperType<ICorValue>(KnownTypes.ForFrame(frame)));

    public ICorValue GetDelegateMethodInfo([NotNull] IStackFrame frame, [NotNull] CorDelegateObjectHeapValueRole heapRole)
    {
      // The helper gets the object's address only while a pinned handle holds it; if pinning
      // yields no handle, the result is null.
      return MakeHelperCall(frame, (stackFrame, options, helper) => Pin(heapRole, address => helper.GetDelegateMethodInfo(address).Call(stackFrame, options)));
    }

    private T Pin<T>([NotNull] CorObjectHeapRole heapRole, Func<long, T> func)
    {
      // The check runs first, so on an unsupported runtime this throws before any heap object is
      // touched.
      ThrowIfNotDotNet5OrHigher();

      var valueAddress = heapRole.HeapReference.ExactValueAddress;
      var handle = ICorDebugProcessEx.GetObject(heapRole.HeapReference.Process, valueAddress).GetPinnedHandleValue();
      // Without a pinned handle, func is never called and default is returned.
      if (handle == null)
        return default;

      // The handle is disposed only after func has returned its result.
      using (handle)
        return func((long)valueAddress);
    }

    private void ThrowIfNotDotNet5OrHigher()
    {
      // Only an explicit True passes; an unknown runtime version throws just as an older one does.
      if (myDebuggerSession.DebugeeRuntime.IsDotNetCoreAtLeast(5) != TriState.True)
        throw new InvalidOperationException("Pinning is supported starting with .NET 5");
    }
  }
}
